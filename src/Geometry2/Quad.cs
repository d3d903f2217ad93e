/*
 * Holds four Vertex objects that it owns, plus an Element reference, and treats them as one
 * four-cornered shape. Setters, the indexer and CopyFrom copy values into the existing vertices
 * instead of replacing them, so references returned by the getters stay attached to the quad.
 * Positions and extents can be read and written as Geometry.Quad point sets or filled from a
 * Bounds rectangle. The static Transform and Interpolate methods write into a target quad supplied
 * by the caller. Equality compares the four vertices by value through Vertex's operators, and
 * Reset clears the context and returns every vertex to its defaults.
 */
using System;
using Components;
using Core2;
using Geometry;
using db;

namespace Geometry2
{
    /// <summary>
    /// Four vertices that share one element context.
    /// </summary>
    public class Quad : IResettable, IDisposable
    {
        protected Vertex Vertex0;
        protected Vertex Vertex1;
        protected Vertex Vertex2;
        protected Vertex Vertex3;
        /// <summary>
        /// Set by SetContext, CopyFrom and the Matrix2 Transform, and cleared by Dispose; it takes
        /// no part in equality or the hash.
        /// </summary>
        protected Element Context;

        public Quad()
        {
            Vertex0 = new Vertex();
            Vertex1 = new Vertex();
            Vertex2 = new Vertex();
            Vertex3 = new Vertex();
        }

        public Quad(Vertex first, Vertex second, Vertex third, Vertex fourth)
        {
            // Fresh vertices are created and then filled by copy, so later changes to the
            // arguments do not reach this quad.
            Vertex0 = new Vertex();
            Vertex1 = new Vertex();
            Vertex2 = new Vertex();
            Vertex3 = new Vertex();
            Vertex0.CopyFrom(first);
            Vertex1.CopyFrom(second);
            Vertex2.CopyFrom(third);
            Vertex3.CopyFrom(fourth);
            Context = null;
        }

        /// <summary>
        /// Returns the live vertex, so changing it changes the quad; SetVertex0 instead copies
        /// values in.
        /// </summary>
        public Vertex GetVertex0()
        {
            return Vertex0;
        }

        public void SetVertex0(Vertex value)
        {
            Vertex0.CopyFrom(value);
        }

        public Vertex GetVertex1()
        {
            return Vertex1;
        }

        public void SetVertex1(Vertex value)
        {
            Vertex1.CopyFrom(value);
        }

        public Vertex GetVertex2()
        {
            return Vertex2;
        }

        public void SetVertex2(Vertex value)
        {
            Vertex2.CopyFrom(value);
        }

        public Vertex GetVertex3()
        {
            return Vertex3;
        }

        public void SetVertex3(Vertex value)
        {
            Vertex3.CopyFrom(value);
        }

