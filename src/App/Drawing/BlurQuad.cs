/*
 * Draws a downscaled snapshot of the scene through a textured quad. When the hosting sequence
 * player begins, RebuildImage renders the scene tree from Root into a new surface at one fifth of
 * the display size and stores it as Image, setting dirty flag 512. The walk stops when it reaches
 * this quad. On each state update, UpdateBlur copies whatever is dirty into the BlurEffect quad:
 * the transformed corners, the world tint, and the image context with unit texture coordinates.
 * OnDraw submits BlurEffect only while its context is valid.
 */
using System;
using System.Collections.Generic;

namespace App.Drawing
{
    using Animation = global::Animation;
    /// <summary>
    /// Quad that draws a snapshot of the scene tree rendered at one fifth of screen size. The
    /// snapshot is rebuilt whenever the hosting sequence's player raises Began.
    /// </summary>
    public class BlurQuad : Quad, Elements.IClothAnchor
    {
        public const string FilterName = "blur";

        /// <summary>
        /// Current snapshot surface. RebuildImage and SetImage replace it, and it is bound into
        /// BlurEffect when flag 512 is processed.
        /// </summary>
        protected Core2.Element Image;

        /// <summary>
        /// The renderable quad that OnDraw actually submits, built from this shape's transformed
        /// corners, tint and Image.
        /// </summary>
        protected Geometry2.Quad BlurEffect = new Geometry2.Quad();

        public BlurQuad()
        {
        }

        public Core2.Element GetImage()
        {
            return Image;
        }

        public void SetImage(Core2.Element image)
        {
            // Reassigning the same element returns early, so no redundant rebind is scheduled.
            if (Image == image)
                return;
            Image = image;
            // Flag 512 makes the next UpdateBlur rebind BlurEffect's context and reset its texture
            // coordinates.
            MarkDirty(512u);
        }

        public override string GetTypeName()
        {
            return db.StringTable.Get(8682);
        }

        public override void Dispose()
        {
            base.Dispose();
            BlurEffect.Dispose();
            Image = null;
        }

        public override void Expose()
        {
            base.Expose();
            BlurEffect.ResetVertices();
        }

        public override Data2.ICopyable Copy(Data2.ICopyable other)
        {
            BlurQuad quad = other as BlurQuad;
            // A BlurQuad source shares its Image element with this copy, while other types only
            // copy base state.
            if (quad != null)
            {
                SetImage(quad.GetImage());
            }
            return base.Copy(other);
        }

        public override Data2.ICopyable Clone()
        {
            return new BlurQuad().Copy(this);
        }

        protected override void OnDraw(Core2.ShapeRenderer renderer)
        {
            // Before the first snapshot, or while the surface is invalid, the quad draws nothing.
            if (BlurEffect.GetContext() != null && BlurEffect.GetContext().IsValid)
            {
                renderer.SetFill(Layer);
                renderer.SetStroke(Core2.DrawMode.indexedgeom);
                renderer.DrawItem(BlurEffect);
            }
        }

        protected override void OnStateUpdate()
        {
            base.OnStateUpdate();
            UpdateBlur();
        }

        public override int GetAttributeIndex(string name)
        {
            // Own attributes follow the base ones: name table entry 0 maps to index 9, and indices
            // below 9 fall through to the base class.
            int ret = AttributeNames.IndexOf(name);
            if (ret >= 0)
                return ret + 9;
            // A second name also resolves to index 9.
            if (name == db.StringTable.Get(8694))
                return 9;
            return base.GetAttributeIndex(name);
        }

        public override string GetAttributeName(int index)
        {
            if (index >= 9 &&
                index < 10)
                return AttributeNames.GetName(index - 9);
            return base.GetAttributeName(index);
        }

        public override int GetAttributeCount()
        {
            return 10;
        }

        public override bool SetAttribute(int index, Serialization.AttributeReader reader)
        {
            BlurAttribute c = (BlurAttribute)index;
            switch (c)
            {
                // samples is reported as handled without consuming the reader, so it never reaches
                // the base class.
                case BlurAttribute.samples: return true;
                default: return base.SetAttribute(index, reader);
            }
        }

