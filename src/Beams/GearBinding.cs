/*
 * Extends an image widget with an axis string that is copied, cloned and serialized as attribute
 * 10, the only attribute added above the base ones. Before each state update it selects image item
 * 0 while the widget is enabled in the world and item 1 while it is not.
 */
namespace Beams
{
	using db;
	using Animation;
	using Serialization;
	using App.Drawing;
	using Geometry;
	using Data2;
	
	public class GearBinding : ImageWidget
	{
		public const string AxisName = "gear.axis";
		
		protected string Axis;
		private static readonly AttributeNameTable AttributeNames = new AttributeNameTable(new string[] { StringTable.pae(76868) });
		
		public GearBinding()
		{
			Axis = string.Empty;
		}
		
		public string GetAxis()
		{
			return Axis;
		}
		
		public void SetAxis(string a)
		{
			Axis = a;
		}
		
		/// <summary>
		/// An empty or null axis counts as none set, matching the default reported by
		/// IsDefaultAttribute.
		/// </summary>
		public bool HasAxis()
		{
			return !string.IsNullOrEmpty(Axis);
		}
		
		public override string GetTypeName()
		{
			return StringTable.pae(76846);
		}
		
		public override void Expose()
		{
			base.Expose();
			SetAxis(string.Empty);
		}
		
		public override ICopyable Copy(ICopyable a)
		{
			GearBinding srcBase = a as GearBinding;
			if (srcBase != null)
			{
				SetAxis(srcBase.GetAxis());
			}
			return base.Copy(a);
		}
		
		public override ICopyable Clone()
		{
			return new GearBinding().Copy(this);
		}
		
		protected override void OnStateUpdate()
		{
			// Set before the base update runs, so the base update sees the item chosen for the
			// current enabled state.
			base.ItemIndex = (uint)(WorldEnabled ? 0 : 1);
			base.OnStateUpdate();
		}
		
		public override bool AcceptsPoint(Vector22 a)
		{
			return base.AcceptsPoint(a);
		}
		
		public override int GetAttributeIndex(string a)
		{
			int num = AttributeNames.IndexOf(a);
			if (num >= 0)
			{
				// The single local name takes index 10, directly after the base attributes.
				return num + 10;
			}
			return base.GetAttributeIndex(a);
		}
		
		public override string GetAttributeName(int a)
		{
			if (a >= 10 && a < 11)
			{
				return AttributeNames.GetName(a - 10);
			}
			return base.GetAttributeName(a);
		}
		
		public override int GetAttributeCount()
		{
			return 11;
		}
		
		public override bool SetAttribute(int a, AttributeReader b)
		{
			GearBindingAttribute attribute = (GearBindingAttribute)a;
			if (attribute == GearBindingAttribute.Axis)
			{
				// Assigned directly, so reading an attribute and calling SetAxis have the same
				// effect.
				Axis = ReaderExtensions.ReadString(b);
				return true;
			}
			return base.SetAttribute(a, b);
		}
		
		public override bool GetAttribute(int a, AttributeWriter b)
		{
			GearBindingAttribute attribute = (GearBindingAttribute)a;
			if (attribute == GearBindingAttribute.Axis)
			{
				b.Write(Axis);
				return true;
			}
			return base.GetAttribute(a, b);
		}
		
		public override bool IsDefaultAttribute(int a)
		{
			GearBindingAttribute attribute = (GearBindingAttribute)a;
			if (attribute == GearBindingAttribute.Axis)
			{
				return string.IsNullOrEmpty(Axis);
			}
			return base.IsDefaultAttribute(a);
		}
	}
}
