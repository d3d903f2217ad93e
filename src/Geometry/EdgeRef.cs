/*
 * A 2D line held as the coefficients of A*x + B*y + C = 0, where (A, B) is the normal and (B, -A)
 * is the direction. It can be built from a point and a direction. It supports intersection by
 * Cramer's rule, distance to a point, perpendicular projection, normalization, the angle between
 * lines and coefficient-wise blending. It is persisted as A, B, C in that order, both as text and
 * as binary. Several queries treat a zero normal as degenerate and return zero, Zero, Empty or
 * false.
 */
using System;
using System.Globalization;

namespace Geometry
{
	public struct EdgeRef : Components.ITextParsable, Serialization.IPersistable
	{
		public EdgeRef(float a, float b, float g)
		{
			A=a;
			B=b;
			C=g;
		}

		/// <summary>
		/// a is a point on the line and b is its direction. The normal is b turned a quarter turn.
		/// C makes A*a.X + B*a.Y + C zero when Cross(u, v) is u.X*v.Y - u.Y*v.X, the same form
		/// TryIntersect's formula solves with. Example: point (0,1) with direction (1,0) gives 0,
		/// 1, -1, which is the line y = 1.
		/// </summary>
		public EdgeRef(Vector22 a, Vector22 b)
		{
			A=-b.Y;
			B=b.X;
			C=-Vector22.Cross(b, a);
		}

		#region Fields
		public float A;

		public float B;

		public float C;

		/// <summary>
		/// All coefficients are zero, so the normal is zero and IsValid is false.
		/// </summary>
		public static readonly EdgeRef Empty;

		#endregion

