/*
 * A scene object that owns a script container and a track of ScriptBinding keyframes. When its
 * sequence player finishes in play mode while the node is enabled in the world, it runs the script
 * named by the current key through the container, with no arguments.
 */
namespace App.Drawing
{
	using Animation = global::Animation;
	public class ScriptNode : SceneObject, Execution.IScriptable
	{
		public const string LogicTag = "logic";

		protected Model.ScriptContainer Script = new Model.ScriptContainer();

		public ScriptNode()
			: base()
		{
		}

		public Model.ScriptContainer ScriptModule
		{
			get
			{
				return this.Script;
			}
		}

		public override string GetTypeName()
		{
			return db.StringTable.pae(36068);
		}

		public override void Expose()
		{
			// The container is added as a child before base.Expose runs.
			this.Add(this.Script);
			base.Expose();
		}

		public override Data2.ICopyable Copy(Data2.ICopyable source)
		{
			return base.Copy(source);
		}

		public override Data2.ICopyable Clone()
		{
			return new ScriptNode().Copy(this);
		}

		public override Animation.AnimationTrack CreateState()
		{
			return new Animation.TypedAnimationTrack<ScriptBinding>();
		}

		public override void ApplyState(Animation.Keyframe key)
		{
			base.ApplyState(key);
		}

		public override void WriteState(Animation.Keyframe key)
		{
			base.WriteState(key);
		}

		protected override void OnHostFinished(Animation.SequencePlayer player)
		{
			base.OnHostFinished(player);
			if (this.WorldEnabled && player.IsPlay)
			{
				ScriptBinding binding = player.CurrentKey() as ScriptBinding;
				// A key of another type, or one with an empty name, runs nothing.
				if ((Animation.Keyframe)binding != (Animation.Keyframe)null && !string.IsNullOrEmpty(binding.GetScriptName()))
				{
					this.Script.RunScript(this, binding.GetScriptName(), new object[0]);
				}
			}
		}
	}
}
