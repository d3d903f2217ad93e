/*
 * Represents a quadrilateral as four public corners whose order defines the edges 0→1, 1→2, 2→3
 * and 3→0. Boxes built from a Rect2, Bounds or a width and height put corner0 at the top-left,
 * corner1 across by the width, corner2 down by the height and corner3 below corner0. The size-only
 * forms then shift the box so the origin sits at its centre, unless told not to. Geometric tests
 * use the sign of edge cross products: Contains accepts either winding, while IsConvex accepts
 * only a non-negative turn at every corner. Text parsing reads eight numbers in corner order, and
 * serialization writes the corners in that same order.
 */
using System;
using System.Globalization;

namespace Geometry
{
	// compound structs
	[System.Reflection.DefaultMemberAttribute("Item")]
	public struct Quad : Components.ITextParsable, Serialization.IPersistable
	{
		/// <summary>
		/// Example: top-left (2,3), width 4 and height 5 give (2,3), (6,3), (6,8), (2,8).
		/// </summary>
		public Quad(Rect2 a)
		{
			corner0.X = a.GetTopLeft().X;
			corner0.Y = a.GetTopLeft().Y;
			corner1 = this.corner0;
			corner1.X += a.GetWidth();
			corner2 = this.corner1;
			corner2.Y += a.GetHeight();
			corner3.X = this.corner0.X;
			corner3.Y = this.corner2.Y;
		}

		/// <summary>
		/// Same corner layout as the Rect2 constructor, taken from the bounds' top-left, width and
		/// height.
		/// </summary>
		public Quad(Bounds a)
		{
			corner0.X = a.GetTopLeft().X;
			corner0.Y = a.GetTopLeft().Y;
			corner1 = this.corner0;
			corner1.X += a.GetWidth();
			corner2 = this.corner1;
			corner2.Y += a.GetHeight();
			corner3.X = this.corner0.X;
			corner3.Y = this.corner2.Y;
		}

		/// <summary>
		/// The box from corner a to corner b, in the same corner order as Quad(Rect2).
		/// </summary>
		public Quad(Point a, Point b) : this(new Rect2(a, b))
		{
		}

		/// <summary>
		/// Corners are stored as given; no ordering or winding is enforced.
		/// </summary>
		public Quad(Vector22 a, Vector22 b, Vector22 c, Vector22 d)
		{
			corner0 = a;
			corner1 = b;
			corner2 = c;
			corner3 = d;
		}

		public Quad(float a, float b, float c, float d, float e, float f, float g, float h)
		{
			corner0.X = a;
			corner0.Y = b;
			corner1.X = c;
			corner1.Y = d;
			corner2.X = e;
			corner2.Y = f;
			corner3.X = g;
			corner3.Y = h;
		}

		/// <summary>
		/// Builds an a by b box, then centres it on the origin; for example, 4, 2 gives (-2,-1),
		/// (2,-1), (2,1), (-2,1).
		/// </summary>
		public Quad(float a, float b)
		{
			corner0.X = 0;
			corner0.Y = 0;
			corner1.X = a;
			corner1.Y = this.corner0.Y;
			corner2.X = this.corner1.X;
			corner2.Y = b;
			corner3.X = this.corner0.X;
			corner3.Y = this.corner2.Y;
			Offset(-a * 0.5f, -b * 0.5f);
		}

		/// <summary>
		/// The shift is (-a) &gt;&gt; 1, because unary minus binds before the shift, and the
		/// arithmetic shift rounds toward negative infinity. So a = 5 gives -3 and X spans -3 to 2,
		/// while a = 4 gives X from -2 to 2.
		/// </summary>
		public Quad(int a, int b)
		{
			corner0.X = 0;
			corner0.Y = 0;
			corner1.X = a;
			corner1.Y = this.corner0.Y;
			corner2.X = this.corner1.X;
			corner2.Y = b;
			corner3.X = this.corner0.X;
			corner3.Y = this.corner2.Y;
			Offset(-a >> 1, -b >> 1);
		}

		/// <summary>
		/// c chooses between centring on the origin and keeping corner0 at (0,0).
		/// </summary>
		public Quad(float a, float b, bool c)
		{
			corner0.X = 0;
			corner0.Y = 0;
			corner1.X = a;
			corner1.Y = this.corner0.Y;
			corner2.X = this.corner1.X;
			corner2.Y = b;
			corner3.X = this.corner0.X;
			corner3.Y = this.corner2.Y;
			if (c)
			{
				Offset(-a * 0.5f, -b * 0.5f);
			}
		}



