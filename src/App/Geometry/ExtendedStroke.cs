/*
 * Extends the stroke vertex with a second 2D point, ExtraPoint, and carries it through each
 * operation the base type offers: field-wise equality and hashing, copy and clone, text formatting
 * and parsing, interpolation and named attribute access. Each override handles ExtraPoint itself,
 * and either repeats the base fields inline or hands other cases to Stroke, so the two classes
 * must stay in step when a field is added. Attribute indices continue the base numbering, with
 * ExtraPoint exposed under the name "Custom" at index 3.
 */
using Components;
using Core2;
using Data2;
using Geometry;
using Serialization;

namespace App.Geometry
{
    public class ExtendedStroke : Stroke
    {
        /// <summary>
        /// Starts at zero, which IsDefaultAttribute treats as the default value; the constructors
        /// that take no extra point leave it there.
        /// </summary>
        public Vector22 ExtraPoint = Vector22.Zero;

		public ExtendedStroke()
		{
		}

		public ExtendedStroke(ExtendedStroke other)
			: base((Stroke)other)
		{
			this.ExtraPoint = other.ExtraPoint;
		}

		public ExtendedStroke(Vector22 coordinates)
			: base(coordinates)
		{
		}

		public ExtendedStroke(Point inVertex, Color2 inColor, Vector22 inUV, Vector22 inExtra)
			: base(inVertex, inColor, inUV)
		{
			this.ExtraPoint = inExtra;
		}

		public Vector22 GetExtraPoint()
		{
			return this.ExtraPoint;
		}

		public void SetExtraPoint(Vector22 value)
		{
			this.ExtraPoint = value;
		}

        public override bool Equals(object obj)
		{
			// The cast fails for a plain Stroke, so an ExtendedStroke never equals one through
			// this method, even when the shared fields match.
			ExtendedStroke v = obj as ExtendedStroke;
			if (v == null)
				return false;
			// Both operands are typed ExtendedStroke here, so the four-field operator below runs
			// rather than the Stroke one.
			return (v == this);
		}

		public override int GetHashCode()
		{
			// XOR of the four field hashes; objects equal under == have equal fields and therefore
			// equal hashes.
			return this.Coordinates.GetHashCode() ^ this.Style.GetHashCode() ^
				this.EndPoint.GetHashCode() ^ this.ExtraPoint.GetHashCode();
		}

		public override ICopyable Copy(ICopyable obj)
		{
			// A source that is not an ExtendedStroke, including a plain Stroke or null, leaves
			// this object wholly unchanged rather than copying the shared fields.
			ExtendedStroke v = obj as ExtendedStroke;
			if (v == null)
				return this;
			this.Coordinates = v.Coordinates;
			this.Style = v.Style;
			this.EndPoint = v.EndPoint;
			this.ExtraPoint = v.ExtraPoint;
			return this;
		}

		public override ICopyable Clone()
		{
			// Builds a default instance and fills all four fields through Copy.
			return new ExtendedStroke().Copy(this);
		}

		public override string ToString(System.IFormatProvider formatProvider)
		{
			return string.Format("{0}{1}{2}", base.ToString(formatProvider), ';', this.ExtraPoint);
		}

		public override bool TryParse(string value, System.IFormatProvider formatProvider)
		{
			// Needs at least seven tokens, in this order: vertex x and y, hex colour, end point x
			// and y, and extra point x and y; tokens past the seventh are ignored. Fields are
			// written as each token is read, and Single.TryParse stores 0 on failure, so a false
			// result can leave earlier fields already changed.
			string[] chArray = value.Split(Separators.Separators2, System.StringSplitOptions.RemoveEmptyEntries);
			if (chArray.Length < 7)
				return false;
			int i = 0;
			
            // vertex float x
			if (!System.Single.TryParse(chArray[i++], System.Globalization.NumberStyles.Float,
					formatProvider, out this.Coordinates.X))
				return false;
			
            // vertex float y
            if (!System.Single.TryParse(chArray[i++], System.Globalization.NumberStyles.Float,
					formatProvider, out this.Coordinates.Y))
				return false;
			
            // style color
            if (!Color2.TryParseHex(chArray[i++], formatProvider, out this.Style))
				return false;
			
			// end point
            if (!System.Single.TryParse(chArray[i++], System.Globalization.NumberStyles.Float,
					formatProvider, out this.EndPoint.X))
				return false;
			if (!System.Single.TryParse(chArray[i++], System.Globalization.NumberStyles.Float,
					formatProvider, out this.EndPoint.Y))
				return false;

            // extra point
            if (!System.Single.TryParse(chArray[i++], System.Globalization.NumberStyles.Float,
					formatProvider, out this.ExtraPoint.X))
				return false;
            if (!System.Single.TryParse(chArray[i++], System.Globalization.NumberStyles.Float,
					formatProvider, out this.ExtraPoint.Y))
				return false;

			return true;
		}

