/*
 * Scene node whose parent is set to the module it is assigned, and whose world transform is
 * derived from that module. Assigning a new module through SetModule re-parents the node and marks
 * it dirty. Each OnStateUpdate then runs SyncRootHandle, which rebuilds WorldMatrix from
 * LocalMatrix, applying the pose when the module is an Effect. It then updates the shape and flags
 * the children when the world matrix changed. A single RelativeToModel attribute at index 4 is
 * accepted but stores nothing.
 */
using Data2;
using Elements;
using Geometry;
using Serialization;
using db;

namespace Effects2
{
    public class RootModule : SceneNode
    {
        public const string RootTag = "root";

        #region Attribute %

        private static readonly AttributeNameTable sm_AttributeNames;

        #endregion

        public RootModule()
        {
        }

        #region Type

        public override string GetTypeName()
        {
            return StringTable.Get(33892);
        }

        #endregion

        public override void SetModule(Element theModule)
        {
            // Reassigning the same module does nothing, so the node is neither re-parented nor
            // marked dirty.
            if (ReferenceEquals(theModule, module))
                return;

            base.SetModule(theModule);
            // Reads module after base.SetModule has run, so parent follows the newly stored
            // module.
            parent = module;
            MarkDirty(1u);
        }

        #region Clone & Copy

        public override ICopyable Clone()
        {
            return new RootModule().Copy(this);
        }

        #endregion
        #region Update %

        protected override void OnUpdate(float theDeltaSecond)
        {
            base.OnUpdate(theDeltaSecond);
        }

        protected override void OnStateUpdate()
        {
            base.OnStateUpdate();
            SyncRootHandle();
        }

        #endregion

        #region Attribute %

        public override int GetAttributeIndex(string theName)
        {
            int index = sm_AttributeNames.IndexOf(theName);
            if (index >= 0)
            {
                return index + 4;
            }

            return base.GetAttributeIndex(theName);
        }

        public override string GetAttributeName(int theIndex)
        {
            // Only index 4, the single RelativeToModel name, is answered here.
            if (theIndex >= 4 && theIndex < 5)
            {
                return sm_AttributeNames.GetName(theIndex - 4);
            }

            return base.GetAttributeName(theIndex);
        }

        public override int GetAttributeCount()
        {
            return 5;
        }

        public override bool SetAttribute(int theIndex, AttributeReader theValue)
        {
            ResourceAttribute aAttr = (ResourceAttribute)theIndex;
            switch (aAttr)
            {
                // RelativeToModel is accepted without reading theValue or storing anything.
                // GetAttribute writes nothing for it, and IsDefaultAttribute always reports it as
                // default.
                case ResourceAttribute.RelativeToModel:
                    return true;
            }
            return base.SetAttribute(theIndex, theValue);
        }
        public override bool GetAttribute(int theIndex, AttributeWriter theValue)
        {
            ResourceAttribute aAttr = (ResourceAttribute)theIndex;
            switch (aAttr)
            {
                case ResourceAttribute.RelativeToModel:
                    return true;
            }
            return base.GetAttribute(theIndex, theValue);
        }
        public override bool IsDefaultAttribute(int theIndex)
        {
            ResourceAttribute aAttr = (ResourceAttribute)theIndex;
            switch (aAttr)
            {
                case ResourceAttribute.RelativeToModel:
                    return true;
            }
            return base.IsDefaultAttribute(theIndex);
        }

        protected void SyncRootHandle()
        {
            // Recomputes only when IsDirty reports the mask; otherwise WorldMatrix and Shape keep
            // their last values.
            if (IsDirty(49u))
            {
                Effect anAnimation = Module as Effect;
                // The old world matrix is copied into a rented matrix so the change check below
                // can compare against it after WorldMatrix is overwritten. The rented matrix goes
                // back to AffineSolver at the end of the block.
                Matrix3x3 aPreviousWorldMatrix = AffineSolver.RentMatrix().CopyFrom(WorldMatrix);
                if (anAnimation != null)
                {
                    Matrix3x3.Multiply(WorldMatrix, anAnimation.GetPose(), LocalMatrix);
                }
                else
                {
                    WorldMatrix.CopyFrom(LocalMatrix);
                }
                Shape.Assign(GetWorldPosition(), (Size2)GetWorldPosition());
                // Children are flagged only on an actual change, so an update that leaves the
                // transform the same does not dirty them.
                if (aPreviousWorldMatrix != WorldMatrix)
                {
                    MarkChildrenDirty(32u);
                }
                AffineSolver.ReturnMatrix(aPreviousWorldMatrix);
            }
        }

        #endregion

        static RootModule()
        {
            sm_AttributeNames = new AttributeNameTable(new string[] { "RelativeToModel" });
        }
    }
}
