/*
 * A scene object whose animation keys are ControllerKeys. When its player finishes a step while
 * playing, it sends the current key's command to another scene object. The target is found by name
 * under Root and cached in targetController, and it is looked up again whenever the key names a
 * different object. WriteState records the cached target's key as the key's target name, which is
 * the same value the lookup later compares against.
 */
namespace App.Drawing
{
	using Components;
	using Serialization;
	using Data2;
	using global::Animation;

	public class ControllerTrack : SceneObject
	{
		// Constant
		public const string ControllerName = "controller";

		// Attributes
		protected SceneObject targetController; // 要驱动的Drive对象

		public override string GetTypeName()
		{
			return db.StringTable.Get(45816);
		}
		/// <summary>Constructor.</summary>
		public ControllerTrack()
		{
		}
		/// <summary>Destructor.</summary>
		public override void Dispose()
		{
			base.Dispose();
			targetController= null;
		}

		#region 虚函数制作
		public override ICopyable Copy(ICopyable src)
		{
			return base.Copy(src);
		}
		public override ICopyable Clone()
		{
			return new ControllerTrack().Copy(this);
		}
		#endregion

		// handler functions
		public override AnimationTrack CreateState()
		{
			// Keys of this track are therefore created as ControllerKey.
			return new TypedAnimationTrack<ControllerKey>();
		}
		public override void ApplyState(Keyframe state)
		{
			base.ApplyState(state);
		}
		public override void WriteState(Keyframe state)
		{
			ControllerKey key = state as ControllerKey;
			if (key != null)
			{
				// With no cached target the recorded name is empty, and such a key later triggers
				// no lookup.
				key.SetTargetName((targetController == null) ? string.Empty : targetController.GetKey());
			}
			base.WriteState(state);
		}
		protected override void OnHostFinished(SequencePlayer player)
		{
			base.OnHostFinished(player);
			// Commands run only while the player is playing.
			if (!player.IsPlay)
			{
				return;
			}
			ControllerKey key = player.CurrentKey() as ControllerKey;
			if (key == null)
			{
				return;
			}
			if (key.GetCommand() == ControllerCommand.None)
			{
				return;
			}
			// The target is looked up again when nothing is cached but the key names a target, or
			// when the cached target's key differs from that name; a failed lookup leaves
			// targetController null.
			if (targetController == null && !string.IsNullOrEmpty(key.GetTargetName()) || (targetController != null && targetController.GetKey() != key.GetTargetName()))
			{
				targetController= Root.FindDescendantByName<SceneObject>(key.GetTargetName());
			}
			if (targetController == null)
			{
				return;
			}
			switch (key.GetCommand())
			{
			default:
				return;
			case ControllerCommand.GotoAndPlay:
				targetController.GotoAndPlay(key.GetArgument());
				return;
			case ControllerCommand.Stop:
				targetController.Stop();
				return;
			case ControllerCommand.SetLocked:
				// Any nonzero argument means true and zero means false.
				targetController.SetLockedOverride((key.GetArgument() == 0u) ? false : true);
				return;
			case ControllerCommand.SetEnabled:
				targetController.SetEnabledOverride((key.GetArgument() == 0u) ? false : true);
				return;
			case ControllerCommand.SetVisible:
				targetController.SetSelfVisible((key.GetArgument() == 0u) ? false : true);
				return;
			case ControllerCommand.SetSelectable:
				targetController.SetSelectableOverride((key.GetArgument() == 0u) ? false : true);
				return;
			case ControllerCommand.SyncPlay:
				{
					// The target jumps to the frame its own player is on and plays from there.
					uint frame= targetController.GetPlayback().CurrentKey().Frame;
					targetController.GotoAndPlay(frame);
					return;
				}
			case ControllerCommand.GotoAndStop:
				break;
			}
			// Only GotoAndStop reaches here, because the switch breaks for it and returns for
			// every other case.
			targetController.GotoAndStop(key.GetArgument());
		}
	}
}
