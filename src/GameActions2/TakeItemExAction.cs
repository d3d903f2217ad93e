/*
 * Script command that calls TryEnterGame on the game scene with five arguments: an id, a string,
 * the X and Y of a point, and a texture.
 */
namespace GameActions2
{
	using App.Logging2;
	using App.Widgets;
	using Core2;
	using db;
	using Execution;
	using Forms;
	using Geometry;

	public class TakeItemExAction : Function
	{
		public TakeItemExAction()
		{
			this.AddArgument(StringTable.pae(63614), ValueType.Int);
			this.AddArgument(StringTable.pae(63636), ValueType.String);
			this.AddArgument(StringTable.pae(63662), ValueType.Float);
			this.AddArgument(StringTable.pae(63690), ValueType.Float);
			this.AddArgument(StringTable.pae(63718), ValueType.Object);
		}

		public override string GetName()
		{
			return "TakeItemEx";
		}

		protected override bool OnExecute(ScriptContext context)
		{
			GameScene scene = WindowManager.Instance.FindForm<GameScene>();
			if (scene == null)
			{
				LogSinkRegistry.WriteToDefault("Cannot find Forms.CpScenes.ScenesForm.");
				return false;
			}
			// The argument count is checked only after the scene lookup; fewer than five arguments
			// fails without logging.
			if (context.GetArgumentCount() < 5)
			{
				return false;
			}
			// A negative int wraps when cast to uint, as in the other inventory commands.
			uint num = (uint)context.GetArgument(0).AsInt();
			string text = context.GetArgument(1).ToString();
			// Starts from Vector22.Zero, then overwrites both components from arguments 2 and 3.
			Vector22 value = Vector22.Zero;
			value.X = context.GetArgument(2).AsFloat();
			value.Y = context.GetArgument(3).AsFloat();
			// If argument 4 is not a Texture2, the as-cast yields null and null is passed on.
			Texture2 texture = context.GetArgument(4).AsObject() as Texture2;
			// The result of TryEnterGame is not checked, so the command succeeds once the call is
			// made.
			scene.TryEnterGame(num, text, value, texture);
			return true;
		}

		public const string ActionName = "TakeItemEx";
	}
}
