/*
 * Finds the 3 by 3 matrix that maps three source points onto three target points, solving each of
 * its rows by Cramer's rule. ComputeAffine builds one system whose rows are a source point's x, y
 * and 1, then solves it three times: against the target x values, the target y values, and all
 * ones. Scratch matrices come from a small pool and go back on every exit path. False is returned,
 * with result left at identity, when fewer than three points are given or the three source points
 * are collinear.
 */
using System;
using Geometry;
using Animation;
using Data2;
using Enumerators;

namespace Geometry
{
    public static class AffineSolver
    {
        private static readonly ObjectPool<Matrix3x3> MatrixPool = new ObjectPool<Matrix3x3>(2);

        public static Matrix3x3 RentMatrix()
        {
            return AffineSolver.MatrixPool.Take();
        }

        public static void ReturnMatrix(Matrix3x3 matrix)
        {
            AffineSolver.MatrixPool.Return(matrix);
        }

		public static bool SolveCoefficients(float[] result, Matrix3x3 matrix, float[] column)
        {
            float determinant = matrix.Determinant();
            // Only an exact zero determinant is rejected; every solve below divides by it.
            if (determinant.Equals(0f))
            {
                return false;
            }

            Matrix3x3 work = RentMatrix()
                .CopyFrom(matrix);

            // Cramer's rule: replacing column i with the right-hand side and dividing the new
            // determinant by the original one gives unknown i.
            work.M11 = column[0];
            work.M21 = column[1];
            work.M31 = column[2];

            result[0] = work.Determinant() / determinant;

            work.CopyFrom(matrix);

            work.M12 = column[0];
            work.M22 = column[1];
            work.M32 = column[2];

            result[1] = work.Determinant() / determinant;

            work.CopyFrom(matrix);

            work.M13 = column[0];
            work.M23 = column[1];
            work.M33 = column[2];

            result[2] = work.Determinant() / determinant;

            AffineSolver.ReturnMatrix(work);

            return true;
        }


        public static bool ComputeAffine(Matrix3x3 result, Vector22[] source, Vector22[] target)
        {
            result.SetIdentity();

            if (source.Length >= 3 && target.Length >= 3)
            {
                // Two pooled matrices are in use at once: this system and the scratch copy inside
                // SolveCoefficients.
                Matrix3x3 system = AffineSolver.RentMatrix();

                system.M11 = source[0].X;
                system.M12 = source[0].Y;
                system.M13 = 1f;

                system.M21 = source[1].X;
                system.M22 = source[1].Y;
                system.M23 = 1f;

                system.M31 = source[2].X;
                system.M32 = source[2].Y;
                system.M33 = 1f;

                float[] column = new float[3];

                // For example, sources (0,0), (1,0), (0,1) and targets (2,3), (3,3), (2,4) give x
                // coefficients 1, 0, 2, so target x = source x + 2.
                column[0] = target[0].X;
                column[1] = target[1].X;
                column[2] = target[2].X;

                float[] coefficients = new float[3];
                if (!AffineSolver.SolveCoefficients(coefficients, system, column))
                {
                    AffineSolver.ReturnMatrix(system);

                    return false;
                }

                result.M11 = coefficients[0];
                result.M12 = coefficients[1];
                result.M13 = coefficients[2];

                column[0] = target[0].Y;
                column[1] = target[1].Y;
                column[2] = target[2].Y;

                if (!AffineSolver.SolveCoefficients(coefficients, system, column))
                {
                    AffineSolver.ReturnMatrix(system);

                    return false;
                }

                result.M21 = coefficients[0];
                result.M22 = coefficients[1];
                result.M23 = coefficients[2];

                // Because the system's third column is all ones, solving against ones yields 0, 0,
                // 1 up to rounding, which gives the usual affine bottom row.
                column[0] = 1f;
                column[1] = 1f;
                column[2] = 1f;

                if (!AffineSolver.SolveCoefficients(coefficients, system, column))
                {
                    AffineSolver.ReturnMatrix(system);

                    return false;
                }

                result.M31 = coefficients[0];
                result.M32 = coefficients[1];
                result.M33 = coefficients[2];

                AffineSolver.ReturnMatrix(system);

                return true;
            }

            return false;
        }
    }

}
