/*
 * Defines two keyframe types for animation tracks: PivotRotation stores an origin, target, pivot
 * and angle, and GridBlend adds a vertex grid, two tile indices and a weight on top of it.
 * TexturedMesh creates a track of GridBlend keyframes, writes its grid and tile into them, and
 * applies the interpolated result back as points, tiles and blend. Lerp in each class fills its
 * own fields from the two surrounding keyframes, then hands on to the base, so one call blends the
 * whole chain. Attribute indices are stacked: each class's name table is offset past its base's
 * count, and Set, Get and IsDefault handle their own indices and pass the rest to the base.
 */
using System;
using System.Globalization;

namespace App.Drawing
{
    using Animation = global::Animation;
    /// <summary>
    /// Keyframe holding origin, target, pivot and an angle in radians. Lerp blends all four
    /// linearly between two rotation keyframes.
    /// </summary>
    public class PivotRotation : EasedKeyframe
    {
        /// <summary>
        /// Fields rather than properties, because Lerp passes other instances' fields by ref to
        /// Vector22.Lerp.
        /// </summary>
        protected global::Geometry.Vector22 Origin;
        protected global::Geometry.Vector22 Target;
        protected global::Geometry.Vector22 Pivot;
        /// <summary>
        /// Held in radians. The degree accessors convert on every call and store nothing extra.
        /// </summary>
        protected float Angle;

        /// <summary>
        /// Angle is left at its field default of 0, which matches the default tested in
        /// IsDefaultAttribute.
        /// </summary>
        public PivotRotation()
        {
            Origin = global::Geometry.Vector22.Zero;
            Target = global::Geometry.Vector22.Zero;
            // Pivot carries the element's scale (SchematicElement.ApplyState), so it defaults to
            // Vector22.One, as the element's own scale does. IsDefaultAttribute compares against the
            // same value.
            Pivot = global::Geometry.Vector22.One;
        }

        public global::Geometry.Vector22 GetOrigin()
        {
            return Origin;
        }

        public void SetOrigin(global::Geometry.Vector22 origin)
        {
            Origin = origin;
        }

        public global::Geometry.Vector22 GetTarget()
        {
            return Target;
        }

        public void SetTarget(global::Geometry.Vector22 target)
        {
            Target = target;
        }

        public global::Geometry.Vector22 GetPivot()
        {
            return Pivot;
        }

        public void SetPivot(global::Geometry.Vector22 pivot)
        {
            Pivot = pivot;
        }

        public float GetAngle()
        {
            return Angle;
        }

        public void SetAngle(float angle)
        {
            Angle = angle;
        }

        /// <summary>
        /// Conversion example: an Angle of π stored in radians reads back as 180 degrees.
        /// </summary>
        public float GetAngleDegrees()
        {
            return Angle * 180 / (float)Math.PI;
        }

        /// <summary>
        /// For example, 90 degrees is stored as π/2, about 1.5708 radians.
        /// </summary>
        public void SetAngleDegrees(float degrees)
        {
            Angle = degrees * (float)Math.PI / 180;
        }

        /// <summary>
        /// Resets all four fields to the same values the constructor gives, so a reused keyframe
        /// reports every own attribute as default again.
        /// </summary>
        public override void Expose()
        {
            base.Expose();
            Origin = global::Geometry.Vector22.Zero;
            Target = global::Geometry.Vector22.Zero;
            Pivot = global::Geometry.Vector22.One;
            Angle = 0f;
        }

        /// <summary>
        /// Own fields are set first, then the base copies its part. The base's return value is
        /// passed back to the caller.
        /// </summary>
        public override Data2.ICopyable Copy(Data2.ICopyable other)
        {
            PivotRotation rotation = other as PivotRotation;
            if (rotation != null)
            {
                Origin = rotation.GetOrigin();
                Target = rotation.GetTarget();
                Pivot = rotation.GetPivot();
                Angle = rotation.GetAngle();
            }
            return base.Copy(other);
        }

        /// <summary>
        /// Each subclass overrides Clone with its own constructor, so a clone keeps the runtime
        /// type and Copy fills every level.
        /// </summary>
        public override Data2.ICopyable Clone()
        {
            return new PivotRotation().Copy(this);
        }

