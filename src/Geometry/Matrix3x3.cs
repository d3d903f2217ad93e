/*
 * Holds a 3x3 float matrix for 2D affine transforms in nine public fields, where the first digit
 * of each name is the row and the second the column, and the third column carries translation. The
 * Set methods and the static Make methods overwrite a matrix with a pure translation, rotation,
 * scale, identity or zero. Translate, Rotate, RotateBack and Scale instead premultiply the current
 * matrix in place and return it for chaining. Multiply, Determinant and TryInvert do the
 * arithmetic. The indexers, text form, attribute serialization and equality all walk the fields in
 * the same M11 to M33 order, and ToString with the parsers, and WriteTo with ReadFrom, depend on
 * that shared order to round-trip.
 */
namespace Geometry
{
    using Components;
    using Serialization;
    using System;
    using System.Globalization;

    public class Matrix3x3 : ITextParsable, Matrix2, IResettable, IPersistable
    {
        /// <summary>
        /// Row-and-column fields. M13 and M23 hold the translation. M31, M32 and M33 form the
        /// bottom row, which stays 0, 0, 1 for every matrix built by the identity, translation,
        /// rotation or scale setters.
        /// </summary>
        public float M11;

        public float M12;

        public float M13;

        public float M21;

        public float M22;

        public float M23;

        public float M31;

        public float M32;

        public float M33;

        /// <summary>
        /// Built once by the static constructor with 1 on the diagonal and 0 elsewhere. Readonly
        /// fixes only the reference, not the fields of the object it points to.
        /// </summary>
        public static readonly Matrix2 Identity;

        public Matrix3x3()
        {
        }

        /// <summary>
        /// True gives the identity. False leaves every field at the default 0, the same as the
        /// parameterless constructor.
        /// </summary>
        public Matrix3x3(bool flag)
        {
            if(flag)
            {
                M11 = M22 = M33 = 1f;
            }
        }

        /// <summary>
        /// These are explicit interface implementations because a class cannot declare a property
        /// with the same name as one of its fields. Code that holds the matrix as a Matrix2 reads
        /// the fields through these getters.
        /// </summary>
        float Matrix2.M11
        {
            get
            {
                return M11;
            }
        }

        float Matrix2.M12
        {
            get
            {
                return M12;
            }
        }

        float Matrix2.M13
        {
            get
            {
                return M13;
            }
        }

        float Matrix2.M21
        {
            get
            {
                return M21;
            }
        }

        float Matrix2.M22
        {
            get
            {
                return M22;
            }
        }

        float Matrix2.M23
        {
            get
            {
                return M23;
            }
        }

        float Matrix2.M31
        {
            get
            {
                return M31;
            }
        }

        float Matrix2.M32
        {
            get
            {
                return M32;
            }
        }

        float Matrix2.M33
        {
            get
            {
                return M33;
            }
        }

        /// <summary>
        /// A flat, row-major index: i = 3 * row + column, counting from zero, so 5 reaches M23. An
        /// index outside 0 to 8 reads 0, and a write to it is silently ignored instead of throwing.
        /// </summary>
        public float this[int i]
        {
            get
            {
                switch(i)
                {
                case 0:
                    return M11;

                case 1:
                    return M12;

                case 2:
                    return M13;

                case 3:
                    return M21;

                case 4:
                    return M22;

                case 5:
                    return M23;

                case 6:
                    return M31;

                case 7:
                    return M32;

                case 8:
                    return M33;

                default:
                    return 0f;
                }
            }
            set
            {
                switch(i)
                {
                case 0:
                    M11 = value;
                    return;

                case 1:
                    M12 = value;
                    return;

                case 2:
                    M13 = value;
                    return;

                case 3:
                    M21 = value;
                    return;

                case 4:
                    M22 = value;
                    return;

                case 5:
                    M23 = value;
                    return;

                case 6:
                    M31 = value;
                    return;

                case 7:
                    M32 = value;
                    return;

                case 8:
                    M33 = value;
                    return;
                }
            }
        }

