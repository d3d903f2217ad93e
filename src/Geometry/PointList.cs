/*
 * Stores an ordered list of 2D points in a growable array, where only the first count slots are
 * live and the rest is spare capacity. The list is treated as a closed outline: edge i runs from
 * point i to point i + 1, and the last edge returns to point 0. GetSegment, the edge-side tests
 * and Contains all follow this rule. Resize, EnsureCapacity and Add keep the capacity at least
 * count, and Resize zeroes any slots it brings into or out of use. Text parsing reads x and y
 * values in pairs. Attribute serialization writes the points with no count, so ReadInto keeps
 * reading until the reader stops yielding points.
 */
namespace Geometry
{
    using Components;
    using Enumerators;
    using Serialization;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;

    public class PointList : IEnumerable, IEnumerable<Vector22>, IPersistable, ITextParsable
    {
        /// <summary>
        /// Backing storage whose Length is the capacity and may exceed count. Slots past count can
        /// still hold old points after Clear or RemoveLast.
        /// </summary>
        protected Vector22[] points;

        protected int count;

        /// <summary>
        /// Starts with room for four points and no live points.
        /// </summary>
        public PointList()
        {
            points = new Vector22[4];
        }

        /// <summary>
        /// Gets its own array and copies the points in, so later changes to either list do not
        /// affect the other.
        /// </summary>
        public PointList(PointList source)
        {
            points = new Vector22[4];
            CopyFrom(source);
        }

        public PointList(int cnt)
        {
            points = new Vector22[4];
            Resize(cnt);
        }

        /// <summary>
        /// A null array throws NullReferenceException at the Length read.
        /// </summary>
        public PointList(Vector22[] verticesArray)
        {
            points = new Vector22[4];
            Resize(verticesArray.Length);
            CopyFrom(verticesArray);
        }

        public int Count
        {
            get
            {
                return count;
            }
            // Setting the count resizes the list: growing appends zero points, and a negative
            // value is ignored.
            set
            {
                Resize(value);
            }
        }

        public int Size
        {
            get
            {
                return count;
            }
        }

        /// <summary>
        /// The index wraps, so an index equal to Count reads point 0 and GetSegment can close the
        /// polygon. An empty list reads Vector22.Zero. A negative index wraps to the end, so -1
        /// reads the last point.
        /// </summary>
        public Vector22 this[int vertexId]
        {
            get
            {
                if(vertexId >= 0 && vertexId < Count)
                {
                    return points[vertexId];
                }
                if(Count > 0)
                {
                    // The double modulo always lands in range, so this recursion happens only
                    // once. With Count 4, index 9 reads point 1.
                    return this[(vertexId % Count + Count) % Count];
                }
                return Vector22.Zero;
            }
            // An index at or past Count wraps by modulo, so with Count 4 index 5 writes point 1.
            // For an in-range index, both branches write the same slot. An empty list ignores the
            // write.
            set
            {
                if(count > vertexId)
                {
                    points[vertexId] = value;
                }
                if(Count > 0)
                {
                    points[vertexId % Count] = value;
                }
            }
        }

        public bool IsEmpty
        {
            get
            {
                return count == 0;
            }
        }

        public override string ToString()
        {
            return ToString(CultureInfo.InvariantCulture);
        }

        public override bool Equals(object obj)
        {
            PointList vertices;
            vertices = obj as PointList;
            return vertices != null && vertices == this;
        }

        public override int GetHashCode()
        {
            // Only the count is hashed. Lists equal under == always have equal counts, but every
            // list of the same length shares the same hash.
            return count.GetHashCode();
        }

        public string ToString(IFormatProvider provider)
        {
            StringBuilder stringBuilder;
            int num;
            // The 32 characters per point is only a capacity hint. Points are joined by ';' with
            // no trailing separator.
            stringBuilder = new StringBuilder(count * 32);
            for(num = 0; num < count; num++)
            {
                if(num != 0)
                {
                    stringBuilder.Append(';');
                }
                stringBuilder.Append(points[num].ToString(provider));
            }
            return stringBuilder.ToString();
        }

        public bool TryParse(string str, IFormatProvider provider)
        {
            return TryParseInto(str, provider, this);
        }

        public bool Serialize(AttributeWriter consumer)
        {
            return WriteTo(consumer, this);
        }

        public bool Deserialize(AttributeReader producer)
        {
            return ReadInto(producer, this);
        }

        public IEnumerator<Vector22> GetEnumerator()
        {
            return new ArrayEnumerator<Vector22>(points, 0, Count);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new ArrayEnumerator<Vector22>(points, 0, Count);
        }

