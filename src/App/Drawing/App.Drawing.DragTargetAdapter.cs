/*
 * Wraps a DragHandle as the drag target that the handle passes to the tooltip controller on press.
 * It hands back its owner, typed or as an object, until ClearOwner drops the reference.
 */
namespace App.Drawing
{
	public class DragTargetAdapter : Presentation.IDragTarget
	{
		public const string EntityTag = "entity";

		protected DragHandle Owner;

		public DragTargetAdapter(DragHandle owner)
			: base()
		{
			this.Owner = owner;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public object GetOwnerObject()
		{
			return this.Owner;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public DragHandle GetOwner()
		{
			return this.Owner;
		}

		public string GetTypeName()
		{
			return db.StringTable.pae(36272);
		}

		public void ClearOwner()
		{
			this.Owner = null;
		}
	}
}
