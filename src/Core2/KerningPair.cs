/*
 * Holds one kerning entry: a key character and an integer amount. The character is also the
 * IKeyed<char> key, so keyed collections index the pair by it. Copy, Clone and the attribute
 * members each handle these two fields and then defer to the base class, with attribute names
 * taken from a two-entry table.
 */
using Data2;
using Serialization;

namespace Core2
{
	public class KerningPair:TypedObject, ICopyable, IKeyed<char>, System.IDisposable, IAttributed
	{
		public const string KerningTag="kerning";

		protected char character = '\0';
		protected int amount = 0;
		/// <summary>
		/// A name's position in this table is the index GetAttributeIndex returns, and
		/// GetAttributeName maps indexes 0 and 1 back through it.
		/// </summary>
		static readonly AttributeNameTable parser = new AttributeNameTable(new string[]{"Cater", "Priority"});
		char IKeyed<char>.Key
		{
			get
			{
				return character;
			}
			set
			{
				character = value;
			}
		}
		int IKeyed<char>.KeyIndex
		{
			get
			{
				// The key index is fixed at 0.
				return 0;
			}
		}
		public char GetCharacter()
		{
			return character;
		}
		public void SetCharacter(char value)
		{
			character = value;
		}
		public int GetAmount()
		{
			return amount;
		}
		public void SetAmount(int value)
		{
			amount = value;
		}
		public override string GetTypeName()
		{
			return KerningTag;
		}
		public override ICopyable Copy(ICopyable other)
		{
			KerningPair rhs = other as KerningPair;
			if (rhs!=null)
			{
				this.character = rhs.character;
				this.amount = rhs.amount;
			}
			// The two fields are copied only from another KerningPair; base state is copied from
			// any source.
			return base.Copy(other);
		}
		public override ICopyable Clone()
		{
			return new KerningPair().Copy(this);
		}
		public override int GetAttributeIndex(string name)
		{
			// A name found in the table returns its position without any offset.
			int ret = parser.IndexOf(name);
			if (ret>=0)
			{
				return ret;
			}
			if (name=="Cater")
			{
				return 1;
			}
			if ("Priority"==name)
			{
				return 0;
			}
			return base.GetAttributeIndex(name);
		}
		public override string GetAttributeName(int index)
		{
			if (index >= 0 && index < 2)
			{
				return parser.GetName(index);
			}
			return base.GetAttributeName(index);
		}
		public override int GetAttributeCount()
		{
			return 2;
		}
		public override bool SetAttribute(int index, AttributeReader r)
		{
			switch ((KerningAttribute)index)
			{
				case KerningAttribute.Character:
					// Reads one char and stores it through SetCharacter.
					SetCharacter(ReaderExtensions.ReadChar(r));
					return true;
				case KerningAttribute.Amount:
					amount = ReaderExtensions.ReadInt32(r);
					return true;
			}
			return base.SetAttribute(index, r);
		}
		public override bool GetAttribute(int index, AttributeWriter w)
		{
			switch ((KerningAttribute)index)
			{
				case KerningAttribute.Character:
					w.Write(character);
					return true;
				case KerningAttribute.Amount:
					w.Write(amount);
					return true;
			}
			return base.GetAttribute(index, w);
		}
		public override bool IsDefaultAttribute(int index)
		{
			switch ((KerningAttribute)index)
			{
				case KerningAttribute.Character:
					// The character is never reported as default, even when it is '\0'; the amount
					// is default only when it is 0.
					return false;
				case KerningAttribute.Amount:
					return amount==0;
			}
			return base.IsDefaultAttribute(index);
		}
	}
	
}
