/*
 * Two element types that each add one attribute index to their base class and hand every other
 * index to it. MusicElement sits on an AudioTrack, owns index 14, and gets its player factory from
 * a bundle looked up through the asset manager. RootElement sits on a SchematicElement and owns
 * index 9. It follows the module it is attached to, and on each state update it rebuilds
 * WorldMatrix from a Sequence module's animator and its own LocalMatrix when certain dirty bits
 * are set.
 */
namespace App.Drawing
{
    using Geometry = global::Geometry;
    /// <summary>   
    /// 音效表演
    /// </summary>
    public class MusicElement : AudioTrack
    {
        public const string MusicKind = "music";

        /// <summary>
        /// This class's own attribute names. A name's position in the table plus 14 gives its
        /// attribute index, so the single entry maps to 14.
        /// </summary>
        private static readonly Data2.AttributeNameTable AttributeNames;

        /// <summary>   
        /// 预制构造函数
        /// </summary>
        public MusicElement()
        {
        }

        public override string GetTypeName()
        {
            return db.StringTable.pae(37758);
        }

        public override Data2.ICopyable Copy(Data2.ICopyable a)
        {
            return base.Copy(a);
        }

        public override Data2.ICopyable Clone()
        {
            // A fresh instance is created and this one is copied into it, so whatever the base
            // Copy chain carries comes along.
            return new MusicElement().Copy(this);
        }

        protected override Assets.HintPanel CreatePlayerFactory()
        {
            return Assets.AssetManager.Instance.GetBundle(db.StringTable.pae(37772));
        }

        /// <summary>
        /// Resolves a name in three steps: first this class's table, offset by 14; then one further
        /// name that maps to index 9; then the base class. Example: the table's only entry has
        /// IndexOf 0 and is returned as 14.
        /// </summary>
        public override int GetAttributeIndex(string a)
        {
            int b = AttributeNames.IndexOf(a);
            if (b >= 0)
            {
                return b + 14;
            }
            if (a == db.StringTable.pae(37786)) return 9;
            return base.GetAttributeIndex(a);
        }

        public override string GetAttributeName(int a)
        {
            // Only index 14 belongs to this class, and subtracting 14 turns it into table position
            // 0.
            if (a >= 14 && a < 15)
            {
                return AttributeNames.GetName(a - 14);
            }
            return base.GetAttributeName(a);
        }

        public override int GetAttributeCount()
        {
            // One past the highest index this class owns, which is 14.
            return 15;
        }

        public override bool SetAttribute(int a, Serialization.AttributeReader b)
        {
            // Index 14 is reported as handled without reading anything from the reader. Every
            // other index is passed to the base.
            switch (a)
            {
                case 14:
                    return true;
                default:
                    return base.SetAttribute(a, b);
            }
        }

        public override bool GetAttribute(int a, Serialization.AttributeWriter b)
        {
            switch (a)
            {
                case 14:
                    return true;
                default:
                    return base.GetAttribute(a, b);
            }
        }

        public override bool IsDefaultAttribute(int a)
        {
            // Index 14 always counts as default, which fits a getter that writes nothing for it.
            switch (a)
            {
                case 14:
                    return true;
                default:
                    return base.IsDefaultAttribute(a);
            }
        }

        static MusicElement()
        {
            // The static constructor runs once, before the type is first used, so the table exists
            // before any attribute lookup.
            AttributeNames = new Data2.AttributeNameTable(new string[] { db.StringTable.pae(37800) });
        }
    }

    public class RootElement : SchematicElement
    {
        public const string RootKind = "root"; 

        private static readonly Data2.AttributeNameTable AttributeNames;

        public RootElement()
        {
        }

        public override string GetTypeName()
        {
            return db.StringTable.pae(37820);
        }

        public override void SetModule(Elements.Element a)
        {
            // Passing the current module again does nothing. A different module is also stored as
            // the parent and raises dirty bit 1, and bit 1 is part of RefreshModule's mask 193.
            if (!object.ReferenceEquals(a, module))
            {
                base.SetModule(a);
                parent = a;
                MarkDirty(1u);
            }
        }

        public override Data2.ICopyable Copy(Data2.ICopyable a)
        {
            return base.Copy(a);
        }

        public override Data2.ICopyable Clone()
        {
            return new RootElement().Copy(this);
        }

        protected override void OnStateUpdate()
        {
            // The base update runs first, so RefreshModule sees whatever the base left in
            // WorldMatrix and in the dirty flags.
            base.OnStateUpdate();
            RefreshModule();
        }

        public override int GetAttributeIndex(string a)
        {
            int b = AttributeNames.IndexOf(a);
            if (b >= 0)
            {
                // The single table entry maps to 9, and 10 becomes the attribute count.
                return b + 9;
            }
            return base.GetAttributeIndex(a);
        }

        public override string GetAttributeName(int a)
        {
            if (a >= 9 && a < 10)
            {
                return AttributeNames.GetName(a - 9);
            }
            return base.GetAttributeName(a);
        }

        public override int GetAttributeCount()
        {
            return 10;
        }

        public override bool SetAttribute(int a, Serialization.AttributeReader b)
        {
            switch (a)
            {
                case 9:
                    return true;
                default:
                    return base.SetAttribute(a, b);
            }
        }

        public override bool GetAttribute(int a, Serialization.AttributeWriter b)
        {
            switch (a)
            {
                case 9:
                    return true;
                default:
                    return base.GetAttribute(a, b);
            }
        }

        public override bool IsDefaultAttribute(int a)
        {
            switch (a)
            {
                case 9:
                    return true;
                default:
                    return base.IsDefaultAttribute(a);
            }
        }

        public void RefreshModule()
        {
            Sequence a = Module as Sequence;
            // Mask 193 combines bits 1, 64 and 128. Any one of them set, together with a module
            // that is a Sequence, triggers the recompute. A module of any other type, or no
            // module, leaves WorldMatrix as it is.
            if (IsDirty(193u) && a != null)
            {
                // The old world matrix is copied into a pooled matrix so that a change can be
                // detected after Multiply, which receives WorldMatrix as its first argument. The
                // pooled matrix is returned at the end of the block.
                Geometry.Matrix3x3 b = Geometry.AffineSolver.RentMatrix().CopyFrom(WorldMatrix);
                Geometry.Matrix3x3.Multiply(WorldMatrix, a.GetAnimator(), LocalMatrix);
                if (b != WorldMatrix)
                {
                    // Children get bit 64 only when the matrix actually changed, so a refresh that
                    // produces the same matrix does not spread updates down the tree.
                    MarkChildrenDirty(64u);
                }
                Geometry.AffineSolver.ReturnMatrix(b);
            }
        }

        static RootElement()
        {
            AttributeNames = new Data2.AttributeNameTable(new string[] { db.StringTable.pae(37832) }); 
        }
    }
}
