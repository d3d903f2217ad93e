/*
 * Holds the animatable look of a cell: a position vector, a uniform scale, a rotation kept in
 * radians and a Color2 anchor, all as a keyframe that can be blended. Lerp fills this instance
 * from a from and a to style at fraction t, so one CellStyle can act as the output of an animation
 * step. The four values reach serialization through attribute indices placed after the base
 * keyframe's attributes, and IsDefaultAttribute reports whether each still equals its default.
 * Copy and Clone duplicate the four fields and then defer to the keyframe base for its own state.
 */
using Animation;
using Components;
using Core2;
using Data2;
using Geometry;
using Serialization;
using db;

namespace CellGrid
{
    /// <summary>
    /// Animatable cell keyframe holding position, scale, angle in radians and anchor, all of which
    /// can be interpolated.
    /// </summary>
    public class CellStyle : Keyframe
    {
        protected Vector22 position;
        protected float scale;
        protected float angleRadians;
        protected Color2 anchor;
        /// <summary>
        /// An entry's position in this table plus 6 is the attribute index that the switches below
        /// receive.
        /// </summary>
        static readonly AttributeNameTable attributeNames = new AttributeNameTable(new string[] { StringTable.pae(79950), StringTable.pae(79970), StringTable.pae(79984), StringTable.pae(79998) });

        /// <summary>
        /// The defaults are scale 1, a white anchor and no rotation; angleRadians is left at the
        /// float default of 0.
        /// </summary>
        public CellStyle()
        {
            position = (Vector22)Point.Zero;
            scale = 1f;
            anchor = Color2.White;
        }

        public Vector22 GetPosition()
        {
            return position;
        }

        public void SetPosition(Vector22 value)
        {
            position = value;
        }

        public float GetScale()
        {
            return scale;
        }

        public void SetScale(float value)
        {
            scale = value;
        }

        public float GetAngleRadians()
        {
            return angleRadians;
        }

        public void SetAngleRadians(float value)
        {
            angleRadians = value;
        }

        public float GetAngleDegrees()
        {
            // Example: π/2 radians gives 90 degrees.
            return angleRadians * 180f / 3.1415927f;
        }

        /// <summary>
        /// Example: 180 degrees stores about 3.1415927 radians, and reading the value back through
        /// GetAngleDegrees can differ from the input by float rounding.
        /// </summary>
        public void SetAngleDegrees(float value)
        {
            angleRadians = value * 3.1415927f / 180f;
        }

        public Color2 GetAnchor()
        {
            return anchor;
        }

        public void SetAnchor(Color2 value)
        {
            anchor = value;
        }

        public override void Expose()
        {
            base.Expose();
            // The reset position is Vector22.Zero, while the constructor uses Point.Zero;
            // IsDefaultAttribute compares against Zero.
            position = Vector22.Zero;
            scale = 1f;
            angleRadians = 0f;
            anchor = Color2.White;
        }

        /// <summary>
        /// If the argument is not a CellStyle, the field copy is skipped and only the base state is
        /// copied.
        /// </summary>
        public override ICopyable Copy(ICopyable arg)
        {
            CellStyle v = arg as CellStyle;
            if (v != null)
            {
                position = v.position;
                scale = v.scale;
                angleRadians = v.angleRadians;
                anchor = v.anchor;
            }
            // Own fields are copied before the base state.
            return base.Copy(arg);
        }

        /// <summary>
        /// The fresh instance is filled through Copy, so the clone matches both the own fields and
        /// the base state of this one.
        /// </summary>
        public override ICopyable Clone()
        {
            return new CellStyle().Copy(this);
        }

