namespace Geometry
{
    /// <summary>
    /// Read-only view of a 3x3 matrix stored row by row; M13 and M23 hold the translation.
    /// Matrix3x3 implements it, and Matrix3x3.Identity is handed out through it.
    /// </summary>
    public interface Matrix2
    {
        float M11 { get; }
        float M12 { get; }
        float M13 { get; }
        float M21 { get; }
        float M22 { get; }
        float M23 { get; }
        float M31 { get; }
        float M32 { get; }
        float M33 { get; }

        // Writes the inverse into the given matrix; false when there is none.
        bool TryInvert(Matrix3x3 inverse);
    }
}
