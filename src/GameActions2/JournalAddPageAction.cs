/*
 * Script command that adds an entry to the default journal book, using its string argument as the
 * entry. It always succeeds.
 */
namespace GameActions2
{
	using db;
	using Execution;
	using Items;

	public class JournalAddPageAction : Function
	{
		public JournalAddPageAction()
		{
			this.AddArgument(StringTable.pae(66418), ValueType.String);
		}

		public override string GetName()
		{
			return StringTable.pae(66440);
		}

		protected override bool OnExecute(ScriptContext context)
		{
			JournalBook.Default.AddEntry(context.GetArgument(0).ToString());
			return true;
		}

		public const string ActionName = "JournalAddPage";
	}
}
