namespace ScriptCommands
{
	using Model;
	using Serialization2;

	/// <summary>
	/// Shared ScriptContainer that holds global procedures. Its protected constructor makes
	/// Instance the only way to reach it from outside the class.
	/// </summary>
	public class GlobalProcedures : ScriptContainer
	{
		protected GlobalProcedures()
		{
		}

		/// <summary>
		/// Despite its name, this loads the container's content from path through FormatRegistry
		/// and returns whether loading succeeded.
		/// </summary>
		public bool EvaluateCondition(string path)
		{
			bool flag = FormatRegistry.Load(path, this);
			return flag;
		}

		/// <summary>
		/// Writes the container to path through FormatRegistry.Save and returns the result.
		/// </summary>
		public bool EvaluateAltCondition(string path)
		{
			bool flag = FormatRegistry.Save(path, this);
			return flag;
		}

		public static readonly GlobalProcedures Instance = new GlobalProcedures();
	}
}
