/*
 * Models a ray: Start is its origin, and End is used as its direction, as the dot-product tests
 * and Normalize show. Each intersection first intersects the EdgeRef built from Start and End with
 * the other shape. It then keeps the hit only when the hit lies forward of Start along End and,
 * for segments, within the segment. The nearest-hit methods run this over every edge of a quad or
 * point list. Static helpers parse, serialize and interpolate rays.
 */
namespace Geometry
{
    using Components;
    using Serialization;
    using System;
    using System.Globalization;

    public struct SweepState : ITextParsable, IPersistable
    {
        public Vector22 Start;
        public Vector22 End;
        /// <summary>
        /// Empty has a zero direction. AlongX and AlongY start at the origin and point along the
        /// positive axes.
        /// </summary>
        public static readonly SweepState Empty = new SweepState(0, 0, 0, 0);
        public static readonly SweepState AlongX = new SweepState(0, 0, 1, 0);
        public static readonly SweepState AlongY = new SweepState(0, 0, 0, 1);
        public SweepState(Vector22 start, Vector22 end)
        {
            this.Start = start;
            this.End = end;
        }

        public SweepState(float startX, float startY, float endX, float endY)
        {
            this.Start.X = startX;
            this.Start.Y = startY;
            this.End.X = endX;
            this.End.Y = endY;
        }

        public Vector22 GetStart() =>
            this.Start;

        public void SetStart(Vector22 value)
        {
            this.Start = value;
        }

        public Vector22 GetEnd() =>
            this.End;

        public void SetEnd(Vector22 value)
        {
            this.End = value;
        }

        public EdgeRef AsLine() =>
            new EdgeRef(this.Start, this.End);

        public override bool Equals(object obj) =>
            ((obj is SweepState) && (this == ((SweepState) obj)));

        /// <summary>
        /// Equal rays hash alike, because the hash XORs the hashes of the two vectors.
        /// </summary>
        public override int GetHashCode() =>
            (this.Start.GetHashCode() ^ this.End.GetHashCode());

        public override string ToString() =>
            this.ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// The placeholder order puts the Start text first, directly followed by the End text, and
        /// then the semicolon passed as argument 1.
        /// </summary>
        public string ToString(IFormatProvider provider) =>
            string.Format(provider, "{0}{2}{1}", new object[] { this.Start.ToString(provider), ';', this.End.ToString(provider) });

        /// <summary>
        /// Overwrites this struct through the out parameter, also when parsing fails.
        /// </summary>
        public bool TryParse(string text, IFormatProvider provider) =>
            TryParseSegment(text, provider, out this);

        public bool Serialize(AttributeWriter writer) =>
            Write(writer, this);

        /// <summary>
        /// On failure, Read resets this struct to its default value.
        /// </summary>
        public bool Deserialize(AttributeReader reader) =>
            Read(reader, out this);

        public void Set(Vector22 start, Vector22 end)
        {
            this.Start = start;
            this.End = end;
        }

        public void Set(float startX, float startY, float endX, float endY)
        {
            this.Start.X = startX;
            this.Start.Y = startY;
            this.End.X = endX;
            this.End.Y = endY;
        }

        public bool IsParallel(SweepState other)
        {
            // Only the directions are compared. Their cross product is zero when they are parallel
            // or antiparallel, and Start plays no part. The float comparison is exact.
            float cross = Vector22.Cross(this.End, other.End);
            return cross.Equals(0f);
        }

        public bool Intersects(EdgeRef line)
        {
            Vector22 hit;
            if (!(this.AsLine().TryIntersect(out hit, line)))
            {
                return false;
            }
            // A hit behind the origin has a negative dot with the direction and is rejected, while
            // a hit at Start gives 0 and is kept. Example: Start (0,0), End (1,0) and hit (-2,0)
            // give dot -2, so the result is false.
            float dot = Vector22.Dot(this.End, hit - this.Start);
            return !(dot < 0f);
        }

        public bool Intersects(LineSegment segment)
        {
            Vector22 hit;
            if (!(this.AsLine().TryIntersect(out hit, segment.ToRay())))
            {
                return false;
            }
            float dot = Vector22.Dot(this.End, hit - this.Start);
            if (!(dot < 0f))
            {
                // The hit lies on the segment's extended line, so it must also fall within the
                // segment itself.
                return segment.ContainsPoint(hit);
            }
            return false;
        }

        public bool TryIntersect(out Vector22 point, SweepState other)
        {
            if (!(this.AsLine().TryIntersect(out point, other.AsLine())))
            {
                return false;
            }
            float dot = Vector22.Dot(this.End, point - this.Start);
            if (!(dot < 0f))
            {
                // Both rays must reach the point going forward; a point behind either origin
                // fails.
                dot = Vector22.Dot(other.End, point - other.Start);
                return !(dot < 0f);
            }
            return false;
        }

        public bool TryIntersect(out Vector22 point, EdgeRef line)
        {
            if (!(this.AsLine().TryIntersect(out point, line)))
            {
                return false;
            }
            float dot = Vector22.Dot(this.End, point - this.Start);
            return !(dot < 0f);
        }

        public bool TryIntersect(out Vector22 point, LineSegment segment)
        {
            if (!(this.AsLine().TryIntersect(out point, segment.ToRay())))
            {
                return false;
            }
            float dot = Vector22.Dot(this.End, point - this.Start);
            if (!(dot < 0f))
            {
                return segment.ContainsPoint(point);
            }
            return false;
        }

