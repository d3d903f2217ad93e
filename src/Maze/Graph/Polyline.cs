/*
 * Holds an ordered list of vertices with a parent link, and compares two polylines vertex by
 * vertex. It also computes their bounding box and maps them through a matrix, either into a new
 * polyline or into an existing one. Equals and the != operator both rest on the same
 * count-then-vertex comparison that == uses.
 */
using System;
using Containers;
using Data2;
using Geometry;

namespace Maze.Graph
{
    /// <summary>
    /// A list of vertices forming a path.
    /// </summary>
    public class Polyline : VectorList<Vertex>, IChildNode
    {
        public const string TypeId = "graph";

        protected ICopyable parent;
        
        ICopyable IChildNode.Parent
        {
            get { return parent; }
            set { parent = value; }
        }
        
        public int GetPointCount()
        {
            return Count;
        }
        /// <summary>
        /// Check for equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            Polyline other = obj as Polyline;
            // Equals delegates to the == operator, so two distinct polylines holding equal
            // vertices in the same order count as equal.
            return other != (Polyline)null && other == this;
        }
        /// <summary>
        /// Hash it up.
        /// </summary>
        public override int GetHashCode()
        {
            // Hashing only the count keeps equal polylines, whose counts always match, in the same
            // bucket, at the cost of every polyline of the same length colliding.
            return Count.GetHashCode();
        }
        public Polyline() : base(TypeId) { }

        /// <summary>
        /// Clone this path.
        /// </summary>
        public override ICopyable Clone()
        {
            return new Polyline().Copy(this);
        }

        /// <summary>
        /// Get the bounds enclosing all points.
        /// </summary>
        public Bounds ToPathVector()
        {
            if (Count == 0) return Bounds.Empty;
            // Seeding the bounds with the first vertex means the box starts at a real point rather
            // than at an empty box.
            Bounds fe = new Bounds((Vector22)Items[0], (Vector22)Items[0]);
            for (int i = 0; i < Count; i++)
            {
                fe.Include((Vector22)Items[i]);
            }
            return fe;
        }
        /// <summary>
        /// Get a point.
        /// </summary>
        public Vertex GetPoint(int index)
        {
            // An out-of-range index gives null instead of throwing, so callers must check the
            // result.
            if (index < 0 || index >= Count) return null;
            return Items[index];
        }
        /// <summary>
        /// Compare.
        /// </summary>
        public static bool operator ==(Polyline a, Polyline b)
        {
            if (Object.ReferenceEquals(a, b)) return true;
            if (Object.ReferenceEquals(a, null) || Object.ReferenceEquals(b, null))
                return false;
            if (a.GetPointCount() != b.GetPointCount()) return false;
            // Vertices are compared with Vertex's own != operator, position by position; for
            // example, [A,B] against [A,C] fails at q = 1.
            for (int n = a.GetPointCount(), q = 0; q < n; q++)
            {
                if (a.GetItemAt(q) != b.GetItemAt(q))
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Compare.
        /// </summary>
        public static bool operator !=(Polyline a, Polyline b)
        {
            // This mirrors == step for step, so it always returns the exact negation.
            if (Object.ReferenceEquals(a, b)) return false;
            if (Object.ReferenceEquals(a, null) || Object.ReferenceEquals(b, null))
                return true;
            if (a.GetPointCount() != b.GetPointCount()) return true;
            for (int n = a.GetPointCount(), l = 0; l < n; l++)
            {
                if (a.GetItemAt(l) != b.GetItemAt(l))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Transform a copy of the path.
        /// </summary>
        public static Polyline operator *(Matrix3x3 matrix, Polyline path)
        {
            Polyline result = new Polyline();
            // The loop writes into result's vertices, reading each position from path, so path
            // itself is left unchanged.
            result.Copy(path);
            for (int v = 0; v < path.GetPointCount(); v++)
            {
                Vertex.Transform(result.GetItemAt(v), matrix, (Vector22)path.GetItemAt(v));
            }
            return result;
        }
        /// <summary>
        /// Transform the source path into the target path.
        /// </summary>
        public static Polyline TransformInto(Polyline target, Matrix3x3 matrix, Polyline source)
        {
            // Resizing first makes every index the loop touches exist in target, which is changed
            // in place and returned.
            target.Resize(source.GetPointCount());

            for (int i = 0; i < source.GetPointCount(); i++)
            {
                Vertex.Transform(target.GetItemAt(i), matrix, (Vector22)source.GetItemAt(i));
            }
            return target;
        }
    }
}
