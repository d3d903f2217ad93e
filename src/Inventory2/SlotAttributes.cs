namespace Inventory2
{
	/// <summary>Slot's attributes.</summary>
	public enum SlotAttribute { index, itemid, itemnum, itemnumratio }
	/// <summary>SlotPack's attribute.</summary>
	public enum SlotPackAttribute { index }
}
