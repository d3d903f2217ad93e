/*
 * Vertex type that adds an end point, EndPoint, to the coordinates and style kept by
 * Vector2Tagged. Its members keep those three fields in step: equality compares them, hashing XORs
 * them, and Copy, Lerp and the Assign overloads write them together, while ToString and TryParse
 * move them as text. Attribute access adds EndPoint under the name "NormalUV" at index 2 and
 * passes every other index to the base type.
 */
using Components;
using Core2;
using Data2;
using Geometry;
using Serialization;

namespace App.Geometry
{
	public class Stroke
		: Vector2Tagged
	{
		/// <summary>
		/// Zero is the value IsDefaultAttribute reports as default.
		/// </summary>
		public Vector22 EndPoint = Vector22.Zero;

		public Stroke()
		{
		}

		public Stroke(Stroke other)
			: base((Vector2Tagged)other)
		{
			this.EndPoint = other.EndPoint;
		}

		public Stroke(Vector22 coordinates)
			: base(coordinates)
		{
		}

		/// <summary>
		/// The vertex is converted to Vector22 before it reaches the base constructor.
		/// </summary>
		public Stroke(Point vertex, Color2 color, Vector22 endPoint)
			: base((Vector22)vertex, color)
		{
			this.EndPoint = endPoint;
		}

		public Vector22 GetEndPoint()
		{
			return this.EndPoint;
		}

		public void SetEndPoint(Vector22 value)
		{
			this.EndPoint = value;
		}

		public override bool Equals(object obj)
		{
			// An ExtendedStroke passes this cast, and both operands are then typed Stroke, so only
			// the three base fields are compared.
			Stroke v = obj as Stroke;
			if (v == null)
				return false;
			return (v == this);
		}

		public override int GetHashCode()
		{
			return this.Coordinates.GetHashCode() ^ this.Style.GetHashCode() ^ this.EndPoint.GetHashCode();
		}

		public override ICopyable Copy(ICopyable obj)
		{
			// A non-Stroke or null source leaves this object as it is; copying from an
			// ExtendedStroke takes only the three fields declared here and in the base.
			Stroke v = obj as Stroke;
			if (v == null)
				return this;
			this.Coordinates = v.Coordinates;
			this.Style = v.Style;
			this.EndPoint = v.EndPoint;
			return this;
		}

		public override ICopyable Clone()
		{
			return new Stroke().Copy(this);
		}

		public override string ToString(System.IFormatProvider formatProvider)
		{
			return string.Format("{0}{1}{2}", base.ToString(formatProvider), ';', this.EndPoint);
		}

		public override bool TryParse(string value, System.IFormatProvider formatProvider)
		{
			// Expects at least five tokens: vertex x and y, hex colour, then end point x and y.
			// Extra tokens are ignored, so the seven-token ExtendedStroke form also parses here.
			// Single.TryParse stores 0 on failure, so a false result can leave earlier fields
			// overwritten.
			string[] chArray = value.Split(Separators.Separators2, System.StringSplitOptions.RemoveEmptyEntries);
			if (chArray.Length < 5)
				return false;
			int i = 0;
			if (!System.Single.TryParse(chArray[i++], System.Globalization.NumberStyles.Float,
					formatProvider, out this.Coordinates.X))
				return false;
			if (!System.Single.TryParse(chArray[i++], System.Globalization.NumberStyles.Float,
					formatProvider, out this.Coordinates.Y))
				return false;
			if (!Color2.TryParseHex(chArray[i++], formatProvider, out this.Style))
				return false;
			if (!System.Single.TryParse(chArray[i++], System.Globalization.NumberStyles.Float,
					formatProvider, out this.EndPoint.X))
				return false;
			if (!System.Single.TryParse(chArray[i++], System.Globalization.NumberStyles.Float,
					formatProvider, out this.EndPoint.Y))
				return false;
			return true;
		}

		public override Vector2Value Lerp(Vector2Value begin, Vector2Value end, float factor)
		{
			Stroke v1 = begin as Stroke;
			Stroke v2 = end as Stroke;
			// Both ends must be Strokes, or nothing is blended and this object is returned
			// unchanged; with factor 0.5 the coordinates, style and end point each land halfway
			// between the ends.
			if (v1 != null && v2 != null)
			{
				Vector22.Lerp(out this.Coordinates, ref begin.Coordinates, ref end.Coordinates, factor);
				Color2.Lerp(out this.Style, ref v1.Style, ref v2.Style, factor);
				Vector22.Lerp(out this.EndPoint, ref v1.EndPoint, ref v2.EndPoint, factor);
			}
			return this;
		}

		static readonly AttributeNameTable AttributeNames = new AttributeNameTable(new string[] { "NormalUV" });
		public override int GetAttributeIndex(string attributeName)
		{
			int index;
			// Table index 0 maps to attribute index 2, after the base attributes; the name is
			// "NormalUV", though the value stored is EndPoint.
			index = Stroke.AttributeNames.IndexOf(attributeName);
			if (index >= 0)
			{
				return index + 2;
			}
			return base.GetAttributeIndex(attributeName);
		}

		public override string GetAttributeName(int attributeIndex)
		{
			// Only index 2 is resolved here; lower indices go to Vector2Tagged.
			if (attributeIndex >= 2 && attributeIndex < 3)
			{
				return Stroke.AttributeNames.GetName(attributeIndex - 2);
			}
			return base.GetAttributeName(attributeIndex);
		}

		public override int GetAttributeCount()
		{
			return 3;
		}

		public override bool SetAttribute(int attributeIndex, AttributeReader attributeValue)
		{
			StrokeAttribute enum1 = (StrokeAttribute)attributeIndex;
			switch (enum1)
			{
				case StrokeAttribute.EndPoint: 
				{
					this.SetEndPoint(Vector22.Read(attributeValue));
					return true;
				}
			}
			return base.SetAttribute(attributeIndex, attributeValue);
		}

		public override bool GetAttribute(int attributeIndex, AttributeWriter attributeValue)
		{
			StrokeAttribute enum1 = (StrokeAttribute)attributeIndex;
			switch (enum1)
			{
				case StrokeAttribute.EndPoint: 
				{
					Vector22.Write(attributeValue, this.EndPoint);
					return true;
				}
			}
			return base.GetAttribute(attributeIndex, attributeValue);
		}

		public override bool IsDefaultAttribute(int attributeIndex)
		{
			StrokeAttribute enum1 = (StrokeAttribute)attributeIndex;
			switch (enum1)
			{
				case StrokeAttribute.EndPoint: 
				{
					return (this.EndPoint == Vector22.Zero);
				}
			}
			return base.IsDefaultAttribute(attributeIndex);
		}

		public void Assign(Vector22 inVertex, Color2 inColor, Vector22 inUV)
		{
			this.Coordinates = inVertex;
			this.Style = inColor;
			this.EndPoint = inUV;
		}

		public void Assign(float inVertexX, float inVertexY, Color2 inColor, float inUVX, float inUVY)
		{
			this.Coordinates.X = inVertexX;
			this.Coordinates.Y = inVertexY;
			this.Style = inColor;
			this.EndPoint.X = inUVX;
			this.EndPoint.Y = inUVY;
		}

		public static implicit operator Vector22 (Stroke theGridVertexUV)
		{
			// A null argument throws NullReferenceException when the field is read.
			return theGridVertexUV.Coordinates;
		}

		public static implicit operator Color2(Stroke theGridVertexUV)
		{
			return theGridVertexUV.Style;
		}

		public static bool operator ==(Stroke theLeft, Stroke theRight)
		{
			// Two nulls are equal and one null is not; otherwise all three fields must match.
			if (System.Object.ReferenceEquals(theLeft, theRight))
				return true;
			if (System.Object.ReferenceEquals(theLeft, null))
				return false;
			if (System.Object.ReferenceEquals(theRight, null))
				return false;
			return theLeft.Coordinates == theRight.Coordinates && theLeft.Style == theRight.Style && theLeft.EndPoint == theRight.EndPoint;
		}

		public static bool operator !=(Stroke theLeft, Stroke theRight)
		{
			if (System.Object.ReferenceEquals(theLeft, theRight))
				return false;
			if (System.Object.ReferenceEquals(theLeft, null))
				return true;
			if (System.Object.ReferenceEquals(theRight, null))
				return true;
			return theLeft.Coordinates != theRight.Coordinates || theLeft.Style != theRight.Style || theLeft.EndPoint != theRight.EndPoint;
		}
	}
}
