/*
 * Holds a growable list of Vector22 points in an over-allocated array, where count marks how many
 * entries are in use. It offers copying, element-wise comparison, bounds, segments between
 * neighbouring points, transformation by a Matrix2, interpolation, text parsing and attribute
 * serialization. Every member that changes the length goes through Resize, which enlarges the
 * array only when needed and otherwise just moves count. ToString joins the points with ';', while
 * the parsers read the text as pairs of number tokens. WriteTo emits the count before the points
 * so that ReadInto knows how many points to read.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Geometry
{
	// compound collections
	[System.Reflection.DefaultMemberAttribute("Item")]
	public class Matrix : System.Collections.IEnumerable, System.Collections.Generic.IEnumerable<Vector22>, Serialization.IPersistable, Components.ITextParsable
	{


		public Matrix()
		{
			points = new Vector22[0];
		}

		public Matrix(Matrix a)
		{
			points = new Vector22[0];
			CopyFrom(a);
		}

		public Matrix(int a)
		{
			points = new Vector22[0];
			Resize(a);
		}

		public Matrix(Vector22[] a)
		{
			points = new Vector22[0];
			Resize(a.Length);
			CopyFrom(a);
		}



		public int GetCount()
		{
			return count;
		}

		public void SetCount(int a)
		{
			Resize(a);
		}



		/// <summary>
		/// Indexes are checked only against the array's length, so callers keep a below GetCount().
		/// </summary>
		public Vector22 GetItemAt(int a)
		{
			return points[a];
		}

		public void SetItemAt(int a, Vector22 b)
		{
			points[a] = b;
		}



		public bool IsEmpty()
		{
			return count == 0;
		}



		public override bool Equals(object a)
		{
			Matrix b = a as Matrix;
			return b != (Matrix) null && b == this;
		}

		/// <summary>
		/// Equal matrices always have equal counts, so hashing the count alone agrees with ==.
		/// </summary>
		public override int GetHashCode()
		{
			return count.GetHashCode();
		}

		public override string ToString()
		{
			return ToString(CultureInfo.InvariantCulture);
		}

		public string ToString(IFormatProvider a)
		{
			StringBuilder str = new StringBuilder(count * 32);
			for (int i = 0; i < count; ++i)
			{
				if (i != 0)
				{
					str.Append(';');
				}
				str.Append(points[i].ToString(a));
			}
			return str.ToString();
		}

		public bool TryParse(string a, IFormatProvider b)
		{
			return TryParseInto(a, b, this);
		}



		public bool Serialize(Serialization.AttributeWriter a)
		{
			return WriteTo(a, this);
		}

		public bool Deserialize(Serialization.AttributeReader a)
		{
			return ReadInto(a, this);
		}



		public IEnumerator<Vector22> GetEnumerator()
		{
			// Only the first GetCount() entries are enumerated; spare capacity beyond them is
			// skipped.
			return new Enumerators.ArrayEnumerator<Vector22>(points, 0, GetCount());
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return new Enumerators.ArrayEnumerator<Vector22>(points, 0, GetCount());
		}



		public Matrix CopyFrom(Matrix a)
		{
			// A null source leaves this matrix unchanged; either way this is returned so calls can
			// be chained.
			if (a != (Matrix) null)
			{
				Resize(a.GetCount());
				for (int i = 0; i < a.GetCount(); ++i)
				{
					points[i] = a.GetItemAt(i);
				}
			}
			return this;
		}

		public Matrix CopyFrom(Vector22[] a)
		{
			if (a != null)
			{
				Resize(a.Length);
				for (int i = 0; i < count; ++i)
				{
					points[i] = a[i];
				}
			}
			return this;
		}

		public object Clone()
		{
			return new Matrix(this);
		}

		public void Resize(int a)
		{
			// Grows to four times the request, so 3 becomes 12 and repeated Add calls rarely
			// reallocate. Above int.MaxValue >> 2 it allocates exactly a, which keeps the shift
			// from overflowing. Shrinking never frees memory, and entries past count keep their
			// old values.
			if (points.Length < a)
			{
				Vector22[] arr = new Vector22[a <= (int.MaxValue >> 2) ? a << 2 : a];
				points.CopyTo(arr, 0);
				points = arr;
			}
			count = a;
		}

		public void Add(Vector22 a)
		{
			// len is captured before Resize because Resize moves count to the new length; the new
			// point goes in the slot just past the old end.
			int len = count;
			Resize(len + 1);
			points[len] = a;
		}

		public void Clear()
		{
			// Only the logical length resets; the array and its contents stay for reuse.
			count = 0;
		}

		public Vector22[] ToArray()
		{
			Vector22[] aks_a = new Vector22[count];
			for (int i = 0; i < count; ++i)
			{
				aks_a[i] = points[i];
			}
			return aks_a;
		}



		public Bounds GetBounds()
		{
			// An empty list has no point to seed the box from, hence the early return.
			if (count == 0)
			{
				return Bounds.Empty;
			}
			Bounds bounds = new Bounds(points[0], points[0]);
			for (int i = 1; i < count; ++i)
			{
				bounds.Include(points[i]);
			}
			return bounds;
		}

		public LineSegment GetSegment(int a)
		{
			// Segment a joins points a and a + 1, so valid indexes run from 0 to count - 2. With 3
			// points, 0 and 1 give segments and 2 returns LineSegment.Empty.
			if (a < 0 || a >= count - 1)
			{
				return LineSegment.Empty;
			}
			return new LineSegment(points[a], points[a + 1]);
		}



		public static bool operator ==(Matrix a, Matrix b)
		{
			// The same reference, including both null, is equal. Otherwise both must be non-null,
			// with equal counts and equal points at every index.
			if (object.ReferenceEquals(a, b))
			{
				return true;
			}
			if (object.ReferenceEquals(a, null) || object.ReferenceEquals(b, null))
			{
				return false;
			}
			if (a.GetCount() != b.GetCount())
			{
				return false;
			}
			for (int i = 0; i < a.GetCount(); ++i)
			{
				if (a.GetItemAt(i) != b.GetItemAt(i))
				{
					return false;
				}
			}
			return true;
		}

		public static bool operator !=(Matrix a, Matrix b)
		{
			if (object.ReferenceEquals(a, b))
			{
				return false;
			}
			if (object.ReferenceEquals(a, null) || object.ReferenceEquals(b, null))
			{
				return true;
			}
			if (a.GetCount() != b.GetCount())
			{
				return true;
			}
			for (int i = 0; i < a.GetCount(); ++i)
			{
				if (a.GetItemAt(i) != b.GetItemAt(i))
				{
					return true;
				}
			}
			return false;
		}

		public static Matrix operator *(Matrix2 a, Matrix b)
		{
			Matrix ret = new Matrix(b.GetCount());
			for (int i = 0; i < b.GetCount(); ++i)
			{
				ret.SetItemAt(i, a * b.GetItemAt(i));
			}
			return ret;
		}

		public static Matrix TransformInto(Matrix a, Matrix2 b, Matrix c)
		{
			// a may be the same object as c: each point is read before its slot is written and
			// Resize keeps the count, so an in-place transform works.
			a.Resize(c.GetCount());
			for (int i = 0; i < c.GetCount(); ++i)
			{
				a.SetItemAt(i, b * c.GetItemAt(i));
			}
			return a;
		}



		public static bool Interpolate(Matrix a, Matrix b, Matrix c, float d)
		{
			// On mismatched or zero counts, a is left untouched and false is returned.
			if (b.GetCount() != c.GetCount() || c.GetCount() == 0)
			{
				return false;
			}
			a.Resize(b.GetCount());
			for (int i = 0; i < b.GetCount(); ++i)
			{
				a.SetItemAt(i, Vector22.Lerp(b.GetItemAt(i), c.GetItemAt(i), d));
			}
			return true;
		}



		public static bool TryParseInto(string a, IFormatProvider b, Matrix c)
		{
			string[] arr = a.Split(Components.Separators.Separators2, StringSplitOptions.RemoveEmptyEntries);
			// Tokens are taken in x,y pairs and a trailing odd token is ignored; for example, 5
			// tokens give 2 points.
			int len = arr.Length >> 1;
			// The count is set before parsing, so on failure c keeps the new count with only the
			// points parsed so far written.
			c.Resize(len);
			Vector22 tmpv = Vector22.Zero;
			for (int i = 0; i < len; ++i)
			{
				if (!float.TryParse(arr[i << 1], NumberStyles.AllowCurrencySymbol | NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign | NumberStyles.AllowThousands | NumberStyles.AllowExponent, b, out tmpv.X))
				{
					return false;
				}
				if (!float.TryParse(arr[(i << 1) + 1], NumberStyles.AllowCurrencySymbol | NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign | NumberStyles.AllowThousands | NumberStyles.AllowExponent, b, out tmpv.Y))
				{
					return false;
				}
				c.SetItemAt(i, tmpv);
			}
			return true;
		}

		public static Matrix Parse(string a, IFormatProvider b)
		{
			string[] arr = a.Split(Components.Separators.Separators2, StringSplitOptions.RemoveEmptyEntries);
			int len = arr.Length >> 1;
			Matrix ret = new Matrix(len);
			Vector22 tmpv = Vector22.Zero;
			for (int i = 0; i < len; ++i)
			{
				// Unlike TryParseInto, a bad token throws from Convert.ToSingle.
				tmpv.X = Convert.ToSingle(arr[i << 1], b);
				tmpv.Y = Convert.ToSingle(arr[(i << 1) + 1], b);
				ret.SetItemAt(i, tmpv);
			}
			return ret;
		}



		public static bool WriteTo(Serialization.AttributeWriter a, Matrix b)
		{
			a.Write(b.GetCount());
			foreach (Vector22 tmpv in b)
			{
				Vector22.Write(a, tmpv);
			}
			return true;
		}

		public static bool ReadInto(Serialization.AttributeReader a, Matrix b)
		{
			int len = 0;
			// Emptied first, so on failure b holds just the points read so far; a negative count
			// is rejected.
			b.SetCount(0);
			if (!a.Read(out len) || len < 0)
			{
				return false;
			}
			Vector22 tmpv;
			for (int i = 0; i < len; ++i)
			{
				if (!Vector22.Read(a, out tmpv))
				{
					return false;
				}
				b.Add(tmpv);
			}
			return true;
		}

		public static Matrix ReadFrom(Serialization.AttributeReader a)
		{
			Matrix ret = new Matrix();
			// The result of ReadInto is not checked, so a failed read yields the partially filled
			// matrix.
			ReadInto(a, ret);
			return ret;
		}



		/// <summary>
		/// Backing store whose length is the capacity; only the first count entries belong to the
		/// matrix.
		/// </summary>
		protected Vector22[] points;

		protected int count;

	}

}
