namespace Inventory2
{
	/// <summary>Slot's attributes.</summary>
	public enum Slot_AttrList { index, itemid, itemnum, itemnumratio }
	/// <summary>SlotPack's attribute.</summary>
	public enum ControlGroup_AttrList { index }
}
