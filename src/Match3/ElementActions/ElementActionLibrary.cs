using Execution;

namespace Match3.ElementActions
{
	/// <summary>
	/// Script library of the commands on the scene elements of a match-3 board.
	/// </summary>
	public class ElementActionLibrary : FunctionLibrary
	{
		protected const string ElementActionsKey = "Match3.Elements";

		public ElementActionLibrary() : base(ElementActionsKey)
		{
			TryRegister(new AddEmissionElementAction());
			TryRegister(new GetElementImageAction());
			TryRegister(new GetElementWorldPositionAction());
		}
	}
}
