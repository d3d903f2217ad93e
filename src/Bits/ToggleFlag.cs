/*
 * Stores a base boolean and an inversion bit whose XOR is the effective value, so the effective
 * value can be flipped without losing the base.
 */
namespace Bits
{
	public struct ToggleFlag
	{
		public ToggleFlag(bool isBase)
		{
			bq.Bootstrap.pbr();
			this.baseValue = isBase;
			this.inverted = false;
		}

		public bool GetEffective()
		{
			return this.baseValue ^ this.inverted;
		}

		public void SetEffective(bool isValue)
		{
			// Keeps only the inversion needed: with base true, setting false stores inverted true.
			// Setting Base later clears it again.
			this.inverted = (this.baseValue ^ isValue);
		}

		public bool Base
		{
			get
			{
				return this.baseValue;
			}
			set
			{
				this.baseValue = value;
				this.inverted = false;
			}
		}

		public bool GetInverted()
		{
			return this.inverted;
		}

		public static implicit operator bool(ToggleFlag flag)
		{
			return flag.GetEffective();
		}

		public override string ToString()
		{
			if (!this.GetEffective())
			{
				return db.StringTable.pae(5062);
			}
			return db.StringTable.pae(5068);
		}

		private bool baseValue;

		private bool inverted;
	}
}
