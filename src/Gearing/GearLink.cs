/*
 * Link from one gear to a named gear, carrying the factor by which the target turns for each unit
 * the source turns. The ratio starts at 1 and is set by Gear.ResolveLink when the target is found.
 * As an attribute, the ratio takes id 1 after the base id; it is reported handled and default
 * without a value being read or written.
 */
using Beams;
using Data2;
using Links;
using Serialization;

namespace Gearing
{
	public class GearLink : EntityLink<Gear>
	{
		/// <summary>
		/// Multiplied by the source gear's angle change to give the target's change, e.g. -0.5
		/// turns a 0.2 change into -0.1.
		/// </summary>
		protected float Ratio = 1f;
		
		static readonly AttributeNameTable AttributeNames = new AttributeNameTable(new string[] {
			"ratio"
			});
		
		public float GetRatio()
		{
			return Ratio;
		}
		
		public void SetRatio(float a)
		{
			Ratio = a;
		}
		
		public override ICopyable Copy(ICopyable src)
		{
			return base.Copy(src);
		}
		
		public override ICopyable Clone()
		{
			return (new GearLink()).Copy(this);
		}
		
		public override int GetAttributeIndex(string name)
		{
			int i = AttributeNames.IndexOf(name);
			if (i >= 0)
				return i + 1;
			return base.GetAttributeIndex(name);
		}
		
		public override string GetAttributeName(int id)
		{
			if (id >= 1 && id < 2)
				return AttributeNames.GetName(id - 1);
			return base.GetAttributeName(id);
		}
		
		public override int GetAttributeCount()
		{
			return 2;
		}
		
		public override bool SetAttribute(int id, AttributeReader r)
		{
			if ((GearLinkAttribute)id == GearLinkAttribute.ratio)
			{
				return true;
			}
			return base.SetAttribute(id, r);
		}
		
		public override bool GetAttribute(int id, AttributeWriter w)
		{
			if ((GearLinkAttribute)id == GearLinkAttribute.ratio)
			{
				return true;
			}
			return base.GetAttribute(id, w);
		}
		
		public override bool IsDefaultAttribute(int id)
		{
			if ((GearLinkAttribute)id == GearLinkAttribute.ratio)
			{
				return true;
			}
			return base.IsDefaultAttribute(id);
		}
	}
}
