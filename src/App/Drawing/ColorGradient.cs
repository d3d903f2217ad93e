/*
 * A keyframe that extends PivotRotation with a grid of 2D vertices and a numeric mode, and exposes
 * the grid's vertices as corner points through ICornerPoints. The grid object is created once and
 * kept: SetStops and Lerp copy data into it rather than replacing it, and Expose registers it with
 * the base through Add. Lerp blends grids of equal shape vertex by vertex and otherwise snaps to
 * one end. A name-keyed attribute parses grid text into the vertices, while indexed slot 12
 * carries the mode.
 */
using Geometry;
using Data2;
using Enumerators;
using Animation;
using App.Geometry;
using System.Globalization;
using Grids;
using Serialization;
using Components;
using db;

namespace App.Drawing
{
    public class ColorGradient : PivotRotation, ICornerPoints
    {
        protected VertexGrid<Vector2Value> Stops = new VertexGrid<Vector2Value>();
        protected uint Mode;

		public VertexGrid<Vector2Value> GetStops()
        {
            return Stops;
        }

		public void SetStops(VertexGrid<Vector2Value> value)
        {
            if (Stops != value)
            {
                // The identity check skips copying the grid onto itself.
                Stops.CopyFrom(value);
            }
        }

        public void SetMode(uint value)
        {
            Mode = value;
        }

		public uint GetMode()
        {
            return Mode;
        }

		public void AddQuad(global::Geometry.Quad quad)
        {
            Stops.FillFromQuad(quad);
        }

		public global::Geometry.Quad GetQuad()
        {
            if (Stops.VertexCount() > 0)
            {
                // Corners are taken in the order first, top-right, last, bottom-left; an empty
                // grid yields Quad.Empty instead.
                return new global::Geometry.Quad((Vector22)Stops.FirstVertex(), (Vector22)Stops.TopRightVertex(), (Vector22)Stops.LastVertex(), (Vector22)Stops.BottomLeftVertex());
            }
            return global::Geometry.Quad.Empty;
        }

		public override void Dispose()
        {
            base.Dispose();

            Stops.Clear();
        }

		public override void Expose()
        {
            base.Expose();

            Add(Stops);

            // Zero matches what IsDefaultAttribute treats as the default mode.
            Mode = 0;
        }

        public override ICopyable Copy(ICopyable source)
        {
            ColorGradient other = source as ColorGradient;
            if ((Keyframe)other != null)
            {
                // Only the mode is copied here, before base Copy runs.
                SetMode(other.Mode);
            }

            return base.Copy(source);
        }

		public override ICopyable Clone()
        {
            return new ColorGradient().Copy(this);
        }

		public override bool Lerp(Keyframe start, Keyframe end, float t)
        {
            ColorGradient startGradient = start as ColorGradient;
            ColorGradient endGradient = end as ColorGradient;
            if ((Keyframe)startGradient != null && (Keyframe)endGradient != null)
            {
                // Vertex-by-vertex interpolation needs identical row and column counts in both
                // keyframes.
                if (startGradient.GetStops().RowCount() == endGradient.GetStops().RowCount() && startGradient.GetStops().ColumnCount() == endGradient.GetStops().ColumnCount())
                {
                    VertexGrid<Vector2Value>.Interpolate(this.Stops, startGradient.GetStops(), endGradient.GetStops(), t);
                }
                else
                {
                    // Mismatched grids snap instead: any t below 1, such as 0.99, keeps the start
                    // grid, and only t of 1 or more switches to the end grid.
                    if (t < 1f)
                    {
                        Stops.CopyFrom(startGradient.GetStops());
                    }
                    else
                    {
                        Stops.CopyFrom(endGradient.GetStops());
                    }
                }

                // The mode is blended through EasingMath.Lerp even when the grids snapped.
                Mode = EasingMath.Lerp(startGradient.Mode, endGradient.Mode, t);
            }

            // Base interpolation runs after this class's own, and its result is returned.
            return base.Lerp(start, end, t);
        }

		public override bool SetAttribute(string name, AttributeReader reader)
        {
			if (name == StringTable.pae(39360))
            {
                ResizableArray<string> data = new ResizableArray<string>();
                ReaderExtensions.ReadCollection(reader, data);

				// The read strings are joined through ToString and parsed with invariant culture;
				// if parsing gives null, the grid is left unchanged and true is still returned.
				Grid grid = Grid.Parse(data.ToString(), CultureInfo.InvariantCulture);
                if (grid != null)
                {
                    // The grid takes the parsed shape first, then each parsed cell's position is
                    // copied into the matching vertex, row by row.
                    Stops.Resize(grid.GetRows(), grid.GetColumns());

                    for (int row = 0; row < Stops.RowCount(); row++)
                    {
                        for (int column = 0; column < Stops.ColumnCount(); column++)
                        {
							Vector2Value vertex = Stops.GetVertex(row, column);

							Grids.Vertex cell = grid.GetCell(row, column);
							vertex.Coordinates = cell.Position;
                        }
                    }
                }

                return true;
            }

            return base.SetAttribute(name, reader);
        }

		public override int GetAttributeIndex(string name)
        {
            int index = AttributeNames.IndexOf(name);
            if (index >= 0)
            {
                // The single name in AttributeNames maps to index 12, after the base slots.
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
				// Slot 12 reads the mode as an unsigned 32-bit value.
				case 12: SetMode(ReaderExtensions.ReadUInt32(reader)); return true;
			}
            return base.SetAttribute(index, reader);
        }

		public override bool GetAttribute(int index, AttributeWriter writer)
        {
			switch (index)
			{
				case 12: writer.Write(Mode); return true;
			}
            return base.GetAttribute(index, writer);
        }

		public override bool IsDefaultAttribute(int index)
        {
			switch (index)
			{
				case 12: return (Mode == 0u);
			}
            return base.IsDefaultAttribute(index);
        }

        Vector22 ICornerPoints.GetElementAt(int index)
        {
            // These members address vertices by one flat index, from 0 up to VertexCount minus
            // one.
            return (Vector22)Stops.GetVertex(index);
        }

        void ICornerPoints.SetElementAt(int index, Vector22 value)
        {
            Stops.GetVertex(index).Coordinates = value;
        }

        int ICornerPoints.GetCount()
        {
            return Stops.VertexCount();
        }

        private static readonly AttributeNameTable AttributeNames = new AttributeNameTable(new string[]
        {
			StringTable.pae(39372),
        });
    }

}