        /// <summary>
        /// t is passed on to the blend helpers without clamping here. If either keyframe is not a
        /// CellStyle, the own fields stay unchanged and only the base blends. For a linear blend,
        /// scales 1 and 3 at t = 0.5 give 2.
        /// </summary>
        public override bool Lerp(Keyframe from, Keyframe to, float t)
        {
            CellStyle a = from as CellStyle;
            CellStyle b = to as CellStyle;
            if (a != null && b != null)
            {
                SetPosition(Vector22.Lerp(a.position, b.position, t));
                SetScale(EasingMath.Lerp(a.scale, b.scale, t));
                // The angle is blended as a plain number in radians, so it does not wrap around
                // the circle: going from 0.1 to 6.2 passes through π instead of taking the short
                // way.
                SetAngleRadians(EasingMath.Lerp(a.angleRadians, b.angleRadians, t));
                // The anchor is blended in place into the field through ref arguments.
                Color2.Lerp(out anchor, ref a.anchor, ref b.anchor, t);
            }
            return base.Lerp(from, to, t);
        }

        /// <summary>
        /// A name not in the table is passed to the base, which resolves the first six indices.
        /// </summary>
        public override int GetAttributeIndex(string attributeName)
        {
            int index = attributeNames.IndexOf(attributeName);
            if (index >= 0)
            {
                // Own attributes take indices 6–9, after the base's six.
                return index + 6;
            }
            return base.GetAttributeIndex(attributeName);
        }

        /// <summary>
        /// Indices 6 to 9 map back to table entries 0 to 3; any other index, including values past
        /// 9, is answered by the base.
        /// </summary>
        public override string GetAttributeName(int attributeIndex)
        {
            if (attributeIndex >= 6 && attributeIndex < 10)
            {
                return attributeNames.GetName(attributeIndex - 6);
            }
            return base.GetAttributeName(attributeIndex);
        }

        /// <summary>
        /// Ten in total: the six from the base plus the four defined here.
        /// </summary>
        public override int GetAttributeCount()
        {
            return 10;
        }

        /// <summary>
        /// Returns true once one of the four own attributes has been read; any other index goes to
        /// the base, and the base's result is returned.
        /// </summary>
        public override bool SetAttribute(int index, AttributeReader content)
        {
            switch ((CellStyleAttribute)index)
            {
                case CellStyleAttribute.Position:
                    position = Vector22.Read(content);
                    return true;
                case CellStyleAttribute.Scale:
                    scale = ReaderExtensions.ReadSingle(content);
                    return true;
                case CellStyleAttribute.Angle:
                    // The angle is stored in radians, and the degree accessors convert from that.
                    angleRadians = ReaderExtensions.ReadSingle(content);
                    return true;
                case CellStyleAttribute.Anchor:
                    anchor = ReaderExtensions.ReadAkvValue(content);
                    return true;
            }
            return base.SetAttribute(index, content);
        }

        /// <summary>
        /// Mirrors SetAttribute, writing each own attribute in the same form in which it is read.
        /// </summary>
        public override bool GetAttribute(int index, AttributeWriter writeTo)
        {
            switch ((CellStyleAttribute)index)
            {
                case CellStyleAttribute.Position:
                    Vector22.Write(writeTo, position);
                    return true;
                case CellStyleAttribute.Scale:
                    writeTo.Write(scale);
                    return true;
                case CellStyleAttribute.Angle:
                    writeTo.Write(angleRadians);
                    return true;
                case CellStyleAttribute.Anchor:
                    writeTo.Write(anchor);
                    return true;
            }
            return base.GetAttribute(index, writeTo);
        }

        /// <summary>
        /// Scale and angle are compared with float Equals, so any nonzero difference, even rounding
        /// left over from a blend, counts as non-default.
        /// </summary>
        public override bool IsDefaultAttribute(int index)
        {
            switch ((CellStyleAttribute)index)
            {
                case CellStyleAttribute.Position:
                    return position == Vector22.Zero;
                case CellStyleAttribute.Scale:
                    return scale.Equals(1f);
                case CellStyleAttribute.Angle:
                    return angleRadians.Equals(0f);
                case CellStyleAttribute.Anchor:
                    return anchor == Color2.White;
            }
            return base.IsDefaultAttribute(index);
        }
    }
}