		public Quad(Quad a)
		{
			this.corner0 = a.corner0;
			this.corner1 = a.corner1;
			this.corner2 = a.corner2;
			this.corner3 = a.corner3;
		}



		public Vector22 GetCorner0()
		{
			return corner0;
		}

		public void SetCorner0(Vector22 a)
		{
			corner0 = a;
		}

		public Vector22 GetCorner1()
		{
			return corner1;
		}

		public void SetCorner1(Vector22 a)
		{
			corner1 = a;
		}

		public Vector22 GetCorner2()
		{
			return corner2;
		}

		public void SetCorner2(Vector22 a)
		{
			corner2 = a;
		}

		public Vector22 GetCorner3()
		{
			return corner3;
		}

		public void SetCorner3(Vector22 a)
		{
			corner3 = a;
		}



		/// <summary>
		/// Out-of-range indexes wrap modulo 4, negatives included: -1 becomes ((-1 % 4) + 4) % 4 =
		/// 3, and 5 becomes 1.
		/// </summary>
		public Vector22 GetCornerAt(int a)
		{
			switch (a)
			{
				case 0:
					return this.corner0;
				case 1:
					return this.corner1;
				case 2:
					return this.corner2;
				case 3:
					return this.corner3;
				default:
					return GetCornerAt((a % 4 + 4) % 4);
			}
		}

		/// <summary>
		/// Uses the same wrapping as GetCornerAt, so index 4 writes corner0.
		/// </summary>
		public void SetCornerAt(int a, Vector22 b)
		{
			switch (a)
			{
				case 0:
					this.corner0 = b;
					break;
				case 1:
					this.corner1 = b;
					break;
				case 2:
					this.corner2 = b;
					break;
				case 3:
					this.corner3 = b;
					break;
				default:
					SetCornerAt((a % 4 + 4) % 4, b);
					break;
			}
		}


		public bool IsPoint()
		{
			return this.corner0 == this.corner1 && this.corner1 == this.corner2 && this.corner2 == this.corner3;
		}

		public bool IsCollinear()
		{
			// Tests only two turns, at corner1 (edges 0 and 1) and at corner3 (edges 2 and 3),
			// each against exact float zero. A cross product that is off zero by rounding makes
			// the result false.
			float zp = Vector22.Cross(this.corner1 - this.corner0, this.corner2 - this.corner1);
			if (zp.Equals(0f))
			{
				return Vector22.Cross(this.corner3 - this.corner2, this.corner0 - this.corner3).Equals(0f);
			}
			return false;
		}



