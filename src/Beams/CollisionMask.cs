using App.Drawing;
using Core2;
using Data2;
using Geometry;
using Input;
using db;
using Serialization;

namespace Beams
{
    /// <summary>
    /// An image mask that only accepts points inside its force field
    /// and runs a script when hit.
    /// </summary>
    public class CollisionMask : ImageWidget, Execution.IScriptable
    {
        public const string TypeId = "mask";

        protected Model.ScriptContainer scriptContainer = new Model.ScriptContainer();
        protected string onEnterName;
        protected string onExitName;
        protected string onHitName;
        private static readonly AttributeNameTable attributeNames;
        
        /// <summary>
        /// Get our script module.
        /// </summary>
        public Model.ScriptContainer ScriptModule
        {
            get { return scriptContainer; }
        }
        #region Properties
        public string GetOnEnterName()
        {
            return onEnterName;
        }
        public void SetOnEnterName(string a)
        {
            onEnterName = a;
        }

        public string GetOnExitName()
        {
            return onExitName;
        }
        public void SetOnExitName(string a)
        {
            onExitName = a;
        }

        public string GetOnHitName()
        {
            return onHitName;
        }
        public void SetOnHitName(string a)
        {
            onHitName = a;
        }
        #endregion

        #region Type identification
        /// <summary>
        /// Get the name of this object's type.
        /// </summary>
        public override string GetTypeName()
        {
            return StringTable.Get(75418);
        }
        #endregion

        #region Adding
        /// <summary>
        /// Prepare Expose dictionary.
        /// </summary>
        public override void Expose()
        {
            Add(scriptContainer);

            base.Expose();

            // Locked and Selectable are defaulted to false, matching the default checks below.
            LockedFlag.Base = false;
            SelectableFlag.Base = false;
            SetOnEnterName(string.Empty);
            SetOnExitName(string.Empty);
            SetOnHitName(string.Empty);
        }

        /// <summary>
        /// Copies the argument.
        /// </summary>
        /// <param name="a">Object.</param>
        public override Data2.ICopyable Copy(Data2.ICopyable a)
        {
            CollisionMask b = a as CollisionMask;
            if (b != null)
            {
                SetOnEnterName(b.onEnterName);
                SetOnExitName(b.onExitName);
                SetOnHitName(b.onHitName);
            }
            return base.Copy(a);
        }

        /// <summary>
        /// Clone this instance.
        /// </summary>
        public override Data2.ICopyable Clone()
        {
            return new CollisionMask().Copy(this);
        }
        #endregion

        #region Updating
        /// <summary>
        /// Accept only points that collide with the mask.
        /// </summary>
        public override bool AcceptsPoint(Vector22 point)
        {
            // The base check runs first so the texture test is done only for points the widget
            // itself accepts.
            if (!base.AcceptsPoint(point))
                return false;

            return TestCollision(point);
        }
        /// <summary>
        /// Hide the mask and run the hit script.
        /// </summary>
        public override void OnEngaged(PointerEvent pointerEvent, Vector22 point)
        {
            base.OnEngaged(pointerEvent, point);

            if (WorldEnabled)
            {
                // The mask hides itself before running the script, so the script sees it hidden.
                SetSelfVisible(false);
                scriptContainer.RunScript(this, onHitName, new object[0]);
            }
        }
        #endregion

        #region Networking
        /// <summary>
        /// Get the index of the attribute with the specified name.
        /// </summary>
        public override int GetAttributeIndex(string name)
        {
            int i = attributeNames.IndexOf(name);
            // Mask names take indices 10 to 12, matching a count of 13.
            if (i >= 0) return i + 10;
            return base.GetAttributeIndex(name);
        }

        /// <summary>
        /// Get the name of the attribute with the specified index.
        /// </summary>
        public override string GetAttributeName(int index)
        {
            int x = index - 10;
            if (x >= 0 && x < 3)
                return attributeNames.GetName(x);
            return base.GetAttributeName(index);
        }

        /// <summary>
        /// Amount of properties to be serialized.
        /// </summary>
        public override int GetAttributeCount() { return 13; }

