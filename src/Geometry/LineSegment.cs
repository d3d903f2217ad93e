/*
 * Represents a segment between two Vector22 endpoints, Start and End, with queries for length,
 * point distance, projection and intersection, plus matrix transforms, interpolation, text parsing
 * and attribute serialization. Most geometric methods work from the direction End - Start, which
 * the implicit conversion to Vector22 produces. The implicit conversion to EdgeRef turns the
 * segment into a ray from Start along that direction. Intersection tests first intersect the two
 * rays, then check through ContainsPoint that the point falls within both segments' extents.
 * Parsing and serialization keep the order Start.X, Start.Y, End.X, End.Y, and the instance
 * TryParse, Serialize and Deserialize forward to TryParseEnds, WriteEnds and ReadEnds.
 */
using System;
using System.Globalization;
using Components;
using Serialization;

namespace Geometry
{
    /* float segment */
    [System.Reflection.DefaultMemberAttribute("Item")]
    public struct LineSegment : ITextParsable, IPersistable
    {
        public Vector22 Start; /* float2 */
        public Vector22 End; /* float2 */

        /// <summary>
        /// Both endpoints are (0, 0). TryParseEnds starts from this value, so fields a failed parse
        /// does not reach stay at zero.
        /// </summary>
        public static readonly LineSegment Empty = new LineSegment(0, 0, 0, 0);

        /* constructor */
        public LineSegment(Vector22 start, Vector22 end)
        {
            Start = start;
            End = end;
        }

        public LineSegment(float startX, float startY, float endX, float endY)
        {
            Start.X = startX;
            Start.Y = startY;
            End.X = endX;
            End.Y = endY;
        }

        public LineSegment(LineSegment other)
        {
            Start = other.Start;
            End = other.End;
        }

        public Vector22 GetEndpoint(int index)
        {
            var endpoint = index;

            // Index 0 gives Start and 1 gives End. Any other index gives Vector22.Zero rather than
            // throwing.
            if (endpoint == 0)
                return Start;
            else if (endpoint == 1)
                return End;
            else
                return Vector22.Zero;
        }

        public Vector22 GetStart()
        {
            return Start;
        }

        public void SetStart(Vector22 value)
        {
            Start = value;
        }

        public Vector22 GetEnd()
        {
            return End;
        }

        public void SetEnd(Vector22 value)
        {
            End = value;
        }

        public bool IsPoint()
        {
            // Compares the endpoints with Vector22's ==, so any degenerate segment returns true
            // wherever it lies.
            return Start == End;
        }

        public bool IsZeroLength()
        {
            // Stricter than IsPoint: true only when both endpoints equal Vector22.Zero, so a
            // degenerate segment at (1, 1) returns false here.
            return Start == End && Start == Vector22.Zero;
        }

        public EdgeRef ToRay()
        {
            // Builds the same ray as the implicit EdgeRef conversion: origin Start, direction End
            // - Start.
            return new EdgeRef(Start, End - Start);
        }

        public float Length {
            get { return Vector22.Distance(Start, End); }
        }

        public float SquaredLength()
        {
            // Gives the square of Length without taking a square root.
            return Vector22.DistanceSquared(Start, End);
        }

        public Vector22 Direction()
        {
            return End - Start;
        }

        /* override */
        public override string ToString()
        {
            return ToString(CultureInfo.InvariantCulture);
        }

        public override bool Equals(object obj)
        {
            return obj is LineSegment && this == (LineSegment)obj;
        }

        public override int GetHashCode()
        {
            return Start.GetHashCode() ^ End.GetHashCode();
        }

        public string ToString(IFormatProvider provider)
        {
            // Joins the endpoints' own text with ';' and a space. The outer string.Format gets no
            // provider, so only the endpoint conversions use it.
            return string.Format("{0}{1} {2}", Start.ToString(provider), ';', End.ToString(provider));
        }

        /* source copy */
        public void SetEndpoints(Vector22 start, Vector22 end)
        {
            Start = start;
            End = end;
        }

        public void SetEndpoints(Vector22[] points)
        {
            // Arrays with fewer than two points leave the segment unchanged and extra points are
            // ignored. A null array throws when Length is read.
            if (points.Length < 2) return;
            Start = points[0];
            End = points[1];
        }

        public void SetEndpoints(float startX, float startY, float endX, float endY)
        {
            Start.X = startX;
            Start.Y = startY;
            End.X = endX;
            End.Y = endY;
        }

        /* value copy */
        public Vector22[] ToArray()
        {
            // Returns a new two-element array, Start then End, which is the order
            // SetEndpoints(Vector22[]) reads.
            var points = new Vector22[2];
            points[0] = Start;
            points[1] = End;
            return points;
        }