        public override bool GetAttribute(int index, Serialization.AttributeWriter writer)
        {
            BlurAttribute c = (BlurAttribute)index;
            switch (c)
            {
                case BlurAttribute.samples: return true;
                default: return base.GetAttribute(index, writer);
            }
        }

        public override bool IsDefaultAttribute(int index)
        {
            BlurAttribute c = (BlurAttribute)index;
            switch (c)
            {
                // samples always counts as a default value.
                case BlurAttribute.samples: return true;
                default: return base.IsDefaultAttribute(index);
            }
        }

        protected override void OnHostBegan(Animation.SequencePlayer player)
        {
            base.OnHostBegan(player);
            // A fresh snapshot is taken each time the host starts playing, after base handling has
            // run.
            RebuildImage();
        }

        public global::Geometry.Size2 GetSize()
        {
            return Shape.GetBounds().GetSize();
        }

        public void SetSize(global::Geometry.Size2 size)
        {
            SetShape(new global::Geometry.Quad(size.GetX(), size.GetY()));
        }

        public global::Geometry.Size2 GetNaturalSize()
        {
            UpdateState();
            if (Image == null)
                return Shape.GetBounds().GetSize();
            return new global::Geometry.Size2(Image.Width(), Image.Height());
        }

        protected void UpdateBlur()
        {
            // The geometry mask copies the transformed corners, flags 4 or 1 retint, and flag 512
            // rebinds the image. Flag 1 sits in both of the first two masks, so it refreshes both
            // corners and tint.
            if (IsDirty(256u | 128u | 64u | 1u))
            {
                BlurEffect.SetFirstPoints(TransformedShape);
            }
            if (IsDirty(4u | 1u))
            {
                BlurEffect.SetStyle(WorldTint);
            }
            if (IsDirty(512u))
            {
                BlurEffect.SetContext(Image);
                // Texture coordinates span the whole surface, the unit rectangle.
                BlurEffect.SetSecondPointsFromRect(global::Geometry.Bounds.Unit);
            }
        }

        public void ResizeToImage()
        {
            SetSize(GetNaturalSize());
        }

        #region Texmap
        
        protected bool RebuildImage()
        {
            if (Image != null)
            {
                Image.Dispose();
            }
            // Integer division: a 1920 by 1080 display gives a 384 by 216 surface, matching the
            // 0.2 scale applied below.
            global::Geometry.Size size = Module.GetDisplayMode();
            size.X = size.X / 5;
            size.Y = size.Y / 5;
            Core2.ContextBase surface = Core2.SurfaceManager.Instance.LoadAt(size.X, size.Y);
            if (surface == null || !surface.IsValid)
            {
                return false;
            }
            Core2.ShapeRenderer renderer = Core.ApplicationManager.Instance.GetRenderer();
            if (renderer.ApplySurface(surface))
            {
                renderer.SetUseTransform(true);
                renderer.GetTransform().Scale(0.2f, 0.2f);
                // Drawing starts at Root and halts once it reaches this quad.
                DrawHierarchy(renderer, Root as SceneObject);
                renderer.OnBeginDraw();
                // Restores the untransformed state so later drawing with this shared renderer is
                // not scaled.
                renderer.SetUseTransform(false);
            }
            Image = surface;
            MarkDirty(512u);
            return true;
        }

        protected bool DrawHierarchy(Core2.ShapeRenderer renderer, SceneObject node)
        {
            // Reaching this quad returns false, and each caller returns false in turn, so the
            // whole walk ends. The snapshot therefore holds only nodes visited before this quad in
            // depth-first order, and neither the quad itself nor anything after it.
            if (ReferenceEquals(this, node) || node == null)
                return false;
            node.DrawNode(renderer);
            LinkedListNode<Elements.SceneNode> current = node.GetFirstChildNode();
            while (current != null)
            {
                SceneObject child = current.Value as SceneObject;
                current = current.Next;
                if (child != null && !DrawHierarchy(renderer, child))
                    return false;
            }
            return true;
        }

        #endregion Texmap

        #region Attributes

        private static readonly Data2.AttributeNameTable AttributeNames = new Data2.AttributeNameTable(new[] { db.StringTable.Get(8712) });

        #endregion Attributes
    }
}
