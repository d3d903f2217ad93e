/*
 * Mutable, resettable position that keeps an integer pixel position and a separate float exact
 * position side by side. Only the pixel pair takes part in Translate, in the implicit conversions
 * to Point and Vector22, and in matrix transforms. The exact pair is copied, interpolated,
 * compared, formatted and reset along with it. Instances are shared by reference, so Lerp and
 * Transform write into a result object supplied by the caller instead of allocating one.
 */
namespace Geometry2 {
    public class PositionState : Components.IResettable
    {
        public int PixelX;
        public int PixelY;
        public float ExactX;
        public float ExactY;

        public PositionState()
        {
        }

        /// <summary>
        /// Goes through the implicit conversion below, so it returns PixelX and PixelY.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public Geometry.Point GetPixelPosition()
        {
            return (Geometry.Point) this;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetPixelPosition(Geometry.Point position)
        {
            PixelX = position.X;
            PixelY = position.Y;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Geometry.Vector22 GetExactPosition()
        {
            return new Geometry.Vector22(ExactX, ExactY);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetExactPosition(Geometry.Vector22 position)
        {
            ExactX = position.X;
            ExactY = position.Y;
        }

        /// <summary>
        /// Delegates to == after an as-cast, so null or any other type gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as PositionState;
            return other != null && other == this;
        }

        public override int GetHashCode()
        {
            return (PixelX & 0xFF) << 24 | (PixelY & 0xFF) << 16 | (ExactX.GetHashCode() & 0xFF) << 8 | (ExactX.GetHashCode() & 0xFF);
        }

        public override string ToString()
        {
            return Format(System.Globalization.CultureInfo.InvariantCulture);
        }

        public string Format(System.IFormatProvider provider)
        {
            return string.Format(provider, db.StringTable.Get(41858), PixelX, PixelY, ExactX, ExactY);
        }

        public void Translate(int dx, int dy)
        {
            PixelX += dx;
            PixelY += dy;
        }

        public void Translate(Geometry.Point offset)
        {
            PixelX += offset.X;
            PixelY += offset.Y;
        }

        public void CopyFrom(PositionState other)
        {
            PixelX = other.PixelX;
            PixelY = other.PixelY;
            ExactX = other.ExactX;
            ExactY = other.ExactY;
        }

        /// <summary>
        /// Zeroes all four fields so the instance can be reused through Components.IResettable.
        /// </summary>
        public void Reset()
        {
            PixelX = 0;
            PixelY = 0;
            ExactX = 0;
            ExactY = 0;
        }

        /// <summary>
        /// Each field reads only its own counterparts in from and to, so result may be the same
        /// object as either of them. Pixel steps truncate toward zero: from 0 to 10 at 0.25 gives
        /// 2, where the exact pair would give 2.5.
        /// </summary>
        public static PositionState Lerp(PositionState result, PositionState from, PositionState to, float amount)
        {
            result.PixelX = from.PixelX + (int) ((to.PixelX - from.PixelX) * amount);
            result.PixelY = from.PixelY + (int) ((to.PixelY - from.PixelY) * amount);
            result.ExactX = from.ExactX + (to.ExactX - from.ExactX) * amount;
            result.ExactY = from.ExactY + (to.ExactY - from.ExactY) * amount;
            return result;
        }

        public static implicit operator Geometry.Point(PositionState state)
        {
            return new Geometry.Point(state.PixelX, state.PixelY);
        }

        /// <summary>
        /// Builds the vector from the pixel fields, not from ExactX and ExactY.
        /// </summary>
        public static implicit operator Geometry.Vector22(PositionState state)
        {
            return new Geometry.Vector22(state.PixelX, state.PixelY);
        }

        /// <summary>
        /// The same reference, including two nulls, is equal, and a single null is unequal.
        /// Otherwise all four fields must match, with the floats compared by float.Equals.
        /// </summary>
        public static bool operator ==(PositionState left, PositionState right)
        {
            if (ReferenceEquals(left, right))
            {
                return true;
            }

            if (ReferenceEquals(left, null) || ReferenceEquals(right, null))
            {
                return false;
            }

            return left.PixelX == right.PixelX && left.PixelY == right.PixelY && left.ExactX.Equals(right.ExactX) && left.ExactY.Equals(right.ExactY);
        }

        public static bool operator !=(PositionState left, PositionState right)
        {
            if (ReferenceEquals(left, right))
            {
                return false;
            }

            if (ReferenceEquals(left, null) || ReferenceEquals(right, null))
            {
                return true;
            }

            return left.PixelX != right.PixelX || left.PixelY != right.PixelY || !left.ExactX.Equals(right.ExactX) || !left.ExactY.Equals(right.ExactY);
        }

        /// <summary>
        /// Transforms only the pixel pair and copies the exact pair from source. result must not be
        /// the same object as source, because PixelY is computed from source.PixelX after PixelX
        /// has already been written.
        /// </summary>
        public static void Transform(PositionState result, Geometry.Matrix2 matrix, PositionState source)
        {
            result.PixelX = (int) (matrix.M11 * source.PixelX + matrix.M12 * source.PixelY + matrix.M13);
            result.PixelY = (int) (matrix.M21 * source.PixelX + matrix.M22 * source.PixelY + matrix.M23);
            result.ExactX = source.ExactX;
            result.ExactY = source.ExactY;
        }

        /// <summary>
        /// Leaves the ExactX and ExactY of result as they were.
        /// </summary>
        public static void Transform(PositionState result, Geometry.Matrix2 matrix, Geometry.Point point)
        {
            result.PixelX = (int) (matrix.M11 * point.X + matrix.M12 * point.Y + matrix.M13);
            result.PixelY = (int) (matrix.M21 * point.X + matrix.M22 * point.Y + matrix.M23);
        }
    }
}