        /// <summary>
        /// Sets an attribute value.
        /// </summary>
        public override bool SetAttribute(int index, AttributeReader a)
        {
            switch ((CollisionMaskAttribute)index)
            {
                case CollisionMaskAttribute.OnEnter: onEnterName = ReaderExtensions.ReadString(a); return true;
                case CollisionMaskAttribute.OnExit: onExitName = ReaderExtensions.ReadString(a); return true;
                case CollisionMaskAttribute.OnHit: onHitName = ReaderExtensions.ReadString(a); return true;
                default: return base.SetAttribute(index, a);
            }
        }

        /// <summary>
        /// Writes an attribute value.
        /// </summary>
        public override bool GetAttribute(int index, AttributeWriter x)
        {
            switch ((CollisionMaskAttribute)index)
            {
                case CollisionMaskAttribute.OnEnter: x.Write(onEnterName); return true;
                case CollisionMaskAttribute.OnExit: x.Write(onExitName); return true;
                case CollisionMaskAttribute.OnHit: x.Write(onHitName); return true;
                default: return base.GetAttribute(index, x);
            }
        }

        /// <summary>
        /// Check whether the specified attribute is set to its default.
        /// </summary>
        public override bool IsDefaultAttribute(int index)
        {
            switch ((CollisionMaskAttribute)index)
            {
                case CollisionMaskAttribute.OnEnter: return onEnterName == string.Empty;
                case CollisionMaskAttribute.OnExit: return string.IsNullOrEmpty(onExitName);
                case CollisionMaskAttribute.OnHit: return string.IsNullOrEmpty(onHitName);
                default:
                    switch ((AttributeKind)index)
                    {
                        case AttributeKind.Locked: return !LockedFlag.Base;
                        case AttributeKind.Selectable: return !SelectableFlag.Base;
                        default: return base.IsDefaultAttribute(index);
                    }
            }
        }
        #endregion

        #region Custom logic
        /// <summary>
        /// Map the point into texture space and test it against the force field.
        /// </summary>
        public bool TestCollision(Vector22 point)
        {
            if (ImageTexture == null)
                return false;

            Matrix3x3 matrix = AffineSolver.RentMatrix();
            // The three unit points and the renderer's origin and axes define the affine map from
            // widget space into texture space.
            Vector22[] source = new Vector22[] { AxisVectors.Origin, AxisVectors.UnitX, AxisVectors.UnitY };
            Vector22[] target = new Vector22[] { Renderer.GetVertex0().AsPoint(), Renderer.GetVertex1().AsPoint(), Renderer.GetVertex3().AsPoint() };
            bool result = false;
            // If the map cannot be solved the point is rejected.
            if (AffineSolver.ComputeAffine(matrix, source, target))
            {
                result = IsWithinForceField((Matrix2)matrix * point);
            }
            // The rented matrix goes back on both paths, whether or not the solve succeeded.
            AffineSolver.ReturnMatrix(matrix);
            return result;
        }
        /// <summary>
        /// Check whether the texture's field is strong enough at the point.
        /// </summary>
        public bool IsWithinForceField(Vector22 point)
        {
            if (ImageTexture == null || ImageTexture.Image() == null)
                return false;

            Interpolator field = ImageTexture.Image() as Interpolator;
            if (field == null)
                return false;

            // A point is inside only where the field magnitude exceeds 0.05; a zero field
            // everywhere accepts nothing.
            return field.ComputeFromPoint(point).Magnitude() > 0.05f;
        }

        /// <summary>
        /// Create the object.
        /// </summary>
        public CollisionMask()
        {
            Bootstrap.Bootstrap.Initialize();

            onEnterName = string.Empty;
            onExitName = string.Empty;
            onHitName = string.Empty;
        }
        #endregion

        static CollisionMask()
        {
            Bootstrap.Bootstrap.Initialize();
            attributeNames = new AttributeNameTable(new string[] { StringTable.Get(75430), StringTable.Get(75442), StringTable.Get(75464) });
        }
    }
}