		public override string ToString()
		{
			return ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		public override bool Equals(object a)
		{
			return a is Quad && this == (Quad) a;
		}

		public override int GetHashCode()
		{
			// XOR ignores corner order, so quads listing the same corners in another order share a
			// hash. This stays consistent with == because equal quads have equal corners.
			return this.corner0.GetHashCode() ^ this.corner3.GetHashCode() ^ this.corner2.GetHashCode() ^ this.corner1.GetHashCode();
		}

		public string ToString(IFormatProvider a)
		{
			// The pattern comes from the string table; the four corner strings and ';' are its
			// format arguments 0 to 4.
			return string.Format(a, db.StringTable.Get(40938), this.corner0.ToString(a), this.corner1.ToString(a), this.corner2.ToString(a), this.corner3.ToString(a), ';');
		}

		public bool TryParse(string a, IFormatProvider b)
		{
			// Overwrites this instance even on failure, leaving whatever TryParseInto had set by
			// then.
			return TryParseInto(a, b, out this);
		}



		public bool Serialize(Serialization.AttributeWriter a)
		{
			return WriteTo(a, this);
		}

		public bool Deserialize(Serialization.AttributeReader a)
		{
			return ReadInto(a, out this);
		}



		public void Assign(Vector22[] a)
		{
			// Fewer than four points leaves the quad unchanged; entries past the fourth are
			// ignored.
			if (a.Length < 4)
			{
				return;
			}
			this.corner0 = a[0];
			this.corner1 = a[1];
			this.corner2 = a[2];
			this.corner3 = a[3];
		}

		public void Assign(Rect2 a)
		{
			corner0.X = a.GetTopLeft().X;
			corner0.Y = a.GetTopLeft().Y;
			corner1 = this.corner0;
			corner1.X += a.GetWidth();
			corner2 = this.corner1;
			corner2.Y += a.GetHeight();
			corner3.X = this.corner0.X;
			corner3.Y = this.corner2.Y;
		}

		public void Assign(Vector22 a, Vector22 b, Vector22 c, Vector22 d)
		{
			corner0 = a;
			corner1 = b;
			corner2 = c;
			corner3 = d;
		}

		public void Assign(float a, float b, float c, float d, float e, float f, float g, float h)
		{
			this.corner0.X = a;
			this.corner0.Y = b;
			this.corner1.X = c;
			this.corner1.Y = d;
			this.corner2.X = e;
			this.corner2.Y = f;
			this.corner3.X = g;
			this.corner3.Y = h;
		}

		public void Assign(float a, float b)
		{
			this.corner0.X = 0;
			this.corner0.Y = 0;
			this.corner1.X = a;
			this.corner1.Y = this.corner0.Y;
			this.corner2.X = this.corner1.X;
			this.corner2.Y = b;
			this.corner3.X = this.corner0.X;
			this.corner3.Y = this.corner2.Y;
			Offset(-a * 0.5f, -b * 0.5f);
		}

		/// <summary>
		/// Integer form of Assign(float, float), with the same rounding-down centring as the
		/// Quad(int, int) constructor.
		/// </summary>
		public void Assign(int a, int b)
		{
			this.corner0.X = 0;
			this.corner0.Y = 0;
			this.corner1.X = a;
			this.corner1.Y = this.corner0.Y;
			this.corner2.X = this.corner1.X;
			this.corner2.Y = b;
			this.corner3.X = this.corner0.X;
			this.corner3.Y = this.corner2.Y;
			Offset((-a >> 1), (-b >> 1));
		}



		public object Clone()
		{
			return new Quad(this);
		}

		public bool Contains(Vector22 a)
		{
			// A point passes if it lies on the inner side of every edge for either winding. A
			// point exactly on an edge gives a zero cross product and passes both tests.
			return ContainsCcw(a) || ContainsCw(a);
		}

		public bool ContainsCcw(Vector22 tmp) // counter-clockwise
		{
			// zp is the cross product of the edge from corner0 to corner1 with the vector from
			// corner0 to the point. With the Unit quad and point (0.5, 0.5), it is 0.5 * 1 - 0.5 *
			// 0 = 0.5, so this edge passes.
			float zp = (tmp.Y - this.corner0.Y) * (this.corner1.X - this.corner0.X) - (tmp.X - this.corner0.X) * (this.corner1.Y - this.corner0.Y);
			if (zp < 0.0f)
			{
				return false;
			}
			zp = (tmp.Y - this.corner1.Y) * (this.corner2.X - this.corner1.X) - (tmp.X - this.corner1.X) * (this.corner2.Y - this.corner1.Y);
			if (zp < 0.0f)
			{
				return false;
			}
			zp = (tmp.Y - this.corner2.Y) * (this.corner3.X - this.corner2.X) - (tmp.X - this.corner2.X) * (this.corner3.Y - this.corner2.Y);
			if (zp < 0.0f)
			{
				return false;
			}
			zp = (tmp.Y - this.corner3.Y) * (this.corner0.X - this.corner3.X) - (tmp.X - this.corner3.X) * (this.corner0.Y - this.corner3.Y);
			if (zp < 0.0f)
			{
				return false;
			}
			return true;
		}

		public bool ContainsCw(Vector22 tmp) // clockwise
		{
			// Same four cross products as ContainsCcw with the sign test reversed, so this accepts
			// the opposite winding.
			float zp = (tmp.Y - this.corner0.Y) * (this.corner1.X - this.corner0.X) - (tmp.X - this.corner0.X) * (this.corner1.Y - this.corner0.Y);
			if (zp > 0.0f)
			{
				return false;
			}
			zp = (tmp.Y - this.corner1.Y) * (this.corner2.X - this.corner1.X) - (tmp.X - this.corner1.X) * (this.corner2.Y - this.corner1.Y);
			if (zp > 0.0f)
			{
				return false;
			}
			zp = (tmp.Y - this.corner2.Y) * (this.corner3.X - this.corner2.X) - (tmp.X - this.corner2.X) * (this.corner3.Y - this.corner2.Y);
			if (zp > 0.0f)
			{
				return false;
			}
			zp = (tmp.Y - this.corner3.Y) * (this.corner0.X - this.corner3.X) - (tmp.X - this.corner3.X) * (this.corner0.Y - this.corner3.Y);
			if (zp > 0.0f)
			{
				return false;
			}
			return true;
		}

		public bool Contains(Bounds a)
		{
			// A Bounds is tested through its four corners: Min, Max, bottom-left and top-right.
			return Contains(a.Min) && Contains(a.Max) && Contains(a.GetBottomLeft()) && Contains(a.GetTopRight());
		}

		public bool Contains(Quad a)
		{
			return Contains(a.corner0) && Contains(a.corner2) && Contains(a.corner1) && Contains(a.corner3);
		}

		public bool IsConvex()
		{
			// Each zp is the turn at one corner, from the incoming edge to the outgoing one, and
			// all four must be zero or positive. The Unit quad gives (1,0) x (0,1) = 1 at corner1
			// and passes, while the same corners listed in reverse give negative turns and fail.
			// An all-zero quad passes because every turn is 0.
			float zp = Vector22.Cross(corner1 - corner0, corner2 - corner1);
			if (zp < 0.0f)
			{
				return false;
			}
			zp = Vector22.Cross(corner2 - corner1, corner3 - corner2);
			if (zp < 0.0f)
			{
				return false;
			}
			zp = Vector22.Cross(corner3 - corner2, corner0 - corner3);
			if (zp < 0.0f)
			{
				return false;
			}
			zp = Vector22.Cross(corner0 - corner3, corner1 - corner0);
			if (zp < 0.0f)
			{
				return false;
			}
			return true;
		}

		public Vector22 GetEdgeMidpoint(int a)
		{
			// Edge a runs from corner a to corner a + 1, with edge 3 closing back to corner0;
			// other indexes wrap as in GetCornerAt.
			switch (a)
			{
				case 0:
					return (corner0 + corner1) * 0.5f;
				case 1:
					return (corner1 + corner2) * 0.5f;
				case 2:
					return (corner2 + corner3) * 0.5f;
				case 3:
					return (corner3 + corner0) * 0.5f;
				default:
					return GetEdgeMidpoint((a % 4 + 4) % 4);
			}
		}

		public LineSegment GetEdge(int a)
		{
			switch (a)
			{
				case 0:
					return new LineSegment(corner0, corner1);
				case 1:
					return new LineSegment(corner1, corner2);
				case 2:
					return new LineSegment(corner2, corner3);
				case 3:
					return new LineSegment(corner3, corner0);
				default:
					return GetEdge((a % 4 + 4) % 4);
			}
		}



		public void Offset(Vector22 a)
		{
			this.corner0.Translate(a);
			this.corner1.Translate(a);
			this.corner2.Translate(a);
			this.corner3.Translate(a);
		}

		public void Offset(float a, float b)
		{
			this.corner0.Translate(a, b);
			this.corner1.Translate(a, b);
			this.corner2.Translate(a, b);
			this.corner3.Translate(a, b);
		}

		public Vector22 GetCenter()
		{
			Vector22 ret;
			ret = new Vector22();
			// Averages the midpoint of corner0 and corner1 with the midpoint of corner2 and
			// corner3, which equals the mean of all four corners. For the Unit quad, a = 0.5 and b
			// = 1 + (0 - 1) * 0.5 = 0.5, so X is 0.5.
			float a = this.corner0.X + (this.corner1.X - this.corner0.X) * 0.5f;
			float b = this.corner2.X + (this.corner3.X - this.corner2.X) * 0.5f;
			ret.X = a + (b - a) * 0.5f;
			float c = this.corner0.Y + (this.corner1.Y - this.corner0.Y) * 0.5f;
			float d = this.corner2.Y + (this.corner3.Y - this.corner2.Y) * 0.5f;
			ret.Y = c + (d - c) * 0.5f;
			return ret;
		}

		public Vector22[] ToArray()
		{
			return new Vector22[] { this.corner0, this.corner1, this.corner2, this.corner3 };
		}

		public Bounds GetBounds()
		{
			// Seeded with corner0, so no empty bounds is needed before the other corners are
			// included.
			Bounds ret = new Bounds(this.corner0, this.corner0);
			ret.Include(this.corner2);
			ret.Include(this.corner3);
			ret.Include(this.corner1);
			return ret;
		}





		public static Quad WithOffset(Quad a, Vector22 b)
		{
			// r is a copy because Quad is a struct, so a itself is not moved.
			Quad r = a;
			r.Offset(b);
			return r;
		}

		public static bool operator ==(Quad a, Quad b)
		{
			// All four corners must match at the same index; the same corners in another order are
			// unequal.
			return a.corner0 == b.corner0 && a.corner2 == b.corner2 && a.corner1 == b.corner1 && a.corner3 == b.corner3;
		}

		public static bool operator !=(Quad a, Quad b)
		{
			return a.corner0 != b.corner0 || a.corner2 != b.corner2 || a.corner1 != b.corner1 || a.corner3 != b.corner3;
		}

		public static Quad operator *(Matrix2 a, Quad b)
		{
			// b arrives by value, so passing its corners by ref does not touch the caller's quad.
			Quad r;
			Vector22.Transform(out r.corner0, a, ref b.corner0);
			Vector22.Transform(out r.corner1, a, ref b.corner1);
			Vector22.Transform(out r.corner2, a, ref b.corner2);
			Vector22.Transform(out r.corner3, a, ref b.corner3);
			return r;
		}

		public static void Transform(out Quad a, Matrix2 b, ref Quad c)
		{
			Vector22.Transform(out a.corner0, b, ref c.corner0);
			Vector22.Transform(out a.corner1, b, ref c.corner1);
			Vector22.Transform(out a.corner2, b, ref c.corner2);
			Vector22.Transform(out a.corner3, b, ref c.corner3);
		}

		public static void Transform(out Quad a, Matrix2 b, Quad c)
		{
			Vector22.Transform(out a.corner0, b, ref c.corner0);
			Vector22.Transform(out a.corner1, b, ref c.corner1);
			Vector22.Transform(out a.corner2, b, ref c.corner2);
			Vector22.Transform(out a.corner3, b, ref c.corner3);
		}

		public static void Interpolate(out Quad a, ref Quad b, ref Quad c, float d)
		{
			// Corners are paired by index, so corner order decides which points blend together.
			Vector22.Lerp(out a.corner0, ref b.corner0, ref c.corner0, d);
			Vector22.Lerp(out a.corner1, ref b.corner1, ref c.corner1, d);
			Vector22.Lerp(out a.corner2, ref b.corner2, ref c.corner2, d);
			Vector22.Lerp(out a.corner3, ref b.corner3, ref c.corner3, d);
		}


		public static bool TryParseInto(string a, IFormatProvider b, out Quad c)
		{
			// Assigned first because an out parameter must be set on every path. On a later
			// failure, the corners parsed so far stay and the rest keep Empty's values.
			c = Empty;
			string[] arr = a.Split(Components.Separators.Separators2, StringSplitOptions.RemoveEmptyEntries);
			// Eight tokens are needed, read as x then y for corner0 through corner3; tokens beyond
			// the eighth are ignored.
			if (arr.Length < 8)
			{
				return false;
			}
			int i = 0;
			if (!float.TryParse(arr[i++], NumberStyles.AllowCurrencySymbol | NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign | NumberStyles.AllowThousands | NumberStyles.AllowExponent, b, out c.corner0.X))
			{
				return false;
			}
			if (!float.TryParse(arr[i++], NumberStyles.AllowCurrencySymbol | NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign | NumberStyles.AllowThousands | NumberStyles.AllowExponent, b, out c.corner0.Y))
			{
				return false;
			}
			if (!float.TryParse(arr[i++], NumberStyles.AllowCurrencySymbol | NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign | NumberStyles.AllowThousands | NumberStyles.AllowExponent, b, out c.corner1.X))
			{
				return false;
			}
			if (!float.TryParse(arr[i++], NumberStyles.AllowCurrencySymbol | NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign | NumberStyles.AllowThousands | NumberStyles.AllowExponent, b, out c.corner1.Y))
			{
				return false;
			}
			if (!float.TryParse(arr[i++], NumberStyles.AllowCurrencySymbol | NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign | NumberStyles.AllowThousands | NumberStyles.AllowExponent, b, out c.corner2.X))
			{
				return false;
			}
			if (!float.TryParse(arr[i++], NumberStyles.AllowCurrencySymbol | NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign | NumberStyles.AllowThousands | NumberStyles.AllowExponent, b, out c.corner2.Y))
			{
				return false;
			}
			if (!float.TryParse(arr[i++], NumberStyles.AllowCurrencySymbol | NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign | NumberStyles.AllowThousands | NumberStyles.AllowExponent, b, out c.corner3.X))
			{
				return false;
			}
			if (!float.TryParse(arr[i++], NumberStyles.AllowCurrencySymbol | NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign | NumberStyles.AllowThousands | NumberStyles.AllowExponent, b, out c.corner3.Y))
			{
				return false;
			}
			return true;
		}

		public static Quad Parse(string a, IFormatProvider b)
		{
			string[] arr = a.Split(Components.Separators.Separators2, StringSplitOptions.RemoveEmptyEntries);
			if (arr.Length < 8)
			{
				// Throws when there are too few tokens. float.Parse(string, IFormatProvider) uses
				// NumberStyles.Float | AllowThousands, so it rejects currency symbols, which
				// TryParseInto accepts.
				throw new InvalidCastException(string.Format(db.StringTable.Get(40984), a, typeof(Quad)));
			}
			Quad ret = new Quad();
			// Tokens beyond the eighth are ignored; a malformed token throws from float.Parse.
			ret.corner0.X = float.Parse(arr[0], b);
			ret.corner0.Y = float.Parse(arr[1], b);
			ret.corner1.X = float.Parse(arr[2], b);
			ret.corner1.Y = float.Parse(arr[3], b);
			ret.corner2.X = float.Parse(arr[4], b);
			ret.corner2.Y = float.Parse(arr[5], b);
			ret.corner3.X = float.Parse(arr[6], b);
			ret.corner3.Y = float.Parse(arr[7], b);
			return ret;
		}


		public static bool WriteTo(Serialization.AttributeWriter a, Quad b)
		{
			// Writes the corners in index order and stops at the first failed write, so a false
			// result can leave a partial record.
			if (!Vector22.Write(a, b.corner0))
			{
				return false;
			}
			if (!Vector22.Write(a, b.corner1))
			{
				return false;
			}
			if (!Vector22.Write(a, b.corner2))
			{
				return false;
			}
			if (!Vector22.Write(a, b.corner3))
			{
				return false;
			}
			return true;
		}

		public static bool ReadInto(Serialization.AttributeReader a, out Quad b)
		{
			if (!Vector22.Read(a, out b.corner0))
			{
				// The out parameter is reset to a default quad, so the caller never sees a
				// half-read value.
				b = new Quad();
				return false;
			}
			if (!Vector22.Read(a, out b.corner1))
			{
				b = new Quad();
				return false;
			}
			if (!Vector22.Read(a, out b.corner2))
			{
				b = new Quad();
				return false;
			}
			if (!Vector22.Read(a, out b.corner3))
			{
				b = new Quad();
				return false;
			}
			return true;
		}

		public static Quad ReadFrom(Serialization.AttributeReader a)
		{
			Quad ret;
			// The success flag is discarded; on failure the result is the default quad set by
			// ReadInto.
			ReadInto(a, out ret);
			return ret;
		}



		/// <summary>
		/// Corner fields are public and read directly by the static helpers; their index order
		/// defines the edges and winding.
		/// </summary>
		public Vector22 corner0;

		public Vector22 corner1;

		public Vector22 corner2;

		public Vector22 corner3;


		public const int VertexCount = 4;
		public const int EdgeCount = 4;


		/// <summary>
		/// Set in the static constructor to Quad(0, 0): a zero-size box whose corners all lie at
		/// the origin.
		/// </summary>
		public static readonly Quad Empty;
		// A unit box anchored at the origin: (0,0), (1,0), (1,1), (0,1).
		public static readonly Quad Unit = new Quad(1f, 1f, false);
		// A quad wound the other way (mirrored by its transform) fails the convexity test, so
		// it shows its back.
		public bool IsFrontFacing() => IsConvex();

		static Quad()
		{
			Empty = new Quad(0, 0);
		}

	}

}