        public Vertex this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0:
                        return Vertex0;
                    case 1:
                        return Vertex1;
                    case 2:
                        return Vertex2;
                    case 3:
                        return Vertex3;
                    // An index outside 0 to 3 reads Vertex0 instead of throwing.
                    default:
                        return Vertex0;
                }
            }
            set
            {
                // The setter has no default branch, so out-of-range indices change nothing.
                switch (index)
                {
                    case 0:
                        Vertex0.CopyFrom(value);
                        break;
                    case 1:
                        Vertex1.CopyFrom(value);
                        break;
                    case 2:
                        Vertex2.CopyFrom(value);
                        break;
                    case 3:
                        Vertex3.CopyFrom(value);
                        break;
                }
            }
        }

        public int GetVertexCount()
        {
            return 4;
        }

        /// <summary>
        /// Builds a point quad from the four positions; the implicit conversion to Geometry.Quad
        /// uses this method.
        /// </summary>
        public Geometry.Quad GetFirstPoints()
        {
            return new Geometry.Quad(Vertex0.AsPoint(), Vertex1.AsPoint(), Vertex2.AsPoint(), Vertex3.AsPoint());
        }

        public void SetFirstPoints(Geometry.Quad points)
        {
            Vertex0.SetPosition(points.corner0);
            Vertex1.SetPosition(points.corner1);
            Vertex2.SetPosition(points.corner2);
            Vertex3.SetPosition(points.corner3);
        }

        /// <summary>
        /// Corners are assigned in the order Min, top right, Max, bottom left, the same order
        /// SetSecondPointsFromRect uses for extents.
        /// </summary>
        public void SetFirstPointsFromRect(Bounds bounds)
        {
            Vertex0.SetPosition(bounds.Min);
            Vertex1.SetPosition(bounds.GetTopRight());
            Vertex2.SetPosition(bounds.Max);
            Vertex3.SetPosition(bounds.GetBottomLeft());
        }

        public Geometry.Quad GetSecondPoints()
        {
            // Same corner order as GetFirstPoints, but built from each vertex's extent.
            return new Geometry.Quad(Vertex0.GetExtent(), Vertex1.GetExtent(), Vertex2.GetExtent(), Vertex3.GetExtent());
        }

        public void SetSecondPoints(Geometry.Quad points)
        {
            Vertex0.SetExtent(points.corner0);
            Vertex1.SetExtent(points.corner1);
            Vertex2.SetExtent(points.corner2);
            Vertex3.SetExtent(points.corner3);
        }

        public void SetSecondPointsFromRect(Bounds bounds)
        {
            Vertex0.SetExtent(bounds.Min);
            Vertex1.SetExtent(bounds.GetTopRight());
            Vertex2.SetExtent(bounds.Max);
            Vertex3.SetExtent(bounds.GetBottomLeft());
        }

        public Element GetContext()
        {
            return Context;
        }

        public void SetContext(Element value)
        {
            Context = value;
        }

        public Color2 GetStyle()
        {
            // Reads only Vertex0; after per-vertex style changes the other corners may differ.
            return Vertex0.Style;
        }

        public void SetStyle(Color2 value)
        {
            Vertex0.Style = value;
            Vertex1.Style = value;
            Vertex2.Style = value;
            Vertex3.Style = value;
        }

        public bool AreVerticesSame()
        {
            // Compares the quad's own corners with each other by value, and is true when all four
            // hold equal position, extent and style.
            return Vertex0 == Vertex1 && Vertex1 == Vertex2 && Vertex2 == Vertex3;
        }

        public override string ToString()
        {
            return string.Format(StringTable.Get(39706), Vertex0.ToString(), Vertex1.ToString(), Vertex2.ToString(), Vertex3.ToString());
        }

        public override bool Equals(object obj)
        {
            Quad other = obj as Quad;
            // Defers to operator ==, which compares vertex values, not references.
            return other != null && other == this;
        }

        public override int GetHashCode()
        {
            // Packs the low byte of each vertex hash into one int: with low bytes 0x11, 0x22, 0x33
            // and 0x44 for Vertex0 to Vertex3, the result is 0x11443322.
            return (Vertex0.GetHashCode() & 255) << 24 | (Vertex3.GetHashCode() & 255) << 16 | (Vertex2.GetHashCode() & 255) << 8 | Vertex1.GetHashCode() & 255;
        }

        public void Dispose()
        {
            // Only drops the context reference; the vertices keep their values until ResetVertices
            // runs.
            Context = null;
        }

        public void ResetVertices()
        {
            Vertex0.Reset();
            Vertex1.Reset();
            Vertex2.Reset();
            Vertex3.Reset();
        }

        public void Reset()
        {
            // Clears the context through Dispose, then sets every vertex back to zero position and
            // extent and a white style.
            Dispose();
            ResetVertices();
        }

        public Quad CopyFrom(Quad other)
        {
            Vertex0.CopyFrom(other.Vertex0);
            Vertex1.CopyFrom(other.Vertex1);
            Vertex2.CopyFrom(other.Vertex2);
            Vertex3.CopyFrom(other.Vertex3);
            // The context is shared by reference, while the vertex values are copied field by
            // field.
            Context = other.Context;
            return this;
        }

        public Quad Clone()
        {
            return new Quad().CopyFrom(this);
        }

        public string ToFormattedString(IFormatProvider provider)
        {
            return string.Format(provider, StringTable.Get(39746), Vertex0.ToFormattedString(provider), Vertex1.ToFormattedString(provider), Vertex2.ToFormattedString(provider), Vertex3.ToFormattedString(provider));
        }

        public void Translate(Vector22 offset)
        {
            Vertex0.Offset(offset);
            Vertex1.Offset(offset);
            Vertex2.Offset(offset);
            Vertex3.Offset(offset);
        }

        public void Translate(float x, float y)
        {
            Vertex0.Offset(x, y);
            Vertex1.Offset(x, y);
            Vertex2.Offset(x, y);
            Vertex3.Offset(x, y);
        }

        public Vertex[] ToArray()
        {
            // The array holds the live vertices, so writes through it change this quad.
            Vertex[] vertices = new Vertex[] { Vertex0, Vertex1, Vertex2, Vertex3 };
            return vertices;
        }

        public static implicit operator Geometry.Quad(Quad quad)
        {
            return quad.GetFirstPoints();
        }

        public static bool operator ==(Quad left, Quad right)
        {
            if (object.ReferenceEquals(left, right))
            {
                return true;
            }
            if (object.ReferenceEquals(left, null) || object.ReferenceEquals(right, null))
            {
                return false;
            }
            // Each pair is compared by value through Vertex ==, and the order of the checks does
            // not change the result.
            return left.Vertex0 == right.Vertex0 && left.Vertex2 == right.Vertex2 && left.Vertex1 == right.Vertex1 && left.Vertex3 == right.Vertex3;
        }

        public static bool operator !=(Quad left, Quad right)
        {
            if (object.ReferenceEquals(left, right))
            {
                return false;
            }
            if (object.ReferenceEquals(left, null) || object.ReferenceEquals(right, null))
            {
                return true;
            }
            return left.Vertex0 != right.Vertex0 || left.Vertex2 != right.Vertex2 || left.Vertex1 != right.Vertex1 || left.Vertex3 != right.Vertex3;
        }

        public static void Transform(Quad target, Matrix2 matrix, Quad source)
        {
            Vertex.Transform(target.Vertex0, matrix, source.Vertex0);
            Vertex.Transform(target.Vertex1, matrix, source.Vertex1);
            Vertex.Transform(target.Vertex2, matrix, source.Vertex2);
            Vertex.Transform(target.Vertex3, matrix, source.Vertex3);
            // Also carries the context across, unlike the Matrix3x3 overload.
            target.Context = source.Context;
        }

        public static void Transform(Quad target, Matrix3x3 matrix, ref Geometry.Quad points)
        {
            // Only positions are written; each target vertex keeps its extent and style, and the
            // quad keeps its context.
            Vertex.Transform(target.Vertex0, (Matrix2)matrix, points.corner0);
            Vertex.Transform(target.Vertex1, (Matrix2)matrix, points.corner1);
            Vertex.Transform(target.Vertex2, (Matrix2)matrix, points.corner2);
            Vertex.Transform(target.Vertex3, (Matrix2)matrix, points.corner3);
        }

        public static void Interpolate(ref Quad target, Quad from, Quad to, float amount)
        {
            // Fills the target's existing vertices in place, corner by corner.
            Vertex.Interpolate(target.Vertex0, from.Vertex0, to.Vertex0, amount);
            Vertex.Interpolate(target.Vertex1, from.Vertex1, to.Vertex1, amount);
            Vertex.Interpolate(target.Vertex2, from.Vertex2, to.Vertex2, amount);
            Vertex.Interpolate(target.Vertex3, from.Vertex3, to.Vertex3, amount);
        }
    }
}
