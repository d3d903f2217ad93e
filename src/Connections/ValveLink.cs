/*
 * Adds one boolean Active flag to a link between valves, carries it through Copy and Clone, and
 * exposes it as a serialized attribute. Valve reads the flag when it searches for power and when
 * it writes ValveStates keyframes, and sets it when restoring from them.
 */
namespace Connections
{
	using db;
	using Links;
	using Serialization;
	using Data2;
	using App.Drawing;
	using Beams;
	
	/// <summary>
	/// A link from one valve to another. Power passes only when both valves' links to each other
	/// are active.
	/// </summary>
	public class ValveLink : EntityLink<Valve>
	{
		/// <summary>
		/// Starts false, and IsDefaultAttribute reports false as the default value.
		/// </summary>
		protected bool Active;
		/// <summary>
		/// The single attribute takes index 1, after the one inherited attribute.
		/// </summary>
		private static readonly AttributeNameTable AttributeNames = new AttributeNameTable(new string[] { StringTable.pae(76700) });
		
		public ValveLink()
		{
		}
		
		public bool GetActive()
		{
			return Active;
		}
		
		/// <summary>
		/// Nothing is marked dirty here. Callers such as Valve.OnHostFinished must mark the linked
		/// valves dirty themselves so that Powered is recomputed.
		/// </summary>
		public void SetActive(bool a)
		{
			Active = a;
		}
		
		public override string GetTypeName()
		{
			return StringTable.pae(76688);
		}
		
		public override ICopyable Copy(ICopyable a)
		{
			ValveLink srcBase = a as ValveLink;
			if (srcBase != null)
			{
				Active = srcBase.GetActive();
			}
			return base.Copy(a);
		}
		
		public override ICopyable Clone()
		{
			return new ValveLink().Copy(this);
		}
		
		public override int GetAttributeIndex(string a)
		{
			int num = AttributeNames.IndexOf(a);
			if (num >= 0)
			{
				return num + 1;
			}
			return base.GetAttributeIndex(a);
		}
		
		public override string GetAttributeName(int a)
		{
			// Only index 1 maps to the local table, because 1 minus 1 gives entry 0. Every other
			// index goes to the base.
			if (a >= 1 && a < 2)
			{
				return AttributeNames.GetName(a - 1);
			}
			return base.GetAttributeName(a);
		}
		
		public override int GetAttributeCount()
		{
			return 2;
		}
		
		public override bool SetAttribute(int a, AttributeReader b)
		{
			ValveLinkAttribute attribute = (ValveLinkAttribute)a;
			if (attribute == ValveLinkAttribute.Active)
			{
				Active = ReaderExtensions.ReadBool(b);
				return true;
			}
			return base.SetAttribute(a, b);
		}
		
		public override bool GetAttribute(int a, AttributeWriter b)
		{
			ValveLinkAttribute attribute = (ValveLinkAttribute)a;
			if (attribute == ValveLinkAttribute.Active)
			{
				b.Write(Active);
				return true;
			}
			return base.GetAttribute(a, b);
		}
		
		public override bool IsDefaultAttribute(int a)
		{
			ValveLinkAttribute attribute = (ValveLinkAttribute)a;
			if (attribute == ValveLinkAttribute.Active)
			{
				return !Active;
			}
			return base.IsDefaultAttribute(a);
		}
	}
}