        /// <summary>
        /// When either keyframe is not a PivotRotation, the own fields keep their values and only
        /// the base lerp runs.
        /// </summary>
        public override bool Lerp(Animation.Keyframe from, Animation.Keyframe to, float amount)
        {
            PivotRotation first = from as PivotRotation;
            PivotRotation second = to as PivotRotation;
            if (first != null && second != null)
            {
                // Each component moves with amount. For example, an Origin X going from 0 to 10
                // becomes 2.5 at amount 0.25.
                global::Geometry.Vector22.Lerp(out Origin, ref first.Origin, ref second.Origin, amount);
                global::Geometry.Vector22.Lerp(out Target, ref first.Target, ref second.Target, amount);
                global::Geometry.Vector22.Lerp(out Pivot, ref first.Pivot, ref second.Pivot, amount);
                Angle = Components.EasingMath.Lerp(first.Angle, second.Angle, amount);
            }

            return base.Lerp(from, to, amount);
        }

        /// <summary>
        /// Own attributes start at index 8 and end before 12. A second name also maps to index 9,
        /// which is the same index as the second table entry.
        /// </summary>
        public override int GetAttributeIndex(string name)
        {
            // A table position p gives index p + 8. For example, the third name gives 10. An
            // unknown name falls through to the base's indices.
            int ret = AttributeNames.IndexOf(name);
            if (ret >= 0)
                return ret + 8;
            if (name == db.StringTable.Get(8554))
                return 9;
            return base.GetAttributeIndex(name);
        }

        public override string GetAttributeName(int index)
        {
            // Maps indices 8 to 11 back onto table positions 0 to 3. For example, 11 reads the
            // fourth name.
            if (index >= 8 &&
                index < 12)
                return AttributeNames.GetName(index - 8);
            return base.GetAttributeName(index);
        }

        /// <summary>
        /// The base's 8 indices plus the 4 own ones. GridBlend raises this to 13.
        /// </summary>
        public override int GetAttributeCount()
        {
            return 12;
        }

        public override bool SetAttribute(int index, Serialization.AttributeReader reader)
        {
            // Each own case reads exactly one value and returns true to mark the index as handled.
            // Any other index goes to the base reader.
            switch ((RotationAttribute)index)
            {
                case RotationAttribute.start: SetOrigin(global::Geometry.Vector22.Read(reader)); return true;
                case RotationAttribute.dst: SetTarget(global::Geometry.Vector22.Read(reader)); return true;
                case RotationAttribute.script: SetPivot(global::Geometry.Vector22.Read(reader)); return true;
                // The value is stored without conversion, so serialized angles are in radians.
                case RotationAttribute.angle: SetAngle(Serialization.ReaderExtensions.ReadSingle(reader)); return true;
                default: return base.SetAttribute(index, reader);
            }
        }

        public override bool GetAttribute(int index, Serialization.AttributeWriter writer)
        {
            switch ((RotationAttribute)index)
            {
                case RotationAttribute.start: global::Geometry.Vector22.Write(writer, Origin); return true;
                case RotationAttribute.dst: global::Geometry.Vector22.Write(writer, Target); return true;
                case RotationAttribute.script: global::Geometry.Vector22.Write(writer, Pivot); return true;
                // Written as radians, the same unit SetAttribute reads back.
                case RotationAttribute.angle: writer.Write(Angle); return true;
                default: return base.GetAttribute(index, writer);
            }
        }

        public override bool IsDefaultAttribute(int index)
        {
            switch ((RotationAttribute)index)
            {
                // These defaults match the constructor and Expose, so untouched fields can be left
                // out when attributes are written.
                case RotationAttribute.start: return Origin == global::Geometry.Vector22.Zero;
                case RotationAttribute.dst: return Target == global::Geometry.Vector22.Zero;
                case RotationAttribute.script: return Pivot == global::Geometry.Vector22.One;
                case RotationAttribute.angle: return Angle.Equals(0f);
                default: return base.IsDefaultAttribute(index);
            }
        }

        /// <summary>
        /// Entry order fixes the indices: position 0 is 8, 1 is 9, 2 is 10 and 3 is 11. Reordering
        /// changes which attribute each serialized index means.
        /// </summary>
        private static readonly Data2.AttributeNameTable AttributeNames = new Data2.AttributeNameTable(new[] { db.StringTable.Get(8570), db.StringTable.Get(8590), db.StringTable.Get(8604), db.StringTable.Get(8618) });
    }