        /// <summary>
        /// Built through the copy constructor, so the clone has its own backing array.
        /// </summary>
        public object Clone()
        {
            return new PointList(this);
        }

        /// <summary>
        /// A null source leaves this list unchanged. The copy reads through the source indexer for
        /// indices 0 to Count - 1.
        /// </summary>
        public PointList CopyFrom(PointList source)
        {
            int num;
            if(source != null)
            {
                Resize(source.Count);
                for(num = 0; num < source.Count; num++)
                {
                    points[num] = source[num];
                }
            }
            return this;
        }

        /// <summary>
        /// A null array leaves the list unchanged. Otherwise the list ends up with exactly the
        /// array's length.
        /// </summary>
        public PointList CopyFrom(Vector22[] verticesArray)
        {
            int num;
            if(verticesArray != null)
            {
                Resize(verticesArray.Length);
                for(num = 0; num < count; num++)
                {
                    points[num] = verticesArray[num];
                }
            }
            return this;
        }

        /// <summary>
        /// Always produces four points, taken from rect's indexer at 0 through 3.
        /// </summary>
        public PointList CopyFrom(Bounds rect)
        {
            int num;
            Resize(4);
            for(num = 0; num < count; num++)
            {
                points[num] = rect[num];
            }
            return this;
        }

        /// <summary>
        /// Copies the first min(array length, count) entries of the array over this list's points,
        /// and count does not change. With five points and a three-element array, points 0 to 2 are
        /// replaced.
        /// </summary>
        public void CopyInto(Vector22[] verticesArray)
        {
            int num;
            int num1;
            if(verticesArray != null)
            {
                num = Math.Min(verticesArray.Length, count);
                for(num1 = 0; num1 < num; num1++)
                {
                    points[num1] = verticesArray[num1];
                }
            }
        }

        public void Resize(int cnt)
        {
            int num;
            // A negative size, or the current size, does nothing. Growth calls EnsureCapacity with
            // exactly the new size and zeroes the new slots.
            if(cnt >= 0 && count != cnt)
            {
                EnsureCapacity(cnt);
                if(count < cnt)
                {
                    for(num = count; num < cnt; num++)
                    {
                        points[num] = Vector22.Zero;
                    }
                }
                else
                {
                    // Shrinking clears the dropped slots, so they hold zero points rather than old
                    // data.
                    for(num = cnt; num < count; num++)
                    {
                        points[num] = Vector22.Zero;
                    }
                }
                count = cnt;
            }
        }

        public void EnsureCapacity(int cnt)
        {
            Vector22[] array;
            // Grows to exactly cnt with no headroom and copies the old contents. It never shrinks
            // the array.
            if((points == null || points.Length < cnt) && cnt >= 0)
            {
                array = new Vector22[cnt];
                if(points != null)
                {
                    points.CopyTo(array, 0);
                }
                points = array;
            }
        }

        /// <summary>
        /// Only resets the count. The old points stay in the array until Add overwrites them or
        /// Resize zeroes them.
        /// </summary>
        public void Clear()
        {
            count = 0;
        }

        public void Add(Vector22 vertex)
        {
            Vector22[] array;
            int num;
            if(points == null || count + 1 > points.Length)
            {
                // When full, capacity grows to count + count / 2 + 2. A full list of 4 grows to 8,
                // and one of 8 grows to 14.
                EnsureCapacity(count + (count >> 1) + 2);
            }
            array = points;
            num = count;
            count = num + 1;
            array[num] = vertex;
        }

        /// <summary>
        /// Returns false on an empty list. The removed slot is not cleared.
        /// </summary>
        public bool RemoveLast()
        {
            if(count == 0)
            {
                return false;
            }
            count--;
            return true;
        }

        public Vector22[] ToArray()
        {
            Vector22[] array;
            int num;
            // Returns a new array sized exactly to count, excluding spare capacity.
            array = new Vector22[count];
            for(num = 0; num < count; num++)
            {
                array[num] = points[num];
            }
            return array;
        }

        public bool IsLeftOfAllEdges(Vector22 point)
        {
            int num;
            Vector22 num1;
            Vector22 num2;
            float num3;
            // Fewer than three points cannot enclose anything, so the test fails.
            if(count < 3)
            {
                return false;
            }
            for(num = 0; num < count; num++)
            {
                num1 = points[num];
                num2 = points[num < count - 1 ? num + 1 : 0];
                // The index expression wraps the last edge back to point 0. A point on an edge
                // line gives a cross product of 0 and still passes. Any negative value fails the
                // whole test.
                num3 = Vector22.Cross(num2 - num1, point - num1);
                if(num3 < 0f)
                {
                    return false;
                }
            }
            return true;
        }