        /* return false when parallel */
        public bool IntersectWith(out Vector22 intersection, LineSegment other)
        {
            // The conversions make rays from Start along End - Start. The point the rays give must
            // then also lie within both segments' extents, which each segment's ContainsPoint
            // checks.
            var thisRay = (EdgeRef)this;
            var otherRay = (EdgeRef)other;
            if (!thisRay.TryIntersect(out intersection, otherRay)) return false;
            if (!ContainsPoint(intersection)) return false;
            if (!other.ContainsPoint(intersection)) return false;
            return true;
        }

        /* return false when no intersection, or parallel */
        public bool Intersects(LineSegment other)
        {
            // Same steps as IntersectWith, but the intersection point stays local.
            var thisRay = (EdgeRef)this;
            var otherRay = (EdgeRef)other;
            Vector22 intersection;
            if (!thisRay.TryIntersect(out intersection, otherRay)) return false;
            if (!ContainsPoint(intersection)) return false;
            if (!other.ContainsPoint(intersection)) return false;
            return true;
        }

        public bool ContainsPoint(Vector22 point)
        {
            // direction comes from the implicit conversion, End - Start.
            Vector22 direction = this;
            Vector22 offset = point - Start;
            // The dot product equals t times the squared length, so comparing it with 0 and with
            // the squared length checks 0 <= t <= 1 without dividing. Only the position along the
            // segment is tested, not the distance from its line: for (0, 0)-(4, 0), the point (2,
            // 5) gives 8 against 16 and passes. For a zero-length segment both products are 0, so
            // every point passes.
            float projection = Vector22.Dot(offset, direction);
            if (projection < 0) return false;
            float lengthSquared = Vector22.Dot(direction, direction);
            if (projection > lengthSquared) return false;
            return true;
        }

        public float ClosestDistance(Vector22 point)
        {
            Vector22 direction = this;
            Vector22 offset = point - Start;
            float projection = Vector22.Dot(offset, direction);
            // A projection at or before Start clamps to Start, and one at or past End clamps to
            // End. A zero-length segment has projection 0, so it returns the distance to Start
            // before any division.
            if (projection <= 0) return Vector22.Distance(point, Start);
            float lengthSquared = Vector22.Dot(direction, direction);
            if (lengthSquared <= projection) return Vector22.Distance(point, End);
            // The foot of the perpendicular is at t = projection / lengthSquared. For (0, 0)-(4,
            // 0) and the point (2, 3), projection is 8 and lengthSquared 16, so the foot is (2, 0)
            // and the distance is 3.
            return Vector22.Distance(point, Start + direction * (projection / lengthSquared));
        }

        public float ClosestSquaredDistance(Vector22 point)
        {
            Vector22 direction = this;
            Vector22 offset = point - Start;
            float projection = Vector22.Dot(offset, direction);
            // Uses the same clamping as ClosestDistance but with squared distances, e.g. 9 for the
            // point (2, 3) against (0, 0)-(4, 0).
            if (projection <= 0) return Vector22.DistanceSquared(point, Start);
            float lengthSquared = Vector22.Dot(direction, direction);
            if (lengthSquared <= projection) return Vector22.DistanceSquared(point, End);
            return Vector22.DistanceSquared(point, Start + direction * (projection / lengthSquared));
        }

        public float ProjectionRatio(Vector22 point)
        {
            Vector22 direction = this;
            Vector22 offset = point - Start;
            // Gives t along the segment without clamping, so values below 0 or above 1 lie beyond
            // Start or End: (6, 1) on (0, 0)-(4, 0) gives 24 / 16 = 1.5. A zero-length segment
            // gives 0 / 0, which is NaN for floats.
            return Vector22.Dot(offset, direction) / Vector22.Dot(direction, direction);
        }

        /* cast */
        public static implicit operator EdgeRef(LineSegment segment)
        {
            return new EdgeRef(segment.Start, segment.End - segment.Start);
        }

        public static implicit operator Vector22(LineSegment segment)
        {
            // Gives the direction End - Start that ContainsPoint, ClosestDistance and
            // ProjectionRatio rely on.
            return segment.End - segment.Start;
        }

        /* comparison */
        public static bool operator ==(LineSegment left, LineSegment right)
        {
            // Endpoint order matters, so a segment and its reverse compare unequal.
            return left.GetStart() == right.GetStart() && left.GetEnd() == right.GetEnd();
        }

        /* comparison */
        public static bool operator !=(LineSegment left, LineSegment right)
        {
            return left.GetStart() != right.GetStart() || left.GetEnd() != right.GetEnd();
        }

        public static LineSegment operator *(Matrix2 matrix, LineSegment segment)
        {
            // segment is a copy, so transforming its endpoints in place leaves the caller's
            // segment as it was.
            segment.SetStart(matrix * segment.GetStart());
            segment.SetEnd(matrix * segment.GetEnd());
            return segment;
        }