    /// <summary>
    /// Keyframe adding a vertex grid, two tile indices and a weight for TexturedMesh. Its attribute
    /// indices continue at 12, after PivotRotation's range.
    /// </summary>
    public class GridBlend : PivotRotation, global::Geometry.ICornerPoints
    {
        /// <summary>
        /// Allocated once. SetGrid, Lerp and the attribute parser all write into this instance
        /// instead of replacing it.
        /// </summary>
        protected App.Geometry.VertexGrid<App.Geometry.Vector2Value> Grid;
        /// <summary>
        /// TexturedMesh.ApplyState uses StartIndex as HorizontalTile, EndIndex as VerticalTile and
        /// Weight as Blend.
        /// </summary>
        protected uint StartIndex;
        protected uint EndIndex;
        protected float Weight;

        public GridBlend()
        {
            Grid = new App.Geometry.VertexGrid<App.Geometry.Vector2Value>();
        }

        public App.Geometry.VertexGrid<App.Geometry.Vector2Value> GetGrid()
        {
            return Grid;
        }

        /// <summary>
        /// The reference check skips copying a grid onto itself.
        /// </summary>
        public void SetGrid(App.Geometry.VertexGrid<App.Geometry.Vector2Value> value)
        {
            if (Grid != value)
            {
                Grid.CopyFrom(value);
            }
        }

        public uint GetStartIndex()
        {
            return StartIndex;
        }

        public void SetStartIndex(uint index)
        {
            StartIndex = index;
        }

        public uint GetEndIndex()
        {
            return EndIndex;
        }

        public void SetEndIndex(uint index)
        {
            EndIndex = index;
        }

        public float GetWeight()
        {
            return Weight;
        }

        public void SetWeight(float weight)
        {
            Weight = weight;
        }

        /// <summary>
        /// Fills the grid from the quad. GetQuad reads the four corners back out of the grid.
        /// </summary>
        public void SetQuad(global::Geometry.Quad quad)
        {
            Grid.FillFromQuad(quad);
        }

        /// <summary>
        /// The corners are taken in the order first, top-right, last, bottom-left. An empty grid
        /// gives Quad.Empty.
        /// </summary>
        public global::Geometry.Quad GetQuad()
        {
            if (Grid.VertexCount() > 0)
                return new global::Geometry.Quad((global::Geometry.Vector22)Grid.FirstVertex(), (global::Geometry.Vector22)Grid.TopRightVertex(), (global::Geometry.Vector22)Grid.LastVertex(), (global::Geometry.Vector22)Grid.BottomLeftVertex());
            return global::Geometry.Quad.Empty;
        }

        /// <summary>
        /// The grid is cleared but stays allocated, so the instance can be reused.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            Grid.Clear();
        }

        public override void Expose()
        {
            base.Expose();
            // Add(Grid) registers the grid during Expose, and the indices and weight return to
            // zero.
            Add(Grid);
            StartIndex = 0;
            EndIndex = 0;
            Weight = 0f;
        }

        /// <summary>
        /// Only the indices and weight are copied here. The grid is not copied.
        /// </summary>
        public override Data2.ICopyable Copy(Data2.ICopyable other)
        {
            GridBlend blend = other as GridBlend;
            if (blend != null)
            {
                SetStartIndex(blend.StartIndex);
                SetEndIndex(blend.EndIndex);
                SetWeight(blend.Weight);
            }
            return base.Copy(other);
        }

        public override Data2.ICopyable Clone()
        {
            return new GridBlend().Copy(this);
        }

        /// <summary>
        /// Runs before PivotRotation.Lerp, because base.Lerp is called at the end.
        /// </summary>
        public override bool Lerp(Animation.Keyframe from, Animation.Keyframe to, float amount)
        {
            GridBlend first = from as GridBlend;
            GridBlend second = to as GridBlend;
            if (first != null && second != null)
            {
                // Grids of equal shape are interpolated point by point. Grids of different shapes
                // cannot be, so the first grid is held until amount reaches 1, and the second is
                // used from then on.
                if (first.GetGrid().RowCount() == second.GetGrid().RowCount() &&
                    first.GetGrid().ColumnCount() == second.GetGrid().ColumnCount())
                    App.Geometry.VertexGrid<App.Geometry.Vector2Value>.Interpolate(Grid, first.GetGrid(), second.GetGrid(), amount);
                else if (amount < 1f)
                    Grid.CopyFrom(first.GetGrid());
                else
                    Grid.CopyFrom(second.GetGrid());
                // The start index switches only at the end. For example, amount 0.99 keeps the
                // first keyframe's index, and amount 1 takes the second's.
                SetStartIndex(amount < 1f ? first.StartIndex : second.StartIndex);
                // End index takes the second keyframe's start index. Together with weight =
                // amount, TexturedMesh cross-fades from the first tile to the next.
                SetEndIndex(second.GetStartIndex());
                // For example, amount 0.4 gives the keyframe a weight of 0.4. TexturedMesh then
                // draws the blend layer at 0.4 alpha and the base layer at 0.6.
                SetWeight(amount);
            }
            // Blends origin, target, pivot and angle, then whatever the lower levels hold.
            return base.Lerp(from, to, amount);
        }

