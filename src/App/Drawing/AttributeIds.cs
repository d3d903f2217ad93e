namespace App.Drawing
{
	// Attribute indices of the scene classes: each class numbers its name table from its own
	// offset (see its GetAttributeIndex), in the order of the table.

	/// <summary>
	/// The SceneNode and SceneObject slots that subclasses test again in IsDefaultAttribute; Base
	/// is the name the neurons use for Visible.
	/// </summary>
	public enum AttributeKind { Visible = 1, Base = Visible, Locked = 4, Selectable = 5, FixRotate = 4, FixScale = 5 }

	public enum EasedAttribute { Interpolation = 6, Enabled }
	public enum MotionAttribute { Kind = 8, Scale, Opacity, Offset }
	public enum RotationAttribute { start = 8, dst, script, angle }
	public enum ScriptAttribute { Script = 8 }
	public enum AudioAttribute { SoundName = 9, Looping, StopOnEnd, StopOnDispose, Volume }
	public enum CounterAttribute { ConditionAttributeIndex = 9, LevelAttributeIndex, TrueAttributeIndex, FalseAttributeIndex, MarkAttributeIndex }
	public enum ConditionAttribute { TrueScript = 9, FalseScript }
	public enum StreamAttribute { Target = 9, Source, Filter }
	public enum BlurAttribute { samples = 9 }
	public enum ClothAttribute { Texture = 9 }
	public enum LinkAttribute { Entries = 9 }
	public enum ElementAttribute { Transform = 9 }
	public enum TileElementAttribute { TextureName = 9, Scale }
	public enum EmitterAttribute { Texture = 9, Count, InheritVelocity, Origin, Length, Mode }
	public enum TextLabelAttribute { Text = 9 }
	public enum ProgressBarAttribute { ResourceName = 10, FromIndex, ToIndex, Mode, Value, LeadRatio, TailRatio }
	public enum PolylineAttribute { Points = 10 }
	public enum TextureAttribute { path = 10 }
	public enum PolygonAttributeId { Polygon = 10 }
	public enum ConductorAttribute { Texture = 11, Width, Segments }
	public enum SensorAttributeId { BindScript = 11, Enter, Exit, BeginContact, EndContact, Contact }
	public enum CircleEmitterAttribute { Radius = 13, Shape }
	public enum PolygonEmitterAttribute { Polygon = 13, Mode }
	public enum LabelAttributeId { Label = 13 }
	public enum SoundAttribute { Magnification = 14 }
	public enum MovableAttribute { Bounds = 16, SnapToFrame, SnapRadius, Smoothing, GrabCallback, ReleaseCallback }
	public enum RotatableAttribute { SnapEnabled = 17, SnapAngle, Smoothing, GrabCallback, ReleaseCallback }
	public enum DragAttribute { Source = 16, Target, Offset, PressScript, ReleaseScript, DragScript }
	public enum TriggerAttributeId { Enabled = 17, Action, Arrival }
	public enum PortalAttribute { SceneName = 17, SpawnPointName }
	public enum DragSwitchAttribute { HandlerArray = 17 }
	public enum ModalTriggerAttributeId { Modal = 20 }
	public enum SequenceAttribute { OnShowAttributeIndex = 1, OnHideAttributeIndex, OnPushBackAttributeIndex, OnPullingAttributeIndex }

	/// <summary>Command of an AudioTrack keyframe (MotionKeyframe), stored as its int value.</summary>
	public enum CommandKind { None, Load, Reload, Play, Stop, Pause, Pitch, FadeOut, Speed, Volume, Delay, Prepare }

	/// <summary>Movie keyframe (AnchorElement) play mode, stored as its int value.</summary>
	public enum PlayMode { None, Play, Stop, Pause, Advance }

	/// <summary>Command of a ControllerKey, stored as its int value.</summary>
	public enum ControllerCommand { None, GotoAndPlay, GotoAndStop, Stop, SetLocked, SetEnabled, SetVisible, SetSelectable, SyncPlay }
}
