/*
 * Script command that opens a dialog by name. It looks up the dialog record, checks that its
 * stored active node exists, and then shows the dialog form through the slide form manager.
 */
namespace GameActions2
{
	using App.DialogTree;
	using App.Widgets;
	using App.Windows;
	using db;
	using Execution;
	using Forms;
	using Singletons;

	public class ShowDialogAction : Function
	{
		public ShowDialogAction()
		{
			this.AddArgument(StringTable.pae(66240), ValueType.String);
		}

		public override string GetName()
		{
			return StringTable.pae(66270);
		}

		protected override bool OnExecute(ScriptContext context)
		{
			// An unknown dialog name fails the command quietly.
			DialogRecord dialog = DefaultState.Instance.GetModels().Find(context.GetArgument(0).ToString());
			if (dialog == null)
			{
				return false;
			}
			// The node name is read from the default state by the dialog's key, so
			// SetDialogActiveNode controls which node is required here.
			string nodeName = DefaultState.Instance.GetDialogTitle(dialog.GetKeyValue());
			if (!dialog.Nodes.ContainsKey(nodeName))
			{
				return false;
			}
			// The callback configures the form once the module exists, giving it the default state
			// and the record captured above.
			SlideFormManager.Instance.ShowForm<CoreDialogForm>(StringTable.pae(66294), SlideFormManager.SlidePosition.bis_scenes, false, module =>
			{
				CoreDialogForm form = (CoreDialogForm)module.Form;
				form.SetCore(DefaultState.Instance);
				form.SetDialog(dialog);
			});
			return true;
		}

		public const string ActionName = "ShowDialog";
	}
}
