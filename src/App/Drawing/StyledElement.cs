/*
 * Two element layers that add serialized, blendable style data on top of SizedElement.
 * StyledElement holds a tint and a shadow bounds, owns attribute indices 13 and 14, and can size
 * itself to the first texture cell of the image widget above its parent track. NamedElement adds a
 * name string at index 15. In each layer, Expose resets the fields, Copy copies them before
 * calling the base Copy, Lerp blends them between two keyframes, and the attribute methods answer
 * for the layer's own indices and pass every other index to the base.
 */
namespace App.Drawing
{
    using Geometry = global::Geometry;
    using Animation = global::Animation;
    public class StyledElement : SizedElement
    {
        /// <summary>
        /// Starts at 0, and IsDefaultAttribute reports exactly 0 as the default tint.
        /// </summary>
        protected uint Tint = 0u;

        /// <summary>
        /// Starts as Bounds.Empty, which is the value IsDefaultAttribute compares against.
        /// </summary>
        protected Geometry.Bounds Shadow = Geometry.Bounds.Empty;

        private static readonly Data2.AttributeNameTable AttributeNames;

        /// <summary>
        /// 预制构造函数
        /// </summary>
        public StyledElement()
        {
            Shadow = Geometry.Bounds.Empty; 
        }

        [System.Runtime.CompilerServices.SpecialName]
        public uint GetTint()
        {
            return Tint;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetTint(uint a)
        {
            // Plain assignment with no dirty flag, unlike the setters of the rectangle and text
            // elements.
            Tint = a;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Geometry.Bounds GetShadow()
        {
            return Shadow;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetShadow(Geometry.Bounds a)
        {
            Shadow = a;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void ApplyPosition(bool a)
        {
            // Looks up the parent of ParentTrack as an ImageWidget. If it is not one, or it has no
            // texture, Size stays as it is. Otherwise Size takes the pixel width and height of
            // texture cell 0.
            ImageWidget b = ParentTrack.GetParent() as ImageWidget;
            if (b != null && b.GetTexture() != null)
            {
                Geometry.Rect2 g = b.GetTexture().CellPixelBounds(0u);
                Size.Assign(g.GetWidth(), g.GetHeight());
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool IsAtPosition()
        {
            ImageWidget a = ParentTrack.GetParent() as ImageWidget;
            if (a != null && a.GetTexture() != null)
            {
                Geometry.Rect2 b = a.GetTexture().CellPixelBounds(0u);
                // Compares Size with the same cell-0 dimensions that ApplyPosition assigns.
                // Example: a cell of 64 by 32 and a Size of 64 by 32 gives true. Without an image
                // widget or a texture the result is false.
                return (Size == (new Geometry.Quad(b.GetWidth(), b.GetHeight())));
            }
            return false;
        }

        public override void Expose()
        {
            // The base reset runs first, then this layer's fields return to their constructor
            // values.
            base.Expose();
            Tint = 0u;
            Shadow = Geometry.Bounds.Empty; 
        }

        public override Data2.ICopyable Copy(Data2.ICopyable a)
        {
            StyledElement b = a as StyledElement;
            // The fields are copied only when the source is a StyledElement, but the base Copy
            // runs for any source.
            if (b != null)
            {
                Tint = b.GetTint();
                Shadow = b.GetShadow(); 
            }
            return base.Copy(a);
        }

        public override Data2.ICopyable Clone()
        {
            return new StyledElement().Copy(this);
        }

        public override bool Lerp(Animation.Keyframe a, Animation.Keyframe b, float g)
        {
            StyledElement o = a as StyledElement;
            StyledElement r = b as StyledElement;
            // Tint and shadow are blended only when both keyframes are StyledElements. The weight
            // g goes to EasingMath.Lerp and Bounds.Lerp, and the base blend runs in every case
            // afterward.
            if (o != null && r != null)
            {
                SetTint(Components.EasingMath.Lerp(o.Tint, r.Tint, g));
                Geometry.Bounds.Lerp(out Shadow, ref o.Shadow, ref r.Shadow, g); 
            }
            return base.Lerp(a, b, g);
        }

        public override int GetAttributeIndex(string a)
        {
            int b = AttributeNames.IndexOf(a);
            if (b >= 0)
            {
                // The table holds two names, so positions 0 and 1 map to indices 13 and 14.
                return b + 13;
            }
            return base.GetAttributeIndex(a);
        }

        public override string GetAttributeName(int a)
        {
            // The range 13 to 14 covers both table entries, and 15 is also the attribute count.
            if (a >= 13 && a < 15)
            {
                return AttributeNames.GetName(a - 13);
            }
            return base.GetAttributeName(a);
        }

        public override int GetAttributeCount()
        {
            return 15;
        }

        public override bool SetAttribute(int a, Serialization.AttributeReader b)
        {
            // Index 13 reads a UInt32 into the tint and index 14 reads a bounds value.
            // GetAttribute writes the same two types at the same indices, so writing and then
            // reading restores both.
            switch (a)
            {
                case 13:
                    SetTint(Serialization.ReaderExtensions.ReadUInt32(b));
                    return true;
                case 14:
                    Shadow = Geometry.Bounds.Read(b);
                    return true;
                default:
                    return base.SetAttribute(a, b);
            }
        }

        public override bool GetAttribute(int a, Serialization.AttributeWriter b)
        {
            switch (a)
            {
                case 13:
                    b.Write(Tint);
                    return true;
                case 14:
                    Geometry.Bounds.Write(b, Shadow); 
                    return true;
                default:
                    return base.GetAttribute(a, b);
            }
        }

        public override bool IsDefaultAttribute(int a)
        {
            switch (a)
            {
                case 13:
                    return Tint == 0u;
                case 14:
                    return Shadow == Geometry.Bounds.Empty; 
                default:
                    return base.IsDefaultAttribute(a);
            }
        }

        static StyledElement()
        {
            AttributeNames = new Data2.AttributeNameTable(new string[] { db.StringTable.pae(37686), db.StringTable.pae(37712) }); 
        }
    }

    public class NamedElement : StyledElement
    {
        /// <summary>
        /// Starts empty and is reset to empty. IsDefaultAttribute also treats null as default.
        /// </summary>
        protected string Name;

        private static readonly Data2.AttributeNameTable AttributeNames;

        public NamedElement()
        {
            Name = string.Empty; 
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string GetName()
        {
            return Name;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetName(string a)
        {
            Name = a;
        }

        public override void Expose()
        {
            base.Expose();
            Name = string.Empty; 
        }

        public override Data2.ICopyable Copy(Data2.ICopyable a)
        {
            NamedElement b = a as NamedElement;
            if (b != null)
            {
                Name = b.Name; 
            }
            return base.Copy(a);
        }

        public override Data2.ICopyable Clone()
        {
            return new NamedElement().Copy(this);
        }

        public override bool Lerp(Animation.Keyframe a, Animation.Keyframe b, float g)
        {
            NamedElement o = a as NamedElement;
            NamedElement r = b as NamedElement;
            if (o != null && r != null)
            {
                // A string cannot be blended, so the name switches rather than interpolates. The
                // first keyframe's name is kept for any g below 1.0, and the second keyframe's
                // name is taken at g of 1.0 or more. Example: g = 0.99 keeps o.Name.
                SetName(g < 1.0f ? o.Name : r.Name); 
            }
            return base.Lerp(a, b, g);
        }

        public override int GetAttributeIndex(string a)
        {
            int b = AttributeNames.IndexOf(a);
            if (b >= 0)
            {
                // The single entry maps to 15, directly above StyledElement's two indices, and 16
                // becomes the count.
                return b + 15;
            }
            return base.GetAttributeIndex(a);
        }

        public override string GetAttributeName(int a)
        {
            if (a >= 15 && a < 16)
            {
                return AttributeNames.GetName(a - 15);
            }
            return base.GetAttributeName(a);
        }

        public override int GetAttributeCount()
        {
            return 16;
        }

        public override bool GetAttribute(int a, Serialization.AttributeWriter b)
        {
            switch (a)
            {
                case 15:
                    b.Write(Name);
                    return true;
                default:
                    return base.GetAttribute(a, b);
            }
         }

        public override bool SetAttribute(int a, Serialization.AttributeReader b)
        {
            switch (a)
            {
                case 15:
                    // Assigning Name directly here has the same effect as SetName, which only
                    // assigns.
                    Name = Serialization.ReaderExtensions.ReadString(b);
                    return true;
                default:
                    return base.SetAttribute(a, b);
            }
        }

        public override bool IsDefaultAttribute(int a)
        {
            switch (a)
            {
                case 15:
                    return string.IsNullOrEmpty(Name);
                default:
                    return base.IsDefaultAttribute(a);
            }
        }

        static NamedElement()
        {
            AttributeNames = new Data2.AttributeNameTable(new string[] { db.StringTable.pae(37736) }); 
        }
    }
}