		public override Vector2Value Lerp(Vector2Value begin, Vector2Value end, float factor)
		{
			ExtendedStroke v1 = begin as ExtendedStroke;
			ExtendedStroke v2 = end as ExtendedStroke;
			if (v1 != null && v2 != null)
			{
                // Coordinates come from the base references; when either end is not an
                // ExtendedStroke the block is skipped and this object is returned unchanged.
                Vector22.Lerp(out this.Coordinates, ref begin.Coordinates, ref end.Coordinates, factor);
				Color2.Lerp(out this.Style, ref v1.Style, ref v2.Style, factor);
				Vector22.Lerp(out this.EndPoint, ref v1.EndPoint, ref v2.EndPoint, factor);
                Vector22.Lerp(out this.ExtraPoint, ref v1.ExtraPoint, ref v2.ExtraPoint, factor);
            }

			return this;
		}

		static readonly AttributeNameTable AttributeNames = new AttributeNameTable(new string[] { "Custom" });
		public override int GetAttributeIndex(string attributeName)
		{
			int index;
			// The only local name, "Custom", sits at table index 0 and maps to attribute index 3,
			// one past the Stroke attribute at 2; unknown names go to the base lookup.
			index = ExtendedStroke.AttributeNames.IndexOf(attributeName);
			if (index >= 0)
			{	
				return index + 3;
			}
			return base.GetAttributeIndex(attributeName);
		}

		public override string GetAttributeName(int attributeIndex)
		{
			// Only index 3 is answered here; index 2, for example, falls through to Stroke, which
			// names it.
			if (attributeIndex >= 3 && attributeIndex < 4)
			{
				return ExtendedStroke.AttributeNames.GetName(attributeIndex - 3);
			}
			return base.GetAttributeName(attributeIndex);
		}

		public override int GetAttributeCount()
		{
			// Three base attributes plus the extra point.
			return 4;
		}

		public override bool SetAttribute(int attributeIndex, AttributeReader attributeValue)
		{
			ExtendedStrokeAttribute enum1 = (ExtendedStrokeAttribute)attributeIndex;
			switch (enum1)
			{
				case ExtendedStrokeAttribute.ExtraPoint: 
				{
					this.SetExtraPoint(Vector22.Read(attributeValue));
					return true;
				}
			}
			return base.SetAttribute(attributeIndex, attributeValue);
		}

		public override bool GetAttribute(int attributeIndex, AttributeWriter attributeValue)
		{
			ExtendedStrokeAttribute enum1 = (ExtendedStrokeAttribute)attributeIndex;
			switch (enum1)
			{
				case ExtendedStrokeAttribute.ExtraPoint: 
				{
					Vector22.Write(attributeValue, this.ExtraPoint);
					return true;
				}
			}
			return base.GetAttribute(attributeIndex, attributeValue);
		}

		public override bool IsDefaultAttribute(int attributeIndex)
		{
			ExtendedStrokeAttribute enum1 = (ExtendedStrokeAttribute)attributeIndex;
			switch (enum1)
			{
				case ExtendedStrokeAttribute.ExtraPoint: 
				{
					// A zero extra point counts as default, matching the field's initial value.
					return (this.ExtraPoint == Vector22.Zero);
				}
			}
			return base.IsDefaultAttribute(attributeIndex);
		}

		public void Assign(Vector22 inVertex, Color2 inColor, Vector22 inUV, Vector22 inCustom)
		{
			this.Coordinates = inVertex;
			this.Style = inColor;
			this.EndPoint = inUV;
			this.ExtraPoint = inCustom;
		}

		public void Assign(float inVertexX, float inVertexY, Color2 inColor, float inUVX, float inUVY, float inCustomX, float inCustomY)
		{
			this.Coordinates.X = inVertexX;
			this.Coordinates.Y = inVertexY;
			this.Style = inColor;
			this.EndPoint.X = inUVX;
			this.EndPoint.Y = inUVY;
            this.ExtraPoint.X = inCustomX;
            this.ExtraPoint.Y = inCustomY;
		}

		/// <summary>
		/// Reading the field means a null argument throws NullReferenceException.
		/// </summary>
		public static implicit operator Vector22 (ExtendedStroke theGridVertexUV)
		{
			return theGridVertexUV.Coordinates;
		}

		public static implicit operator Color2(ExtendedStroke theGridVertexUV)
		{
			return theGridVertexUV.Style;
		}

		public static bool operator ==(ExtendedStroke theLeft, ExtendedStroke theRight)
		{
			if (System.Object.ReferenceEquals(theLeft, theRight))
				return true;
			if (System.Object.ReferenceEquals(theLeft, null) || System.Object.ReferenceEquals(theRight, null))
				return false;
            
            // Reference checks come first, so two nulls compare equal and a single null does not;
            // otherwise all four fields must match.
            return theLeft.Coordinates == theRight.Coordinates
                && theLeft.Style == theRight.Style 
                && theLeft.EndPoint == theRight.EndPoint
                && theLeft.ExtraPoint == theRight.ExtraPoint;
		}

		public static bool operator !=(ExtendedStroke theLeft, ExtendedStroke theRight)
        {
            if (System.Object.ReferenceEquals(theLeft, theRight))
                return false;
			if (System.Object.ReferenceEquals(theLeft, null) || System.Object.ReferenceEquals(theRight, null))
				return true;
            
            // Mirrors ==, so for any pair exactly one of the two operators returns true.
            return theLeft.Coordinates != theRight.Coordinates 
                || theLeft.Style != theRight.Style 
                || theLeft.EndPoint != theRight.EndPoint
                || theLeft.ExtraPoint != theRight.ExtraPoint;
		}
	}
}