        public bool IsRightOfAllEdges(Vector22 point)
        {
            int num;
            Vector22 num1;
            Vector22 num2;
            float num3;
            if(count < 3)
            {
                return false;
            }
            for(num = 0; num < count; num++)
            {
                num1 = points[num];
                num2 = points[num < count - 1 ? num + 1 : 0];
                // Mirror of IsLeftOfAllEdges: any positive cross product fails, and 0 passes.
                num3 = Vector22.Cross(num2 - num1, point - num1);
                if(num3 > 0f)
                {
                    return false;
                }
            }
            return true;
        }

        public bool Contains(Vector22 point)
        {
            int num;
            int num1;
            Vector22 num2;
            Vector22 num3;
            bool flag;
            bool flag1;
            float num4;
            // Crossing count against the horizontal line through the point. An edge rising past
            // that line counts when its cross product is positive. An edge falling past it counts
            // when its cross product is negative. An odd total means inside.
            if(count == 0)
            {
                return false;
            }
            num = 0;
            // Starts from the last point so that the closing edge from the last point back to
            // point 0 is tested first.
            num3 = points[count - 1];
            // Uses strict less-than, so a vertex exactly at the point's height counts as not
            // below. A point lying exactly on an edge has a cross product of 0 and is not counted
            // for that edge.
            flag = num3.Y < point.Y;
            for(num1 = 0; num1 < count; num1++)
            {
                num2 = points[num1];
                flag1 = num2.Y < point.Y;
                num4 = Vector22.Cross(num2 - num3, point - num3);
                if(flag1 && !flag && num4 < 0f)
                {
                    num++;
                }
                if(!flag1)
                {
                    if(flag && num4 > 0f)
                    {
                        num++;
                    }
                }
                num3 = num2;
                flag = flag1;
            }
            return (num & 1) != 0;
        }

