namespace App.Windows
{
	/// <summary>
	/// What happened to a carrier's flying item: it started (Add), or it reached its end and
	/// left the carrier (Remove, which the screens read as Finished).
	/// </summary>
	public enum CommandKind
	{
		Add,
		Remove,

		Finished = Remove,
	}
}
