/*
 * A keyframe that extends PivotRotation with one rectangle, which it also exposes as four corner
 * points through ICornerPoints. Expose resets the rectangle to a 32 by 32 square centred on the
 * origin. Copy, Clone and Lerp carry the rectangle along with the base state. Serialization adds a
 * single attribute slot, index 12, after the base class's slots. GetStop and SetStop read and
 * write the rectangle's corners, converting between Point and Vector22.
 */
using Grids;
using Geometry;
using Enumerators;
using Serialization;
using Animation;
using Data2;
using db;

namespace App.Drawing
{
    public class CenteredSprite : PivotRotation, ICornerPoints
    {
        protected Rect2 Matrix = Rect2.Empty;

		public Rect2 GetMatrix()
        {
            return Matrix;
        }

		public void SetMatrix(Rect2 value)
        {
            Matrix = value;
        }

		public override void Expose()
        {
            base.Expose();

            // Assign takes x, y, width and height, so the square spans -16 to 16 on both axes.
            Matrix.Assign(-16, -16, 32, 32);
        }

		public override ICopyable Copy(ICopyable source)
        {
            CenteredSprite other = source as CenteredSprite;
            // The rectangle is taken only from another CenteredSprite; for any other source only
            // the base state is copied.
            if ((Keyframe)other != null)
            {
                SetMatrix(other.GetMatrix());
            }

            return base.Copy(source);
        }

		public override ICopyable Clone()
        {
            return new CenteredSprite().Copy(this);
        }

		public override bool Lerp(Keyframe start, Keyframe end, float t)
        {
            base.Lerp(start, end, t);

            CenteredSprite startSprite = start as CenteredSprite;
            CenteredSprite endSprite = end as CenteredSprite;
            // When either keyframe is not a CenteredSprite the rectangle keeps its current value,
            // yet true is still returned.
            if ((Keyframe)startSprite != null && (Keyframe)endSprite != null)
            {
                SetMatrix(Rect2.Lerp(startSprite.GetMatrix(), endSprite.GetMatrix(), t));
            }

            return true;
        }

		public override int GetAttributeIndex(string name)
        {
            int index = AttributeNames.IndexOf(name);
            if (index >= 0)
            {
                // This class's names come after the base slots: the first entry in AttributeNames
                // maps to index 12.
                return index + 12;
            }

            return base.GetAttributeIndex(name);
        }

		public override string GetAttributeName(int index)
        {
            if (index >= 12 && index < 13)
            {
                return AttributeNames.GetName(index - 12);
            }

            return base.GetAttributeName(index);
        }

		public override int GetAttributeCount()
        {
            return 13;
        }

		public override bool SetAttribute(int index, AttributeReader reader)
        {
            switch (index)
            {
                case 12: SetMatrix(Rect2.Read(reader)); return true;
            }

            return base.SetAttribute(index, reader);
        }

		public override bool GetAttribute(int index, AttributeWriter writer)
        {
            switch (index)
            {
                case 12: Rect2.Write(writer, Matrix); return true;
            }

            return base.GetAttribute(index, writer);
        }

		public override bool IsDefaultAttribute(int index)
        {
            switch (index)
            {
                // The rectangle is never reported as default, so slot 12 always counts as holding
                // a value.
                case 12: return false;
            }

            return base.IsDefaultAttribute(index);
        }

        public Vector22 GetStop(int index)
        {
            // Corners are read straight from the rectangle's indexer; GetStopCount reports four,
            // so callers iterate indices 0 to 3.
            return (Vector22)Matrix[index];
        }

        public void SetStop(int index, Vector22 value)
        {
            Matrix[index] = (Point)value;
        }

        public int GetStopCount()
        {
            return 4;
        }

        Vector22 ICornerPoints.GetElementAt(int index)
        {
            return GetStop(index);
        }

        void ICornerPoints.SetElementAt(int index, Vector22 value)
        {
            SetStop(index, value);
        }

        int ICornerPoints.GetCount()
        {
            return GetStopCount();
        }

        private static readonly AttributeNameTable AttributeNames = new AttributeNameTable(new string[]
        {
            StringTable.pae(39398)
        });
    }

}