        public bool ContainsAll(PointList vertices)
        {
            int num;
            int num1;
            // An empty argument has nothing to fail, so the method returns true.
            num = vertices.Count;
            for(num1 = 0; num1 < num; num1++)
            {
                if(!Contains(vertices[num1]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Tests the four corners that rect returns from GetCornerAt 0 through 3.
        /// </summary>
        public bool ContainsAll(Quad rect)
        {
            int num;
            for(num = 0; num < 4; num++)
            {
                if(!Contains(rect.GetCornerAt(num)))
                {
                    return false;
                }
            }
            return true;
        }

        public Bounds Bounds()
        {
            Bounds num;
            int num1;
            if(count == 0)
            {
                // The type name is qualified because inside this class the bare name Bounds refers
                // to this method.
                return Geometry.Bounds.Empty;
            }
            // Starts as a zero-size box at the first point and grows it by each remaining point.
            num = new Bounds(points[0], points[0]);
            for(num1 = 1; num1 < count; num1++)
            {
                num.Include(points[num1]);
            }
            return num;
        }

        /// <summary>
        /// True when every triangle from the first point is flat: the points lie on one line,
        /// slanted or not, or there are fewer than three, so the outline has no inside.
        /// </summary>
        public bool IsFlat()
        {
            float area = 0f;
            for(int i = 2; i < count; i++)
            {
                // Uses the absolute value so that triangles of opposite orientation cannot cancel
                // out to a false zero. The test at the end is exact, so points that are nearly on
                // one line still count as not flat.
                area += System.Math.Abs(Vector22.Cross(points[i - 1] - points[0], points[i] - points[0]));
            }
            return area == 0f;
        }

        public LineSegment GetSegment(int edgeId)
        {
            // For the last index, the wrapping indexer closes the edge back to point 0. Larger
            // indices are reduced modulo Size, so with four points edge 6 becomes edge 2.
            if(edgeId >= 0 && edgeId < Size)
            {
                return new LineSegment(this[edgeId], this[edgeId + 1]);
            }
            return GetSegment(edgeId % Size);
        }

        public static bool operator ==(PointList a, PointList b)
        {
            int num;
            int num1;
            if(ReferenceEquals(a, b))
            {
                return true;
            }
            if(ReferenceEquals(a, null) || ReferenceEquals(b, null))
            {
                return false;
            }
            // Lists are equal only when their counts match and every point pair matches in order.
            // The same points starting at a different index are not equal.
            num = a.Count;
            if(num != b.Count)
            {
                return false;
            }
            for(num1 = 0; num1 < num; num1++)
            {
                if(a[num1] != b[num1])
                {
                    return false;
                }
            }
            return true;
        }

        public static bool operator !=(PointList a, PointList b)
        {
            int num;
            int num1;
            if(ReferenceEquals(a, b))
            {
                return false;
            }
            if(ReferenceEquals(a, null) || ReferenceEquals(b, null))
            {
                return true;
            }
            num = a.Count;
            if(num != b.Count)
            {
                return true;
            }
            for(num1 = 0; num1 < num; num1++)
            {
                if(a[num1] != b[num1])
                {
                    return true;
                }
            }
            return false;
        }

        public static PointList operator *(Matrix2 transformMatrix, PointList vertices)
        {
            int num;
            PointList num1;
            int num2;
            // Returns a new list and leaves vertices unchanged. Each point goes through the
            // Matrix2 times Vector22 operator.
            num = vertices.Count;
            num1 = new PointList(num);
            for(num2 = 0; num2 < num; num2++)
            {
                num1[num2] = transformMatrix * vertices[num2];
            }
            return num1;
        }

        public static PointList TransformInto(PointList target, Matrix2 transformMatrix, PointList vertices)
        {
            int num;
            int num1;
            num = vertices.Count;
            // Point i is read before it is written, so passing the same list as both target and
            // vertices transforms it in place.
            target.Resize(num);
            for(num1 = 0; num1 < num; num1++)
            {
                target[num1] = transformMatrix * vertices[num1];
            }
            return target;
        }

        public static bool Interpolate(PointList target, PointList from, PointList to, float factor)
        {
            int num;
            int num1;
            num = from.Count;
            // Mismatched counts or empty input return false and leave target untouched.
            if(num != to.Count || num == 0)
            {
                return false;
            }
            target.Resize(num);
            for(num1 = 0; num1 < num; num1++)
            {
                target[num1] = Vector22.Lerp(from[num1], to[num1], factor);
            }
            return true;
        }

        /// <summary>
        /// Fills vertices, not this. Pieces are taken in x, y pairs, so five pieces give two points
        /// and the fifth is ignored. The list is resized before parsing, so on failure it already
        /// has the new count: points before the bad piece are parsed, and later ones are zero or
        /// keep their old values.
        /// </summary>
        public bool TryParseInto(string str, IFormatProvider provider, PointList vertices)
        {
            string[] array;
            int num;
            int num1;
            Vector22 num2;
            array = str.Split(Separators.Separators2, StringSplitOptions.RemoveEmptyEntries);
            num = array.Length >> 1;
            vertices.Resize(num);
            num2 = Vector22.Zero;
            for(num1 = 0; num1 < num; num1++)
            {
                if(!float.TryParse(array[num1 << 1], NumberStyles.Float, provider, out num2.X))
                {
                    return false;
                }
                if(!float.TryParse(array[(num1 << 1) + 1], NumberStyles.Float, provider, out num2.Y))
                {
                    return false;
                }
                vertices[num1] = num2;
            }
            return true;
        }

        /// <summary>
        /// Uses the same pairing as TryParseInto, but a malformed piece makes Convert.ToSingle
        /// throw instead of returning false.
        /// </summary>
        public static PointList Parse(string str, IFormatProvider provider)
        {
            string[] array;
            int num;
            PointList num1;
            int num2;
            Vector22 num3;
            array = str.Split(Separators.Separators2, StringSplitOptions.RemoveEmptyEntries);
            num = array.Length >> 1;
            num1 = new PointList(num);
            num3 = Vector22.Zero;
            for(num2 = 0; num2 < num; num2++)
            {
                num3.X = Convert.ToSingle(array[num2 << 1], provider);
                num3.Y = Convert.ToSingle(array[(num2 << 1) + 1], provider);
                num1[num2] = num3;
            }
            return num1;
        }

        public static bool WriteTo(AttributeWriter consumer, PointList structure)
        {
            // No count is written, and the result of each Vector22.Write is ignored, so the method
            // always returns true.
            foreach(Vector22 num in structure)
            {
                Vector22.Write(consumer, num);
            }
            return true;
        }

        public static bool ReadInto(AttributeReader producer, PointList structure)
        {
            Vector22 num;
            // Setting the count to 0 through Resize zeroes the old slots. Points are then appended
            // until Vector22.Read returns false, so an empty source gives an empty list. The
            // method always returns true.
            structure.Count = 0;
            while(Vector22.Read(producer, out num))
            {
                structure.Add(num);
            }
            return true;
        }

        public static PointList ReadFrom(AttributeReader producer)
        {
            PointList num;
            num = new PointList();
            ReadInto(producer, num);
            return num;
        }
    }
}