		[System.Runtime.CompilerServices.SpecialName]
		public float GetA()
		{
			return A;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetA(float a)
		{
			A=a;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public float GetB()
		{
			return B;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetB(float a)
		{
			B=a;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public float GetC()
		{
			return C;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetC(float a)
		{
			C=a;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Vector22 GetNormal()
		{
			return new Vector22(A, B);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetNormal(Vector22 a)
		{
			A=a.X;
			B=a.Y;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Vector22 GetDirection()
		{
			// SetDirection inverts this rotation, so this returns exactly the vector that was set;
			// neither setter touches C.
			return new Vector22(B, -A);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetDirection(Vector22 a)
		{
			A=-a.Y;
			B=a.X;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Vector22 GetAxisIntercept()
		{
			// Prefers the Y-axis crossing (0, -C/B); a line with B at zero gives its X-axis
			// crossing instead. Example: x + 2y - 4 = 0 gives (0, 2). The tolerance passed is
			// Single.Epsilon, the smallest positive float.
			if(!Components.MathUtil.Approximately(B, 0f, System.Single.Epsilon)) {
				return new Vector22(0f, -C/B);
			}
			if(!Components.MathUtil.Approximately(A, 0f, System.Single.Epsilon)) {
				return new Vector22(-C/A, 0f);
			}
			return Vector22.Zero;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool IsValid()
		{
			return GetNormal()!=Vector22.Zero;
		}

		public override bool Equals(object a)
		{
			return a is EdgeRef && this==(EdgeRef)a;
		}

		public override int GetHashCode()
		{
			return A.GetHashCode()^B.GetHashCode()^C.GetHashCode();
		}

		public override string ToString()
		{
			return ToString(CultureInfo.InvariantCulture);
		}

		public string ToString(IFormatProvider a)
		{
			return String.Format(a, db.StringTable.Get(23898), A, B, C, ';');
		}

		public bool TryParse(string a, IFormatProvider b)
		{
			return TryParseLine(a, b, out this);
		}

		public bool Serialize(Serialization.AttributeWriter a)
		{
			return SerializeLine(a, this);
		}

		public bool Deserialize(Serialization.AttributeReader a)
		{
			return DeserializeLine(a, out this);
		}

		public void Set(float a, float b, float g)
		{
			A=a;
			B=b;
			C=g;
		}

		public void Set(Vector22 a, Vector22 b)
		{
			A=-b.Y;
			B=b.X;
			C=-Vector22.Cross(b, a);
		}

		public bool Intersects(EdgeRef a)
		{
			return !Components.MathUtil.Approximately(Vector22.Cross(GetNormal(), a.GetNormal()), 0f, System.Single.Epsilon);
		}

		/// <returns>Возвращает точку пересечения в a. Возвращает false - если пересечение не найдено</returns>
		public bool TryIntersect(out Vector22 a, EdgeRef b)
		{
			// num is the determinant of the two equations, and the point is solved by Cramer's
			// rule. Example: (1, 0, -1) and (0, 1, -2), the lines x = 1 and y = 2, give
			// determinant 1 and the point (1, 2). Coincident lines are also parallel, so they
			// return false with Zero.
			float num=Vector22.Cross(GetNormal(), b.GetNormal());
			if(Components.MathUtil.Approximately(num, 0f, System.Single.Epsilon)) {
				a=Vector22.Zero;
				return false;
			}
			num=((float)1)/num;
			a.X=(b.C*B-C*b.B)*num;
			a.Y=(b.A*C-A*b.C)*num;
			return true;
		}

		/// <returns>Возвращает расстояние от точки до плоскости</returns>
		public float DistanceTo(Vector22 a)
		{
			float num=GetNormal().Length();
			if(Components.MathUtil.Approximately(num, 0f, System.Single.Epsilon)) {
				return 0f;
			}
			// Dividing by the normal's length gives the true distance even for unnormalized
			// coefficients; line (1, 0, -1) and point (4, 5) give |4 - 1| / 1 = 3.
			return System.Math.Abs(Vector22.Dot(a, GetNormal())+C)/num;
		}

		public EdgeRef PerpendicularThrough(Vector22 a)
		{
			// This line's normal becomes the new direction, so the result crosses a at a right
			// angle to this line.
			return new EdgeRef(a, GetNormal());
		}

		public Vector22 Project(Vector22 a)
		{
			// The second argument reads the incoming a before TryIntersect writes it. Example:
			// line x = 1 and point (4, 5) meet the perpendicular y = 5 at (1, 5). With a zero
			// normal the intersection fails and Zero comes back.
			TryIntersect(out a, PerpendicularThrough(a));
			return a;
		}

		public static bool operator ==(EdgeRef a, EdgeRef b)
		{
			// float.Equals lets NaN equal NaN, and scaled copies of one line such as (1, 0, -1)
			// and (2, 0, -2) compare unequal.
			return a.A.Equals(b.A) && a.B.Equals(b.B) && a.C.Equals(b.C);
		}

		public static bool operator!=(EdgeRef a, EdgeRef b)
		{
			return !a.A.Equals(b.A) || !a.B.Equals(b.B) || !a.C.Equals(b.C);
		}

		public static EdgeRef Lerp(EdgeRef a, EdgeRef b, float g)
		{
			EdgeRef result=new EdgeRef();
			// Blends the raw coefficients, so the result is in general not the line geometrically
			// halfway between the two inputs.
			result.A=Components.EasingMath.Lerp(a.A, b.A, g);
			result.B=Components.EasingMath.Lerp(a.B, b.B, g);
			result.C=Components.EasingMath.Lerp(a.C, b.C, g);
			return result;
		}

		public static void Lerp(out EdgeRef a, EdgeRef b, ref EdgeRef g, float o)
		{
			a.A=Components.EasingMath.Lerp(b.A, g.A, o);
			a.B=Components.EasingMath.Lerp(b.B, g.B, o);
			a.C=Components.EasingMath.Lerp(b.C, g.C, o);
		}

		/// <summary>Нормирует каждый из коэффициентов уравнения.</summary>
		public static EdgeRef Normalize(EdgeRef a)
		{
			// Scaling all three coefficients by 1/|normal| gives the normal unit length, so Dot(p,
			// normal) + C becomes a signed distance; 3, 4, -10 becomes 0.6, 0.8, -2.
			if(a.GetNormal()==Vector22.Zero) {
				return EdgeRef.Empty;
			}
			float num=a.GetNormal().Length();
			num=((float)1)/num;
			a.A=a.A*num;
			a.B=a.B*num;
			a.C=a.C*num;
			return a;
		}

		/// <returns>Вовзращает угол между плоскостями</returns>
		public static float AngleBetween(EdgeRef a, EdgeRef b)
		{
			Vector22 normal=a.GetNormal();
			Vector22 normal2=b.GetNormal();
			// Cosine of the angle between the normals; Acos returns 0 to π, so lines whose normals
			// point opposite ways give π, not 0.
			float num=Vector22.Dot(normal, normal2)/(normal.Length()*normal2.Length());
			return (float)System.Math.Acos((double)num);
		}

		public static bool TryParseLine(string a, IFormatProvider b, out EdgeRef g)
		{
			// Same contract as the circle parser: three tokens A, B, C, with earlier coefficients
			// kept when a later token fails.
			g=EdgeRef.Empty;
			string[] array=a.Split(Components.Separators.Separators2, System.StringSplitOptions.RemoveEmptyEntries);
			if(array.Length < 3) {
				return false;
			}
			if(!System.Single.TryParse(array[0], NumberStyles.Float, b, out g.A)) {
				return false;
			}
			if(!System.Single.TryParse(array[1], NumberStyles.Float, b, out g.B)) {
				return false;
			}
			if(!System.Single.TryParse(array[2], NumberStyles.Float, b, out g.C)) {
				return false;
			}
			return true;
		}

		public static EdgeRef ParseLine(string a, IFormatProvider b)
		{
			string[] array=a.Split(Components.Separators.Separators2, System.StringSplitOptions.RemoveEmptyEntries);
			if(array.Length < 3) {
				throw new System.InvalidCastException(String.Format(db.StringTable.Get(23932), a, typeof(EdgeRef)));
			}
			EdgeRef result=default(EdgeRef);
			result.A=System.Single.Parse(array[0], b);
			result.B=System.Single.Parse(array[1], b);
			result.C=System.Single.Parse(array[2], b);
			return result;
		}

		public static bool SerializeLine(Serialization.AttributeWriter a, EdgeRef b)
		{
			// Order A, B, C must match DeserializeLine.
			if(!a.Write(b.A)) {
				return false;
			}
			if(!a.Write(b.B)) {
				return false;
			}
			if(!a.Write(b.C)) {
				return false;
			}
			return true;
		}

		public static bool DeserializeLine(Serialization.AttributeReader a, out EdgeRef b)
		{
			if(!a.Read(out b.A)) {
				// Any failed read resets the whole output to default.
				b=default(EdgeRef);
				return false;
			}
			if(!a.Read(out b.B)) {
				b=default(EdgeRef);
				return false;
			}
			if(!a.Read(out b.C)) {
				b=default(EdgeRef);
				return false;
			}
			return true;
		}

		public static EdgeRef DeserializeLine(Serialization.AttributeReader a)
		{
			EdgeRef result;
			// The flag is dropped, so a failed read returns the all-zero line.
			DeserializeLine(a, out result);
			return result;
		}

	}
}
