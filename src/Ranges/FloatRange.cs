/*
 * Value type for a float interval with public min and max ends. It provides containment, overlap
 * and intersection tests, per-end interpolation, text conversion in the form "min; max", and
 * binary reading and writing of the two floats in that order. Nothing keeps min at or below max;
 * Normalize swaps the ends on request. The tests treat an inverted or zero-length range as
 * containing nothing.
 */
using System;
using System.Globalization;
using Components;
using Serialization;

namespace Ranges
{
	public struct FloatRange:ITextParsable, IPersistable
	{
		public float min;
		public float max;
		public static readonly FloatRange Empty;
		public static readonly FloatRange Unit;
		/// <summary>
		/// Empty is (0, 0) and Unit is (0, 1).
		/// </summary>
		static FloatRange()
		{
			Empty = new FloatRange(0f, 0f);
			Unit = new FloatRange(0f, 1f);
		}
		public FloatRange(FloatRange other)
		{
			min = other.GetMin();
			max = other.GetMax();
		}
		public FloatRange(float minValue, float maxValue)
		{
			min = minValue;
			max = maxValue;
		}
		public float GetMin()
		{
			return min;
		}
		public void SetMin(float value)
		{
			min = value;
		}
		public float GetMax()
		{
			return max;
		}
		public void SetMax(float value)
		{
			max = value;
		}
		public float Length
		{
			get
			{
				return max - min;
			}
		}
		/// <summary>
		/// Zero length counts as empty, so (5, 5) does not contain even 5; IsCollapsed applies the
		/// same test.
		/// </summary>
		public bool IsEmpty()
		{
			return min==max;
		}
		public bool IsCollapsed()
		{
			return min==max;
		}
		public override bool Equals(object other)
		{
			// Each end is compared with float.Equals, so NaN ends compare equal to NaN.
			return (other is FloatRange) && this==(FloatRange)other;
		}
		public override int GetHashCode()
		{
			// XOR of the end hashes, so (1, 2) and (2, 1) share a hash and every (x, x) hashes to
			// 0.
			return min.GetHashCode()^max.GetHashCode();
		}
		public override string ToString()
		{
			return ToString(CultureInfo.InvariantCulture);
		}
		public string ToString(IFormatProvider provider)
		{
			// Unit formats as "0; 1" under the invariant culture.
			return string.Format(provider, "{0}{1} {2}", new object[]{min, ';', max});
		}
		public bool TryParse(string s, IFormatProvider provider)
		{
			// Parses into this struct in place.
			return FloatRange.TryParse(s, provider, out this);
		}
		public bool Serialize(AttributeWriter writer)
		{
			return Write(writer, this);
		}
		public bool Deserialize(AttributeReader reader)
		{
			return Read(reader, out this);
		}
		public void SetBounds(float minValue, float maxValue)
		{
			min = minValue;
			max = maxValue;
		}
		public object CloneBoxed()
		{
			return new FloatRange(this);
		}
		public void Normalize()
		{
			if (min <= max)
			{
				return;
			}
			float temp = max;
			max = min;
			min = temp;
		}
		public bool Contains(float s)
		{
			if (IsEmpty())
			{
				return false;
			}
			// Both ends are inclusive; when min is above max no value passes.
			return GetMin() <= s && s <= GetMax();
		}
		public bool Overlaps(FloatRange range)
		{
			// Overlap holds when either range contains an end of the other; (0, 5) and (5, 9)
			// overlap because 5 lies in both.
			if (this.Contains(range.GetMin()))
			{
				return true;
			}
			if (this.Contains(range.GetMax()))
			{
				return true;
			}
			if (range.Contains(GetMin()))
			{
				return true;
			}
			if (range.Contains(GetMax()))
			{
				return true;
			}
			return false;
		}
		public FloatRange Intersect(FloatRange range)
		{
			FloatRange defaultRange = new FloatRange(0f, 0f);
			if (!this.Overlaps(range))
			{
				// Disjoint ranges give (0, 0), which equals Empty.
				return defaultRange;
			}
			FloatRange ret = this;
			// Narrows a copy of this range. With (0, 10) and (5, 20), min becomes 5; 20 lies
			// outside (5, 10), so the result is (5, 10).
			if (ret.Contains(range.GetMin()))
			{
				ret.SetMin(range.GetMin());
			}
			if (ret.Contains(range.GetMax()))
			{
				ret.SetMax(range.GetMax());
			}
			return ret;
		}
		public static bool operator==(FloatRange lhs, FloatRange rhs)
		{
			return lhs.min.Equals(rhs.min)&&lhs.max.Equals(rhs.max);
		}
		public static bool operator!=(FloatRange lhs, FloatRange rhs)
		{
			return !lhs.min.Equals(rhs.min)||!lhs.max.Equals(rhs.max);
		}
		public static FloatRange Lerp(FloatRange a, FloatRange b, float t)
		{
			FloatRange ret = new FloatRange(0f, 0f);
			ret.min = EasingMath.Lerp(a.GetMin(), b.GetMin(), t);
			ret.max = EasingMath.Lerp(a.GetMax(), b.GetMax(), t);
			return ret;
		}
		public static bool TryParse(string s, IFormatProvider provider, out FloatRange result)
		{
			// Reset to Empty first. A bad first number leaves (0, 0); a bad second number leaves
			// the parsed min with max 0, because float.TryParse writes 0 on failure.
			result = Empty;
			// Any parts after the second are ignored.
			string[] parts = s.Split(Separators.Separators2, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length < 2)
			{
				return false;
			}
			if (!float.TryParse(parts[0], NumberStyles.Float, provider, out result.min))
			{
				return false;
			}
			if (!float.TryParse(parts[1], NumberStyles.Float, provider, out result.max))
			{
				return false;
			}
			return true;
		}
		public static FloatRange Parse(string s, IFormatProvider provider)
		{
			string[] parts = s.Split(Separators.Separators2, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length < 2)
			{
				// Fewer than two parts throws InvalidCastException; a malformed number throws from
				// float.Parse instead.
				throw new InvalidCastException(string.Format("{0} cannot cast to {1}", s, typeof(FloatRange)));
			}
			FloatRange ret;
			ret.min = float.Parse(parts[0], NumberStyles.Float, provider);
			ret.max = float.Parse(parts[1], NumberStyles.Float, provider);
			return ret;
		}
		/// <summary>
		/// Writes min and then max, the order Read reads them back in.
		/// </summary>
		public static bool Write(AttributeWriter writer, FloatRange value)
		{
			if (!writer.Write(value.min))
			{
				return false;
			}
			if (!writer.Write(value.max))
			{
				return false;
			}
			return true;
		}
		public static bool Read(AttributeReader reader, out FloatRange value)
		{
			if (!reader.Read(out value.min))
			{
				// Any failed read resets the whole value to (0, 0).
				value = default(FloatRange);
				return false;
			}
			if (!reader.Read(out value.max))
			{
				value = default(FloatRange);
				return false;
			}
			return true;
		}
		public static FloatRange Read(AttributeReader reader)
		{
			FloatRange rid;
			// The success flag is dropped, so a failed read returns (0, 0) with no signal.
			Read(reader, out rid);
			return rid;
		}
	}
	
}
