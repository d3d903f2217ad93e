using Execution;

namespace Dialogs
{
	/// <summary>
	/// Script library of the info dialog commands.
	/// </summary>
	public class DialogFunctions : FunctionLibrary
	{
		protected const string DialogsKey = "GameKit.Dialogs";

		public DialogFunctions() : base(DialogsKey)
		{
			TryRegister(new ShowInfoCommand());
			TryRegister(new HideInfoCommand());
		}
	}
}
