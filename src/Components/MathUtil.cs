/*
 * Supplies single-precision math helpers. Sine and cosine read from 512-step tables built once in
 * the static constructor and interpolate between neighbouring entries. A square-root and an
 * inverse-square-root estimate each borrow a pooled ValueUnion per call. Small comparisons and
 * integer powers complete the set.
 */
using System;
using Enumerators;

namespace Components
{
	public static class MathUtil
	{
		public const float PI = 3.1415927f;

		public const float TwoPI = 6.2831855f;

		private const int IndexMask = 511;

		private const int TableSize = 512;

		private const float RadiansPerStep = 0.012271847f;

		private const float StepsPerRadian = 81.48733f;

		private static readonly float[] SinTable;

		private static readonly float[] CosTable;

		private static readonly ObjectPool<ValueUnion> UnionPool;

		static MathUtil()
		{
			bq.Bootstrap.pbr();
			// The slots past TableSize keep SinTable[num + 1] in range when num is 511 after
			// masking.
			MathUtil.SinTable = new float[TableSize + 2];
			MathUtil.CosTable = new float[TableSize + 2];
			MathUtil.UnionPool = new ObjectPool<ValueUnion>();
			for (int i = 0; i < MathUtil.CosTable.Length; i++)
			{
				double angle = 2.0 * System.Math.PI * i / TableSize;
				MathUtil.SinTable[i] = (float)System.Math.Sin(angle);
				MathUtil.CosTable[i] = (float)System.Math.Cos(angle);
			}
		}

		public static float Sin(float theRadians)
		{
			// The literals equal StepsPerRadian and RadiansPerStep. The cast truncates toward
			// zero, so 1.0 gives step 81 with a fraction of about 0.49, and -1.0 gives step -81
			// with a fraction of about -0.49.
			int num = (int)(81.48733f * theRadians);
			float num2 = (theRadians - (float)num * 0.012271847f) * 81.48733f;
			if (num < 0)
			{
				int num3 = -num;
				// A negative step wraps to its positive equivalent, so -81 becomes 431.
				num = (512 - num3 & 511);
			}
			else
			{
				// Masking with IndexMask wraps whole turns, so step 593 reads entry 81.
				num &= 511;
			}
			return EasingMath.Lerp(MathUtil.SinTable[num], MathUtil.SinTable[num + 1], num2);
		}

		public static float Cos(float theRadians)
		{
			int num = (int)(81.48733f * theRadians);
			float num2 = (theRadians - (float)num * 0.012271847f) * 81.48733f;
			if (num < 0)
			{
				int num3 = -num;
				num = (512 - num3 & 511);
			}
			else
			{
				num &= 511;
			}
			return EasingMath.Lerp(MathUtil.CosTable[num], MathUtil.CosTable[num + 1], num2);
		}

		public static float DegreesToRadians(float theDegrees)
		{
			return theDegrees * 0.017453292f;
		}

		public static float RadiansToDegrees(float theRadians)
		{
			return theRadians * 57.29578f;
		}

		public static float SqrtFast(float value)
		{
			// Each call takes one union from the pool and returns it before leaving.
			ValueUnion union = MathUtil.UnionPool.Take();
			union.SingleValue = value;
			union.Int32Value = 1597463007 - (union.Int32Value >> 1);
			// The bracketed factor is one Newton step y(1.5 - 0.5xy²) toward 1/sqrt(x).
			// Multiplying by value turns that into sqrt(value).
			float result = value * union.SingleValue * (1.5f - 0.5f * value * union.SingleValue * union.SingleValue);
			MathUtil.UnionPool.Return(union);
			return result;
		}

		public static float InvSqrtFastAlt(float value)
		{
			ValueUnion union = MathUtil.UnionPool.Take();
			union.SingleValue = value;
			union.Int32Value = 1597463007 - (union.Int32Value >> 1);
			// Same estimate and Newton step as SqrtFast, without the final multiply, giving
			// 1/sqrt(value).
			float result = union.SingleValue * (1.5f - 0.5f * value * union.SingleValue * union.SingleValue);
			MathUtil.UnionPool.Return(union);
			return result;
		}

		public static Distance Max(Distance value1, Distance value2)
		{
			// Ties return value1, here and in Min.
			if (!(value1 < value2))
			{
				return value1;
			}
			return value2;
		}

		public static Distance Min(Distance value1, Distance value2)
		{
			if (!(value1 > value2))
			{
				return value1;
			}
			return value2;
		}

		public static int Pow(int theBase, uint thePower)
		{
			int num = 1;
			// A power of 0 returns 1. Products wrap on overflow in an unchecked build.
			for (uint num2 = 0U; num2 < thePower; num2 += 1U)
			{
				num *= theBase;
			}
			return num;
		}

		public static long Pow(long theBase, uint thePower)
		{
			long num = 1L;
			for (uint num2 = 0U; num2 < thePower; num2 += 1U)
			{
				num *= theBase;
			}
			return num;
		}

		public static bool Approximately(float theFirst, float theSecond, float theThreshold)
		{
			// Both ends are inclusive, and a negative threshold makes the result false.
			return theFirst <= theSecond + theThreshold && theFirst >= theSecond - theThreshold;
		}
	}
}