        /// <summary>
        /// The named grid attribute is read as a string collection and parsed with the invariant
        /// culture. When parsing fails, the grid stays as it was, but the attribute still counts as
        /// handled.
        /// </summary>
        public override bool SetAttribute(string name, Serialization.AttributeReader reader)
        {
            // This grid attribute is matched by name only. It has no entry in the index table, so
            // the index-based overloads never see it.
            if (name == db.StringTable.Get(8632))
            {
                Enumerators.ResizableArray<string> temp = new Enumerators.ResizableArray<string>();
                Serialization.ReaderExtensions.ReadCollection(reader, temp);
                Grids.Grid source = Grids.Grid.Parse(temp.ToString(), CultureInfo.InvariantCulture);
                if (source != null)
                {
                    // Resizing first keeps both loops within bounds. Every vertex then takes the
                    // position of the matching source cell.
                    Grid.Resize(source.GetRows(), source.GetColumns());
                    for (int i = 0; i < Grid.RowCount(); ++i)
                    {
                        for (int n = 0; n < Grid.ColumnCount(); ++n)
                        {
                            App.Geometry.Vector2Value p = Grid.GetVertex(i, n);
                            Grids.Vertex cell = source.GetCell(i, n);
                            p.Coordinates = cell.Position;
                        }
                    }
                }
                return true;
            }
            return base.SetAttribute(name, reader);
        }

        public override int GetAttributeIndex(string name)
        {
            // The single table entry maps to index 12. Other names go to PivotRotation, including
            // its alias for 9.
            int ret = AttributeNames.IndexOf(name);
            if (ret >= 0)
                return ret + 12;
            return base.GetAttributeIndex(name);
        }

        public override string GetAttributeName(int index)
        {
            if (index >= 12 &&
                index < 13)
                return AttributeNames.GetName(index - 12);
            return base.GetAttributeName(index);
        }

        public override int GetAttributeCount()
        {
            return 13;
        }

        /// <summary>
        /// Only the start index has an attribute. End index and weight have no index here and are
        /// set by Lerp.
        /// </summary>
        public override bool SetAttribute(int index, Serialization.AttributeReader reader)
        {
            switch (index)
            {
                case 12: SetStartIndex(Serialization.ReaderExtensions.ReadUInt32(reader)); return true;
                default: return base.SetAttribute(index, reader);
            }
        }

        public override bool GetAttribute(int index, Serialization.AttributeWriter writer)
        {
            switch (index)
            {
                case 12: writer.Write(StartIndex); return true;
                default: return base.GetAttribute(index, writer);
            }
        }

        public override bool IsDefaultAttribute(int index)
        {
            switch (index)
            {
                // Zero matches the value Expose resets to.
                case 12: return StartIndex == 0;
                default: return base.IsDefaultAttribute(index);
            }
        }

        /// <summary>
        /// Treats the grid as a flat list of vertices, counted by VertexCount, so callers can edit
        /// corners without knowing rows or columns.
        /// </summary>
        global::Geometry.Vector22 global::Geometry.ICornerPoints.GetElementAt(int index)
        {
            return (global::Geometry.Vector22)Grid.GetVertex(index);
        }

        void global::Geometry.ICornerPoints.SetElementAt(int index, global::Geometry.Vector22 point)
        {
            // Writes straight into the stored vertex, so the change shows in the keyframe's grid
            // at once.
            Grid.GetVertex(index).Coordinates = point;
        }

        int global::Geometry.ICornerPoints.GetCount()
        {
            return Grid.VertexCount();
        }

        /// <summary>
        /// One entry, which GetAttributeIndex offsets to 12.
        /// </summary>
        private static readonly Data2.AttributeNameTable AttributeNames = new Data2.AttributeNameTable(new[] { db.StringTable.Get(8644) });
    }
}
