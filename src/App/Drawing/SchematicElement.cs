/*
 * Gives each board item a 2D transform built from Origin, Shift, Scale and Angle and composes it
 * with a parent's world matrix. Setters, Copy and ApplyState change these values and mark dirty
 * bit 128. RefreshGeometry, run from OnStateUpdate, rebuilds LocalMatrix from identity and
 * recomputes WorldMatrix when IsDirty accepts the mask 193, which combines 128 with 64 and 1. It
 * then raises Resized and Moved. Moving an item marks its children with bit 64, so their next
 * update recomputes their own world matrices.
 */
using Animation;
using Core2;
using Data2;
using Geometry;
using Serialization;
using System;
using System.Runtime.CompilerServices;
namespace App.Drawing
{
    /// <summary>
    /// Base class for board items.
    /// </summary>
    public class SchematicElement : SceneObject
    {
        public const string PlaceholderName = "dummy";
        /// <summary>
        /// Origin, Shift, Scale and Angle are the inputs UpdateLocalMatrix turns into LocalMatrix;
        /// each setter marks bit 128 only on a change.
        /// </summary>
        protected Vector22 Origin;
        protected Vector22 Shift;
        protected Vector22 Scale;
        protected float Angle;
        /// <summary>
        /// Backing delegates for Moved2 and Resized2, cleared by Dispose.
        /// </summary>
        protected ChangeHandler Moved;
        protected ChangeHandler Resized;
        protected Matrix3x3 LocalMatrix = new Matrix3x3(true);
        /// <summary>
        /// Parent world matrix combined with LocalMatrix, or a copy of LocalMatrix without a
        /// scene-object parent; RefreshGeometry keeps it current.
        /// </summary>
        protected Matrix3x3 WorldMatrix = new Matrix3x3(true);
        private static readonly AttributeNameTable AttributeNames = new AttributeNameTable(new string[]
        {
            db.StringTable.pae(8394)
        });
        public SchematicElement()
        {
            Origin = Vector22.Zero;
            Shift = Vector22.Zero;
            Scale = Vector22.One;
        }
        [SpecialName]
        public override Matrix2 GetWorldPosition()
        {
            return WorldMatrix;
        }
        [SpecialName]
        public override Vector22 GetWorldFacing()
        {
            return new Vector22(WorldMatrix.M13, WorldMatrix.M23);
        }
        [SpecialName]
        public override Vector22 GetLocalFacing()
        {
            SceneObject parent = GetParent() as SceneObject;
            // Shift + Origin is mapped by the parent's world matrix or, without a parent, by the
            // owning Sequence's animator, and is returned as is when neither exists.
            Vector22 result = Shift + Origin;
            if (parent != null)
            {
                Vector22.Transform(out result, parent.GetWorldPosition(), result);
            }
            else
            {
                Sequence sequence = Module as Sequence;
                if (sequence != null)
                {
                    Vector22.Transform(out result, sequence.GetAnimator(), result);
                }
            }
            return result;
        }
        /// <summary>
        /// Gets or sets bounding pivot of the board item.
        /// </summary>
        [SpecialName]
        public Vector22 GetOrigin()
        {
            return Origin;
        }
        /// <summary>
        /// Gets or sets bounding pivot of the board item.
        /// </summary>
        [SpecialName]
        public void SetOrigin(Vector22 value)
        {
            if (Origin != value)
            {
                Origin = value;
                MarkDirty(128u);
            }
        }
        /// <summary>
        /// Gets or sets local position of the board item.
        /// </summary>
        [SpecialName]
        public Vector22 GetShift()
        {
            return Shift;
        }
        /// <summary>
        /// Gets or sets local position of the board item.
        /// </summary>
        [SpecialName]
        public void SetShift(Vector22 value)
        {
            if (Shift != value)
            {
                Shift = value;
                MarkDirty(128u);
            }
        }
        /// <summary>
        /// Gets or sets the scale of the board item.
        /// </summary>
        [SpecialName]
        public Vector22 GetScale()
        {
            return Scale;
        }
        /// <summary>
        /// Gets or sets the scale of the board item.
        /// </summary>
        [SpecialName]
        public void SetScale(Vector22 value)
        {
            if (Scale != value)
            {
                Scale = value;
                MarkDirty(128u);
            }
        }
        /// <summary>
        /// Gets or sets the angle of the board item in radians.
        /// </summary>
        [SpecialName]
        public float GetAngle()
        {
            return Angle;
        }
        /// <summary>
        /// Gets or sets the angle of the board item in radians.
        /// </summary>
        [SpecialName]
        public void SetAngle(float value)
        {
            // Compared with Equals, so a repeated NaN is not treated as a change.
            if (!Angle.Equals(value))
            {
                Angle = value;
                MarkDirty(128u);
            }
        }
        /// <summary>
        /// Data changed event.
        /// </summary>
        public event ChangeHandler Moved2
        {
            add
            {
                // Removing before adding keeps a handler from being subscribed twice; adding the
                // same handler again leaves one subscription.
                Moved -= value;
                Moved += value;
            }
            remove
            {
                Moved -= value;
            }
        }
        /// <summary>
        /// Proprety changed event.
        /// </summary>
        public event ChangeHandler Resized2
        {
            add
            {
                Resized -= value;
                Resized += value;
            }
            remove
            {
                Resized -= value;
            }
        }
        [SpecialName]
        public Matrix3x3 GetLocalMatrix()
        {
            return LocalMatrix;
        }
        public override string GetTypeName()
        {
            return db.StringTable.pae(8380);
        }
        public override void Dispose()
        {
            base.Dispose();
            Moved = null;
            Resized = null;
        }
        public override void Expose()
        {
            base.Expose();
            // Setters are used so bit 128 is marked when any value actually resets; both matrices
            // are then set to identity directly.
            SetOrigin(Vector22.Zero);
            SetShift(Vector22.Zero);
            SetScale(Vector22.One);
            SetAngle(0f);
            LocalMatrix.SetIdentity();
            WorldMatrix.SetIdentity();
        }
        public override ICopyable Copy(ICopyable source)
        {
            SchematicElement element = source as SchematicElement;
            if (element != null)
            {
                // Transform values pass through the setters, so only ones that differ mark bit
                // 128.
                SetOrigin(element.GetOrigin());
                SetShift(element.GetShift());
                SetScale(element.GetScale());
                SetAngle(element.GetAngle());
            }
            return base.Copy(source);
        }
        public override ICopyable Clone()
        {
            return new SchematicElement().Copy(this);
        }
        public override AnimationTrack CreateState()
        {
            return new TypedAnimationTrack<PivotRotation>();
        }
        public override void ApplyState(Keyframe properties)
        {
            PivotRotation rotation = properties as PivotRotation;
            if (rotation != null)
            {
                SetOrigin(rotation.GetOrigin());
                SetShift(rotation.GetTarget());
                // The keyframe's target feeds Shift and its pivot feeds Scale; WriteState writes
                // the same pairs back.
                SetScale(rotation.GetPivot());
                SetAngle(rotation.GetAngle());
            }
            base.ApplyState(properties);
        }
        public override void WriteState(Keyframe properties)
        {
            PivotRotation rotation = properties as PivotRotation;
            if (rotation != null)
            {
                rotation.SetOrigin(Origin);
                rotation.SetTarget(Shift);
                rotation.SetPivot(Scale);
                rotation.SetAngle(Angle);
            }
            base.WriteState(properties);
        }
        protected override void OnDrawWire(ShapeRenderer paint, Color2 color)
        {
            // Outlines a 32 by 32 quad placed by the world position.
            paint.DrawQuadOutline(GetWorldPosition() * new global::Geometry.Quad(32, 32), color);
        }
        protected override void OnStateUpdate()
        {
            base.OnStateUpdate();
            // Subclasses call base.OnStateUpdate first, so this refresh precedes their own
            // geometry work.
            RefreshGeometry();
        }
        /// <summary>
        /// Updates the modifier.
        /// </summary>
        protected virtual void UpdateLocalMatrix()
        {
            // Applies steps onto LocalMatrix, so it needs the identity reset RefreshGeometry does
            // first; each step is skipped when its value is neutral.
            if (Scale != Vector22.One)
            {
                LocalMatrix.Scale(Scale);
            }
            if (Shift != Vector22.Zero)
            {
                // The rotation sits between a translation by -Shift and a translation by Shift +
                // Origin.
                LocalMatrix.Translate(-Shift);
            }
            if (!Angle.Equals(0f))
            {
                LocalMatrix.Rotate(Angle);
            }
            if (Shift != Vector22.Zero || Origin != Vector22.Zero)
            {
                LocalMatrix.Translate(Shift + Origin);
            }
        }
        /// <summary>
        /// Called when data changed.
        /// </summary>
        protected virtual void RaiseResized()
        {
            // Bounds collapses to a zero-size box at the world facing point; PolylineElement
            // replaces it with the points' bounds afterward.
            Bounds.Assign(GetWorldFacing(), Size2.Zero);
            if (Resized != null)
            {
                Resized(this);
            }
        }
        /// <summary>
        /// Called when data changed.
        /// </summary>
        protected virtual void RaiseMoved()
        {
            // Bit 64 on the children falls in their RefreshGeometry mask 193, so they recompute
            // their world matrices from this one.
            MarkChildrenDirty(64u);
            if (Moved != null)
            {
                Moved(this);
            }
        }
        public override int GetAttributeIndex(string name)
        {
            int num = AttributeNames.IndexOf(name);
            if (num >= 0)
            {
                // The single local name maps to index 9; other names go to the base.
                return num + 9;
            }
            return base.GetAttributeIndex(name);
        }
        public override string GetAttributeName(int index)
        {
            if (index >= 9 && index < 10)
            {
                return AttributeNames.GetName(index - 9);
            }
            return base.GetAttributeName(index);
        }
        public override int GetAttributeCount()
        {
            return 10;
        }
        public override bool SetAttribute(int index, AttributeReader source)
        {
            ElementAttribute attribute = (ElementAttribute)index;
            if (attribute == ElementAttribute.Transform)
            {
                return true;
            }
            return base.SetAttribute(index, source);
        }
        public override bool GetAttribute(int index, AttributeWriter dest)
        {
            ElementAttribute attribute = (ElementAttribute)index;
            if (attribute == ElementAttribute.Transform)
            {
                return true;
            }
            return base.GetAttribute(index, dest);
        }
        public override bool IsDefaultAttribute(int index)
        {
            ElementAttribute attribute = (ElementAttribute)index;
            if (attribute == ElementAttribute.Transform)
            {
                return true;
            }
            return base.IsDefaultAttribute(index);
        }
        /// <summary>
        /// Updates the state of the board item.
        /// </summary>
        public void RefreshGeometry()
        {
            // LocalMatrix is rebuilt from identity whenever 128 is dirty, since UpdateLocalMatrix
            // only applies steps onto it.
            if (IsDirty(128u))
            {
                LocalMatrix.SetIdentity();
                UpdateLocalMatrix();
            }
            if (IsDirty(193u))
            {
                // A rented matrix receives WorldMatrix before it is recomputed, for the comparison
                // below, and is returned to AffineSolver at the end.
                Matrix3x3 previous = AffineSolver.RentMatrix().CopyFrom(WorldMatrix);
                SceneObject parent = GetParent() as SceneObject;
                // Without a SceneObject parent, WorldMatrix takes LocalMatrix alone.
                if (parent != null)
                {
                    Matrix3x3.Multiply(WorldMatrix, parent.GetWorldPosition(), LocalMatrix);
                }
                else
                {
                    WorldMatrix.CopyFrom(LocalMatrix);
                }
                // Resized is raised only when 128 is dirty, not when a change arrives only through
                // the parent via bit 64.
                if (IsDirty(128u))
                {
                    RaiseResized();
                }
                // RaiseMoved, which marks the children, runs only when the old and new matrices
                // compare unequal.
                if (previous != WorldMatrix)
                {
                    RaiseMoved();
                }
                AffineSolver.ReturnMatrix(previous);
            }
        }
    }
}
