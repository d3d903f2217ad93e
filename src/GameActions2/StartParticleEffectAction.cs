/*
 * Script command that sends a named event to the open GameScene form at a position built from two
 * float arguments, failing with a log entry when that form is not open.
 */
namespace GameActions2
{
	using App.Logging2;
	using App.Widgets;
	using db;
	using Execution;
	using Forms;
	using Geometry;

	public class StartParticleEffectAction : Function
	{
		public StartParticleEffectAction()
		{
			// Registration order sets the argument indexes read in OnExecute: two floats, then a
			// string.
			this.AddArgument(StringTable.pae(64976), ValueType.Float);
			this.AddArgument(StringTable.pae(64988), ValueType.Float);
			this.AddArgument(StringTable.pae(65000), ValueType.String);
		}

		public override string GetName()
		{
			return StringTable.pae(65030);
		}

		/// <summary>
		/// Arguments 0 and 1 are the x and y position, and argument 2 is the effect name.
		/// </summary>
		protected override bool OnExecute(ScriptContext context)
		{
			GameScene scene = WindowManager.Instance.FindForm<GameScene>();
			// Without an open GameScene the command logs and reports failure, and nothing is
			// dispatched.
			if (scene == null)
			{
				LogSinkRegistry.WriteToDefault(StringTable.pae(65072));
				return false;
			}
			Vector22 position = new Vector22();
			position.X = context.GetArgument(0).AsFloat();
			position.Y = context.GetArgument(1).AsFloat();
			string effectName = context.GetArgument(2).ToString();
			scene.DispatchEvent(position, effectName);
			return true;
		}

		public const string ActionName = "StartParticleEffect";
	}
}