        public static void ScaleInto(out LineSegment result, Matrix2 matrix, ref LineSegment source)
        {
            // source is passed by ref to avoid copying it. result is written one endpoint at a
            // time through Vector22.Transform.
            Vector22.Transform(out result.Start, matrix, ref source.Start);
            Vector22.Transform(out result.End, matrix, ref source.End);
        }

        public static void ScaleInto(out LineSegment result, Matrix2 matrix, LineSegment source)
        {
            // Same as the ref overload, except source is a local copy, so the refs point at that
            // copy.
            Vector22.Transform(out result.Start, matrix, ref source.Start);
            Vector22.Transform(out result.End, matrix, ref source.End);
        }

        public static void LerpInto(out LineSegment result, ref LineSegment from, ref LineSegment to, float amount)
        {
            // Interpolates each endpoint separately through Vector22.Lerp with the same amount.
            Vector22.Lerp(out result.Start, ref from.Start, ref to.Start, amount);
            Vector22.Lerp(out result.End, ref from.End, ref to.End, amount);
        }

        public static LineSegment Lerp(LineSegment from, LineSegment to, float amount)
        {
            // Starting from a default segment makes result definitely assigned before its fields
            // are passed as out arguments.
            var result = new LineSegment();
            Vector22.Lerp(out result.Start, ref from.Start, ref to.Start, amount);
            Vector22.Lerp(out result.End, ref from.End, ref to.End, amount);
            return result;
        }

        public static Vector22 UnitDirection(LineSegment segment)
        {
            // Returns Vector22.Perpendicular of End - Start, not the direction itself.
            return Vector22.Perpendicular(segment.End - segment.Start);
        }

        public static bool TryParseEnds(string text, IFormatProvider provider, out LineSegment result)
        {
            // Works like Defaults.TryParseCorners: it needs four pieces after splitting and
            // ignores extra ones. Fields are written as they parse and float.TryParse sets a
            // failing field to 0, so a failure leaves a partly filled result.
            result = Empty;
            var parts = text.Split(Separators.Separators2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 4) return false;
            if (!float.TryParse(parts[0], NumberStyles.Float, provider, out result.Start.X)) return false;
            if (!float.TryParse(parts[1], NumberStyles.Float, provider, out result.Start.Y)) return false;
            if (!float.TryParse(parts[2], NumberStyles.Float, provider, out result.End.X)) return false;
            if (!float.TryParse(parts[3], NumberStyles.Float, provider, out result.End.Y)) return false;
            return true;
        }

        public static LineSegment ParseEnds(string text, IFormatProvider provider)
        {
            var parts = text.Split(Separators.Separators2, StringSplitOptions.RemoveEmptyEntries);
            // Throws InvalidCastException for fewer than four pieces. float.Parse throws
            // FormatException on a piece it cannot read.
            if (parts.Length < 4) throw new InvalidCastException(text + " to " + typeof(LineSegment));
            return new LineSegment(float.Parse(parts[0], NumberStyles.Float, provider), float.Parse(parts[1], NumberStyles.Float, provider), float.Parse(parts[2], NumberStyles.Float, provider), float.Parse(parts[3], NumberStyles.Float, provider));
        }

        /* Serializable */
        public static bool WriteEnds(AttributeWriter writer, LineSegment value)
        {
            // Writes Start before End, the order ReadEnds reads. The first failure stops any
            // further writes.
            if (!Vector22.Write(writer, value.Start)) return false;
            if (!Vector22.Write(writer, value.End)) return false;
            return true;
        }

        /* Deserializable */
        public static bool ReadEnds(AttributeReader reader, out LineSegment value)
        {
            // A failed read of either endpoint resets the whole segment to its default value
            // before returning false.
            if (!Vector22.Read(reader, out value.Start)) {
                value = new LineSegment();
                return false;
            }

            if (!Vector22.Read(reader, out value.End)) {
                value = new LineSegment();
                return false;
            }

            return true;
        }

        public static LineSegment ReadEnds(AttributeReader reader)
        {
            LineSegment value;
            // The success flag is dropped, so a failed read returns the default segment with no
            // sign of the failure.
            ReadEnds(reader, out value);
            return value;
        }

        public bool TryParse(string text, IFormatProvider provider)
        {
            // out this replaces the whole instance, including when parsing fails.
            return TryParseEnds(text, provider, out this);
        }

        public bool Serialize(AttributeWriter writer)
        {
            return WriteEnds(writer, this);
        }

        public bool Deserialize(AttributeReader reader)
        {
            return ReadEnds(reader, out this);
        }
    }
}
