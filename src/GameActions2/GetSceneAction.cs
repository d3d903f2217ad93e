/*
 * Script command that returns the current scene as an object result, using one of two sources
 * depending on whether the application is paused.
 */
namespace GameActions2
{
	using App.Drawing;
	using App.Logging2;
	using App.Widgets;
	using Core;
	using Execution;

	public class GetSceneAction : Function
	{
		public GetSceneAction()
		{
			this.ReturnTypes.Add(ValueType.Object);
		}

		public override string GetName()
		{
			return "GetScene";
		}

		protected override bool OnExecute(ScriptContext context)
		{
			Sequence value = null;
			// While the application is paused, the scene comes from the application config; a null
			// config or one that is not a Sequence makes the command fail.
			if (ApplicationManager.Instance.IsPaused())
			{
				value = ApplicationManager.Instance.GetConfig() as Sequence;
				if (value == null)
				{
					LogSinkRegistry.WriteToDefault("Miss current scene");
					return false;
				}
			}
			else
			{
				// Otherwise the scene comes from the node named "Scene" in the first window. A
				// missing window or node is logged and fails the command.
				PageModule module = WindowManager.Instance.GetFirstWindow();
				if (module == null)
				{
					LogSinkRegistry.WriteToDefault("<b>Getting a scene:</b> Does not exist any scene within scene manager!");
					return false;
				}
				SceneWidget widget = module.FindNode<SceneWidget>("Scene");
				if (widget == null)
				{
					LogSinkRegistry.WriteToDefault("Current form does not provide any scene interface!");
					return false;
				}
				value = widget.Scene;
			}
			// The result is pushed only on success, so it matches the single Object return type
			// declared in the constructor.
			context.PushResult().SetObject(value);
			return true;
		}

		public const string ActionName = "GetScene";
	}
}
