namespace GameActions2
{
	using Execution;
	using Game.Saves;

	/// <summary>
	/// Get current game session difficulty.
	/// Returns: 0 - not available (game does not started).
	/// </summary>
	public class GetDifficultyAction : Function
	{
		public GetDifficultyAction()
		{
			this.ReturnTypes.Add(ValueType.Int);
		}

		public override string GetName()
		{
			return "GetDifficulty";
		}

		/// <summary>
		/// Pushes 0 when no profile is loaded, so scripts cannot tell this case from a difficulty
		/// whose value is 0.
		/// </summary>
		protected override bool OnExecute(ScriptContext context)
		{
			Profile profile = SaveManager.Instance.GetCurrentProfile();
			if (profile != null)
			{
				context.PushResult().SetInt((int)profile.Difficulty2);
			}
			else
			{
				context.PushResult().SetInt(0);
			}
			return true;
		}

		public const string ActionName = "GetDifficulty";
	}
}