        public bool TryIntersectNearest(out Vector22 point, out int index, Quad quad)
        {
            index = -1;
            Vector22 nearest = Vector22.Zero;
            float minDistance = float.MaxValue;
            bool found = false;
            for (int i = 0; i < 4; i++)
            {
                LineSegment edge = quad.GetEdge(i);
                Vector22 hit = nearest;
                if (this.TryIntersect(out hit, edge))
                {
                    // Squared distance orders hits the same way as distance, without a square
                    // root. Ties keep the earlier edge because the comparison is strict.
                    float distance = Vector22.DistanceSquared(this.Start, hit);
                    if (distance < minDistance)
                    {
                        nearest = hit;
                        index = i;
                        minDistance = distance;
                        found = true;
                    }
                }
            }
            // With no hit, point is the zero vector and index stays -1.
            point = nearest;
            return found;
        }

        public bool TryIntersectNearest(out Vector22 point, out int index, PointList points)
        {
            index = -1;
            Vector22 nearest = Vector22.Zero;
            float minDistance = float.MaxValue;
            bool found = false;
            for (int i = 0; i < points.Size; i++)
            {
                // Segments 0 to Size - 1 are tested, in the form that GetSegment returns them.
                LineSegment edge = points.GetSegment(i);
                Vector22 hit = nearest;
                if (this.TryIntersect(out hit, edge))
                {
                    float distance = Vector22.DistanceSquared(this.Start, hit);
                    if (distance < minDistance)
                    {
                        nearest = hit;
                        index = i;
                        minDistance = distance;
                        found = true;
                    }
                }
            }
            point = nearest;
            return found;
        }

        public bool TryReflect(out SweepState reflected, EdgeRef line)
        {
            reflected = Empty;
            // The reflected ray starts where this ray meets the line.
            if (!(this.TryIntersect(out reflected.Start, line)))
            {
                return false;
            }
            Vector22 normal = line.GetNormal();
            // Mirrors the direction across the line as d - 2(d·n)/(n·n) n, so the normal need not
            // have unit length. Example: direction (1,-1) and normal (0,1) give d·n = -1 and n·n =
            // 1, so the result is (1,-1) - (0,1)*(-2) = (1,1).
            reflected.End = this.End - normal * (2f * Vector22.Dot(this.End, normal) / Vector22.Dot(normal, normal));
            return true;
        }

        public static bool operator ==(SweepState left, SweepState right) =>
            ((left.Start == right.Start) && (left.End == right.End));

        public static bool operator !=(SweepState left, SweepState right) =>
            ((left.Start != right.Start) || (left.End != right.End));

        public static implicit operator EdgeRef(SweepState value) =>
            new EdgeRef(value.Start, value.End);

        /// <summary>
        /// Interpolates Start and End separately with the same amount. The ref parameters pass the
        /// structs by reference.
        /// </summary>
        public static SweepState Lerp(ref SweepState from, ref SweepState to, float amount)
        {
            SweepState result;
            Vector22.Lerp(out result.Start, ref from.Start, ref to.Start, amount);
            Vector22.Lerp(out result.End, ref from.End, ref to.End, amount);
            return result;
        }

        public static void Lerp(out SweepState result, ref SweepState from, ref SweepState to, float amount)
        {
            Vector22.Lerp(out result.Start, ref from.Start, ref to.Start, amount);
            Vector22.Lerp(out result.End, ref from.End, ref to.End, amount);
        }

        public static SweepState Normalize(SweepState value)
        {
            // Only the direction is normalized; Start stays as it was.
            value.End = Vector22.Normalized(value.End);
            return value;
        }

        public static bool TryParseSegment(string text, IFormatProvider provider, out SweepState result)
        {
            result = Empty;
            // Parts after the fourth are ignored, and fewer than four gives false. Parsing stops
            // at the first failing part; fields parsed before it keep their values, and the rest
            // keep the values from Empty.
            string[] parts = text.Split(Separators.Separators2, StringSplitOptions.RemoveEmptyEntries);
            return (((parts.Length >= 4) && (float.TryParse(parts[0], NumberStyles.Float, provider, out result.Start.X) && float.TryParse(parts[1], NumberStyles.Float, provider, out result.Start.Y))) && (float.TryParse(parts[2], NumberStyles.Float, provider, out result.End.X) && float.TryParse(parts[3], NumberStyles.Float, provider, out result.End.Y)));
        }

        public static SweepState ParseSegment(string text, IFormatProvider provider)
        {
            string[] parts = text.Split(Separators.Separators2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 4)
            {
                // Unlike TryParseSegment, this throws: InvalidCastException for too few parts, and
                // FormatException from float.Parse for a bad number.
                throw new InvalidCastException(string.Format("Cannot cast string '{0}' to type '{1}'.", text, typeof(SweepState)));
            }
            return new SweepState(float.Parse(parts[0], provider), float.Parse(parts[1], provider), float.Parse(parts[2], provider), float.Parse(parts[3], provider));
        }

        public static bool Write(AttributeWriter writer, SweepState value)
        {
            // Start is written first; if that write fails, End is not written.
            return Vector22.Write(writer, value.Start) && Vector22.Write(writer, value.End);
        }

        public static bool Read(AttributeReader reader, out SweepState value)
        {
            if (!Vector22.Read(reader, out value.Start) || !Vector22.Read(reader, out value.End))
            {
                value = default(SweepState);
                return false;
            }
            return true;
        }

        public static SweepState Read(AttributeReader reader)
        {
            SweepState value;
            // The success flag is dropped, so a failed read returns the default value.
            Read(reader, out value);
            return value;
        }
    }
}