        /// <summary>
        /// The first argument picks the M1x, M2x or M3x field and the second picks the last digit,
        /// so [1, 2] is M23, the same field as flat index 5. Out-of-range pairs read 0, and writes
        /// to them are ignored.
        /// </summary>
        public float this[int columnId, int rowId]
        {
            get
            {
                switch(columnId)
                {
                case 0:
                    switch(rowId)
                    {
                    case 0:
                        return M11;

                    case 1:
                        return M12;

                    case 2:
                        return M13;
                    }
                    break;

                case 1:
                    switch(rowId)
                    {
                    case 0:
                        return M21;

                    case 1:
                        return M22;

                    case 2:
                        return M23;
                    }
                    break;

                case 2:
                    switch(rowId)
                    {
                    case 0:
                        return M31;

                    case 1:
                        return M32;

                    case 2:
                        return M33;
                    }
                    break;
                }
                return 0f;
            }
            set
            {
                switch(columnId)
                {
                default:
                    break;

                case 0:
                    switch(rowId)
                    {
                    default:
                        break;

                    case 0:
                        M11 = value;
                        break;

                    case 1:
                        M12 = value;
                        break;

                    case 2:
                        M13 = value;
                        break;
                    }
                    break;

                case 1:
                    switch(rowId)
                    {
                    default:
                        break;

                    case 0:
                        M21 = value;
                        break;

                    case 1:
                        M22 = value;
                        break;

                    case 2:
                        M23 = value;
                        break;
                    }
                    break;

                case 2:
                    switch(rowId)
                    {
                    default:
                        break;

                    case 0:
                        M31 = value;
                        break;

                    case 1:
                        M32 = value;
                        break;

                    case 2:
                        M33 = value;
                        break;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Only another Matrix3x3 can compare equal. The work is done by the field-by-field ==
        /// operator below.
        /// </summary>
        public override bool Equals(object obj)
        {
            Matrix3x3 matrix;
            matrix = obj as Matrix3x3;
            return matrix != null && this == matrix;
        }

        public override int GetHashCode()
        {
            // XOR does not depend on position, so matrices holding the same nine values in
            // different places, such as a matrix and its transpose, get the same hash.
            return M11.GetHashCode() ^ M12.GetHashCode() ^ M13.GetHashCode() ^ M21.GetHashCode() ^ M22.GetHashCode() ^ M23.GetHashCode() ^ M31.GetHashCode() ^ M32.GetHashCode() ^ M33.GetHashCode();
        }

        public override string ToString()
        {
            return ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reset yields the all-zero matrix, not the identity.
        /// </summary>
        void IResettable.Reset()
        {
            SetZero();
        }

        public string ToString(IFormatProvider provider)
        {
            // The tenth argument adds a trailing separator, so the identity under the invariant
            // culture prints as 1;0;0;0;1;0;0;0;1; and the parsers drop the resulting empty piece.
            return string.Format(provider, "{0};{1};{2};{3};{4};{5};{6};{7};{8}{9}", M11, M12, M13, M21, M22, M23, M31, M32, M33, ';');
        }

        /// <summary>
        /// Overwrites this instance. On failure, some or all of the fields are left at zero.
        /// </summary>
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
            return ReadFrom(producer, this);
        }

        public Matrix3x3 CopyFrom(Matrix3x3 a)
        {
            M11 = a.M11;
            M12 = a.M12;
            M13 = a.M13;
            M21 = a.M21;
            M22 = a.M22;
            M23 = a.M23;
            M31 = a.M31;
            M32 = a.M32;
            M33 = a.M33;
            return this;
        }

        /// <summary>
        /// Accepts any Matrix2 implementation and reads it through its getters.
        /// </summary>
        public Matrix3x3 CopyFrom(Matrix2 g)
        {
            M11 = g.M11;
            M12 = g.M12;
            M13 = g.M13;
            M21 = g.M21;
            M22 = g.M22;
            M23 = g.M23;
            M31 = g.M31;
            M32 = g.M32;
            M33 = g.M33;
            return this;
        }

        public Matrix3x3 Clone()
        {
            // Starts from a fresh zero matrix and copies into it, so the clone shares no storage
            // with this one.
            return new Matrix3x3().CopyFrom(this);
        }

        public Matrix3x3 SetZero()
        {
            M11 = M12 = M13 = M21 = M22 = M23 = M31 = M32 = M33 = 0f;
            return this;
        }

        public Matrix3x3 SetIdentity()
        {
            M12 = M13 = M21 = M23 = M31 = M32 = 0f;
            M11 = M22 = M33 = 1f;
            return this;
        }

        /// <summary>
        /// With offset (3, 5), M13 becomes 3 and M23 becomes 5. Written as the column (x, y, 1), a
        /// point times this matrix becomes (x + 3, y + 5, 1).
        /// </summary>
        public Matrix3x3 SetTranslation(Vector22 offset)
        {
            M12 = M21 = M31 = M32 = 0f;
            M13 = offset.X;
            M23 = offset.Y;
            M11 = M22 = M33 = 1f;
            return this;
        }

        /// <summary>
        /// Diagonal scale. The bottom-right 1 keeps the translation column inert, so (x, y, 1) maps
        /// to (scale.X * x, scale.Y * y, 1).
        /// </summary>
        public Matrix3x3 SetScale(Vector22 scale)
        {
            M12 = M13 = M21 = M23 = M31 = M32 = 0f;
            M11 = scale.X;
            M22 = scale.Y;
            M33 = 1f;
            return this;
        }

        public Matrix3x3 SetScale(float x, float y)
        {
            M12 = M13 = M21 = M23 = M31 = M32 = 0f;
            M11 = x;
            M22 = y;
            M33 = 1f;
            return this;
        }

        /// <summary>
        /// Builds [[cos, -sin, 0], [sin, cos, 0], [0, 0, 1]]. The angle goes to MathUtil.Sin and
        /// MathUtil.Cos unconverted, and the result is the same layout that MakeRotation writes.
        /// </summary>
        public Matrix3x3 SetRotation(float angle)
        {
            float x;
            float y;
            x = MathUtil.Sin(angle);
            y = MathUtil.Cos(angle);
            M11 = y;
            M12 = 0f - x;
            M13 = 0f;
            M21 = x;
            M22 = y;
            M23 = 0f;
            M31 = 0f;
            M32 = 0f;
            M33 = 1f;
            return this;
        }

        public float Determinant()
        {
            // Six-term cofactor expansion. When the bottom row is 0, 0, 1 it reduces to M11 * M22
            // - M12 * M21, so SetScale(2, 4) gives 8.
            return M11 * M22 * M33 + M21 * M32 * M13 + M12 * M23 * M31 - M13 * M22 * M31 - M21 * M12 * M33 - M11 * M23 * M32;
        }

        public bool TryInvert(Matrix3x3 inverse)
        {
            float num;
            num = Determinant();
            // Only an exact zero is rejected, and in that case inverse is left untouched. A nearly
            // singular matrix still inverts, but to very large entries.
            if(num.Equals(0f))
            {
                return false;
            }
            // The reciprocal is taken once, and each entry below is a cofactor of the transposed
            // position times it. For SetScale(2, 4), the determinant is 8, so M11 = 4 / 8 = 0.5
            // and M22 = 2 / 8 = 0.25.
            num = 1f / num;
            inverse.M11 = (M22 * M33 - M32 * M23) * num;
            inverse.M12 = 0f - (M12 * M33 - M13 * M32) * num;
            inverse.M13 = (M12 * M23 - M13 * M22) * num;
            inverse.M21 = 0f - (M21 * M33 - M23 * M31) * num;
            inverse.M22 = (M11 * M33 - M13 * M31) * num;
            inverse.M23 = 0f - (M11 * M23 - M13 * M21) * num;
            inverse.M31 = (M21 * M32 - M22 * M31) * num;
            inverse.M32 = 0f - (M11 * M32 - M12 * M31) * num;
            inverse.M33 = (M11 * M22 - M12 * M21) * num;
            return true;
        }

        public Matrix3x3 Translate(Vector22 offset)
        {
            // Adds the offset times the bottom row to rows one and two, which equals
            // translation(offset) times this. The offset is therefore applied after the existing
            // transform. Starting from the identity, Translate(3, 5) leaves M13 = 3 and M23 = 5.
            M11 = M11 + offset.X * M31;
            M21 = M21 + offset.Y * M31;
            M12 = M12 + offset.X * M32;
            M22 = M22 + offset.Y * M32;
            M13 = M13 + offset.X * M33;
            M23 = M23 + offset.Y * M33;
            return this;
        }

        public Matrix3x3 Translate(float x, float y)
        {
            // Same premultiplication as the Vector22 overload, with the offset given as two
            // floats.
            M11 = M11 + x * M31;
            M21 = M21 + y * M31;
            M12 = M12 + x * M32;
            M22 = M22 + y * M32;
            M13 = M13 + x * M33;
            M23 = M23 + y * M33;
            return this;
        }

        public Matrix3x3 Rotate(float angle)
        {
            float x;
            float y;
            float num;
            float num1;
            x = MathUtil.Sin(angle);
            y = MathUtil.Cos(angle);
            // Premultiplies by the rotation layout used by SetRotation, mixing rows one and two
            // one column at a time. The old top value is saved first because it is needed again
            // after it has been overwritten.
            num = M11;
            num1 = M21;
            M11 = y * num - x * num1;
            M21 = x * num + y * num1;
            num = M12;
            num1 = M22;
            M12 = y * num - x * num1;
            M22 = x * num + y * num1;
            num = M13;
            num1 = M23;
            M13 = y * num - x * num1;
            M23 = x * num + y * num1;
            return this;
        }

        public Matrix3x3 RotateBack(float angle)
        {
            float num;
            float x;
            float y;
            float num1;
            float num2;
            // Here the angle is in degrees and is converted before the sine and cosine. The sine
            // is negated, so this premultiplies by the rotation for minus the angle. At 90 degrees
            // the identity becomes approximately [[0, 1], [-1, 0]] in its top-left block.
            num = MathUtil.DegreesToRadians(angle);
            x = 0f - MathUtil.Sin(num);
            y = MathUtil.Cos(num);
            num1 = M11;
            num2 = M21;
            M11 = y * num1 - x * num2;
            M21 = x * num1 + y * num2;
            num1 = M12;
            num2 = M22;
            M12 = y * num1 - x * num2;
            M22 = x * num1 + y * num2;
            num1 = M13;
            num2 = M23;
            M13 = y * num1 - x * num2;
            M23 = x * num1 + y * num2;
            return this;
        }

        public Matrix3x3 Scale(float sx, float sy)
        {
            // Scales rows one and two, which equals scale times this, so an existing translation
            // is scaled too. An offset of (3, 5) followed by Scale(2, 2) becomes (6, 10).
            M11 = sx * M11;
            M21 = sy * M21;
            M12 = sx * M12;
            M22 = sy * M22;
            M13 = sx * M13;
            M23 = sy * M23;
            return this;
        }

        public Matrix3x3 Scale(Vector22 scale)
        {
            M11 = scale.X * M11;
            M21 = scale.Y * M21;
            M12 = scale.X * M12;
            M22 = scale.Y * M22;
            M13 = scale.X * M13;
            M23 = scale.Y * M23;
            return this;
        }

        public static bool operator ==(Matrix3x3 a, Matrix3x3 b)
        {
            // Checks reference identity and null first, then compares field by field with
            // float.Equals. Unlike the float == operator, float.Equals counts NaN as equal to NaN.
            if(ReferenceEquals(a, b))
            {
                return true;
            }
            if(ReferenceEquals(a, null) || ReferenceEquals(b, null))
            {
                return false;
            }
            if(!a.M11.Equals(b.M11))
            {
                return false;
            }
            if(!a.M12.Equals(b.M12))
            {
                return false;
            }
            if(!a.M13.Equals(b.M13))
            {
                return false;
            }
            if(!a.M21.Equals(b.M21))
            {
                return false;
            }
            if(!a.M22.Equals(b.M22))
            {
                return false;
            }
            if(!a.M23.Equals(b.M23))
            {
                return false;
            }
            if(!a.M31.Equals(b.M31))
            {
                return false;
            }
            if(!a.M32.Equals(b.M32))
            {
                return false;
            }
            if(!a.M33.Equals(b.M33))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Compares against any Matrix2 through its getters, so a different implementation with the
        /// same nine values is equal.
        /// </summary>
        public static bool operator ==(Matrix3x3 a, Matrix2 b)
        {
            if(ReferenceEquals(a, b))
            {
                return true;
            }
            if(ReferenceEquals(a, null) || ReferenceEquals(b, null))
            {
                return false;
            }
            if(!a.M11.Equals(b.M11))
            {
                return false;
            }
            if(!a.M12.Equals(b.M12))
            {
                return false;
            }
            if(!a.M13.Equals(b.M13))
            {
                return false;
            }
            if(!a.M21.Equals(b.M21))
            {
                return false;
            }
            if(!a.M22.Equals(b.M22))
            {
                return false;
            }
            if(!a.M23.Equals(b.M23))
            {
                return false;
            }
            if(!a.M31.Equals(b.M31))
            {
                return false;
            }
            if(!a.M32.Equals(b.M32))
            {
                return false;
            }
            if(!a.M33.Equals(b.M33))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Mirrors ==, returning true at the first field that differs.
        /// </summary>
        public static bool operator !=(Matrix3x3 a, Matrix3x3 b)
        {
            if(ReferenceEquals(a, b))
            {
                return false;
            }
            if(ReferenceEquals(a, null) || ReferenceEquals(b, null))
            {
                return true;
            }
            if(!a.M11.Equals(b.M11))
            {
                return true;
            }
            if(!a.M12.Equals(b.M12))
            {
                return true;
            }
            if(!a.M13.Equals(b.M13))
            {
                return true;
            }
            if(!a.M21.Equals(b.M21))
            {
                return true;
            }
            if(!a.M22.Equals(b.M22))
            {
                return true;
            }
            if(!a.M23.Equals(b.M23))
            {
                return true;
            }
            if(!a.M31.Equals(b.M31))
            {
                return true;
            }
            if(!a.M32.Equals(b.M32))
            {
                return true;
            }
            if(!a.M33.Equals(b.M33))
            {
                return true;
            }
            return false;
        }

        public static bool operator !=(Matrix3x3 a, Matrix2 b)
        {
            if(ReferenceEquals(a, b))
            {
                return false;
            }
            if(ReferenceEquals(a, null) || ReferenceEquals(b, null))
            {
                return true;
            }
            if(!a.M11.Equals(b.M11))
            {
                return true;
            }
            if(!a.M12.Equals(b.M12))
            {
                return true;
            }
            if(!a.M13.Equals(b.M13))
            {
                return true;
            }
            if(!a.M21.Equals(b.M21))
            {
                return true;
            }
            if(!a.M22.Equals(b.M22))
            {
                return true;
            }
            if(!a.M23.Equals(b.M23))
            {
                return true;
            }
            if(!a.M31.Equals(b.M31))
            {
                return true;
            }
            if(!a.M32.Equals(b.M32))
            {
                return true;
            }
            if(!a.M33.Equals(b.M33))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stores left times right in a: each entry is row r of left dotted with column c of right.
        /// With left = translation(3, 5) and right = scale(2, 2), a gets M11 = 2 and M13 = 3, so
        /// points are scaled first and then moved.
        /// </summary>
        public static void Multiply(Matrix3x3 a, Matrix3x3 left, Matrix3x3 right)
        {
            a.M11 = left.M11 * right.M11 + left.M12 * right.M21 + left.M13 * right.M31;
            a.M21 = left.M21 * right.M11 + left.M22 * right.M21 + left.M23 * right.M31;
            a.M31 = left.M31 * right.M11 + left.M32 * right.M21 + left.M33 * right.M31;
            a.M12 = left.M11 * right.M12 + left.M12 * right.M22 + left.M13 * right.M32;
            a.M22 = left.M21 * right.M12 + left.M22 * right.M22 + left.M23 * right.M32;
            a.M32 = left.M31 * right.M12 + left.M32 * right.M22 + left.M33 * right.M32;
            a.M13 = left.M11 * right.M13 + left.M12 * right.M23 + left.M13 * right.M33;
            a.M23 = left.M21 * right.M13 + left.M22 * right.M23 + left.M23 * right.M33;
            a.M33 = left.M31 * right.M13 + left.M32 * right.M23 + left.M33 * right.M33;
        }

        /// <summary>
        /// Same product, with left read through any Matrix2 implementation.
        /// </summary>
        public static void Multiply(Matrix3x3 a, Matrix2 left, Matrix3x3 right)
        {
            a.M11 = left.M11 * right.M11 + left.M12 * right.M21 + left.M13 * right.M31;
            a.M21 = left.M21 * right.M11 + left.M22 * right.M21 + left.M23 * right.M31;
            a.M31 = left.M31 * right.M11 + left.M32 * right.M21 + left.M33 * right.M31;
            a.M12 = left.M11 * right.M12 + left.M12 * right.M22 + left.M13 * right.M32;
            a.M22 = left.M21 * right.M12 + left.M22 * right.M22 + left.M23 * right.M32;
            a.M32 = left.M31 * right.M12 + left.M32 * right.M22 + left.M33 * right.M32;
            a.M13 = left.M11 * right.M13 + left.M12 * right.M23 + left.M13 * right.M33;
            a.M23 = left.M21 * right.M13 + left.M22 * right.M23 + left.M23 * right.M33;
            a.M33 = left.M31 * right.M13 + left.M32 * right.M23 + left.M33 * right.M33;
        }

        /// <summary>
        /// Gives the same result as the by-value overload. The method only reads the offset and
        /// never changes it.
        /// </summary>
        public static void MakeTranslation(Matrix3x3 a, ref Vector22 offset)
        {
            a.SetIdentity();
            a.M13 = offset.X;
            a.M23 = offset.Y;
        }

        public static void MakeTranslation(Matrix3x3 a, Vector22 offset)
        {
            a.SetIdentity();
            a.M13 = offset.X;
            a.M23 = offset.Y;
        }

        public static void MakeTranslation(Matrix3x3 a, float x, float y)
        {
            a.SetIdentity();
            a.M13 = x;
            a.M23 = y;
        }

        /// <summary>
        /// Writes all nine fields itself, so it does not need to start from SetIdentity.
        /// </summary>
        public static void MakeRotation(Matrix3x3 a, float angle)
        {
            float x;
            float y;
            x = MathUtil.Sin(angle);
            y = MathUtil.Cos(angle);
            a.M11 = y;
            a.M12 = 0f - x;
            a.M13 = 0f;
            a.M21 = x;
            a.M22 = y;
            a.M23 = 0f;
            a.M31 = 0f;
            a.M32 = 0f;
            a.M33 = 1f;
        }

        /// <summary>
        /// The angle is converted from degrees. Unlike in RotateBack, the sine keeps its sign, so
        /// the result matches MakeRotation called with DegreesToRadians(angle).
        /// </summary>
        public static void MakeRotationBack(Matrix3x3 a, float angle)
        {
            float num;
            float x;
            float y;
            num = MathUtil.DegreesToRadians(angle);
            x = MathUtil.Sin(num);
            y = MathUtil.Cos(num);
            a.M11 = y;
            a.M12 = 0f - x;
            a.M13 = 0f;
            a.M21 = x;
            a.M22 = y;
            a.M23 = 0f;
            a.M31 = 0f;
            a.M32 = 0f;
            a.M33 = 1f;
        }

        public static void MakeScale(Matrix3x3 a, ref Vector22 scale)
        {
            // Starts from the identity, so the off-diagonal entries and the translation column are
            // cleared before the two scale factors are placed.
            a.SetIdentity();
            a.M11 = scale.X;
            a.M22 = scale.Y;
        }

        public static void MakeScale(Matrix3x3 a, Vector22 scale)
        {
            a.SetIdentity();
            a.M11 = scale.X;
            a.M22 = scale.Y;
        }

        public static void MakeScale(Matrix3x3 a, float x, float y)
        {
            a.SetIdentity();
            a.M11 = x;
            a.M22 = y;
        }

        /// <summary>
        /// Zeroes the matrix first. With fewer than nine pieces it returns false and leaves a zero
        /// matrix, and pieces after the ninth are ignored. When a piece fails to parse,
        /// float.TryParse stores 0 in that field, the earlier fields keep their parsed values, and
        /// the later ones stay zero.
        /// </summary>
        public static bool TryParseInto(string str, IFormatProvider provider, Matrix3x3 matrix)
        {
            string[] array;
            matrix.SetZero();
            // RemoveEmptyEntries drops empty pieces, so repeated or trailing separators do not
            // shift later values into the wrong fields.
            array = str.Split(Separators.Separators2, StringSplitOptions.RemoveEmptyEntries);
            if(array.Length < 9)
            {
                return false;
            }
            if(!float.TryParse(array[0], NumberStyles.Float, provider, out matrix.M11))
            {
                return false;
            }
            if(!float.TryParse(array[1], NumberStyles.Float, provider, out matrix.M12))
            {
                return false;
            }
            if(!float.TryParse(array[2], NumberStyles.Float, provider, out matrix.M13))
            {
                return false;
            }
            if(!float.TryParse(array[3], NumberStyles.Float, provider, out matrix.M21))
            {
                return false;
            }
            if(!float.TryParse(array[4], NumberStyles.Float, provider, out matrix.M22))
            {
                return false;
            }
            if(!float.TryParse(array[5], NumberStyles.Float, provider, out matrix.M23))
            {
                return false;
            }
            if(!float.TryParse(array[6], NumberStyles.Float, provider, out matrix.M31))
            {
                return false;
            }
            if(!float.TryParse(array[7], NumberStyles.Float, provider, out matrix.M32))
            {
                return false;
            }
            if(!float.TryParse(array[8], NumberStyles.Float, provider, out matrix.M33))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fewer than nine pieces throw InvalidCastException. A malformed piece makes float.Parse
        /// throw FormatException. Extra pieces are ignored.
        /// </summary>
        public static Matrix3x3 Parse(string str, IFormatProvider provider)
        {
            string[] array;
            int num;
            Matrix3x3 matrix;
            array = str.Split(Separators.Separators2, StringSplitOptions.RemoveEmptyEntries);
            num = array.Length;
            if(num < 9)
            {
                throw new InvalidCastException(string.Format("Could not convert from string \"{0}\" to an instance of {1}.", str, typeof(Matrix3x3)));
            }
            matrix = new Matrix3x3();
            matrix.M11 = float.Parse(array[0], provider);
            matrix.M12 = float.Parse(array[1], provider);
            matrix.M13 = float.Parse(array[2], provider);
            matrix.M21 = float.Parse(array[3], provider);
            matrix.M22 = float.Parse(array[4], provider);
            matrix.M23 = float.Parse(array[5], provider);
            matrix.M31 = float.Parse(array[6], provider);
            matrix.M32 = float.Parse(array[7], provider);
            matrix.M33 = float.Parse(array[8], provider);
            return matrix;
        }

        /// <summary>
        /// Writes the nine values in row order and stops at the first failed write. Values before
        /// it may already have been written.
        /// </summary>
        public static bool WriteTo(AttributeWriter consumer, Matrix3x3 matrix3x3)
        {
            if(!consumer.Write(matrix3x3.M11))
            {
                return false;
            }
            if(!consumer.Write(matrix3x3.M12))
            {
                return false;
            }
            if(!consumer.Write(matrix3x3.M13))
            {
                return false;
            }
            if(!consumer.Write(matrix3x3.M21))
            {
                return false;
            }
            if(!consumer.Write(matrix3x3.M22))
            {
                return false;
            }
            if(!consumer.Write(matrix3x3.M23))
            {
                return false;
            }
            if(!consumer.Write(matrix3x3.M31))
            {
                return false;
            }
            if(!consumer.Write(matrix3x3.M32))
            {
                return false;
            }
            if(!consumer.Write(matrix3x3.M33))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Must read in the same order that WriteTo writes. On failure, the fields before the
        /// failing read are already replaced, and the fields after it keep their old values.
        /// </summary>
        public static bool ReadFrom(AttributeReader producer, Matrix3x3 matrix3x3)
        {
            if(!producer.Read(out matrix3x3.M11))
            {
                return false;
            }
            if(!producer.Read(out matrix3x3.M12))
            {
                return false;
            }
            if(!producer.Read(out matrix3x3.M13))
            {
                return false;
            }
            if(!producer.Read(out matrix3x3.M21))
            {
                return false;
            }
            if(!producer.Read(out matrix3x3.M22))
            {
                return false;
            }
            if(!producer.Read(out matrix3x3.M23))
            {
                return false;
            }
            if(!producer.Read(out matrix3x3.M31))
            {
                return false;
            }
            if(!producer.Read(out matrix3x3.M32))
            {
                return false;
            }
            if(!producer.Read(out matrix3x3.M33))
            {
                return false;
            }
            return true;
        }

        static Matrix3x3()
        {
            Identity = new Matrix3x3(true);
        }
    }
}
