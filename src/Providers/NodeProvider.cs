using App.Drawing;

namespace Providers
{
	/// <summary>
	/// The scene-object classes, each under the name its GetTypeName returns; Registry.NodeFactory
	/// asks it for the class of a scene node it reads by type name.
	/// </summary>
	public class NodeProvider : Components2.Registry<SceneObject>
	{
		public NodeProvider()
			: base("nodes")
		{
			Register<SceneObject>();
			Register<SchematicElement>();
			Register<Quad>();
			Register<BlurQuad>();
			Register<FrameNode>();
			Register<ImageWidget>();
			Register<ScriptedWidget>();
			Register<ButtonWidget>();
			Register<DragHandle>();
			Register<MovableObject>();
			Register<RotatableObject>();
			Register<TwoSidedComponent>();
			Register<LayerElement>();
			Register<MovieElement>();
			Register<StreamNode>();
			Register<TileElement>();
			Register<ProgressBar>();
			Register<TextLabel>();
			Register<RectElement>();
			Register<TextElement>();
			Register<RichTextElement>();
			Register<RootElement>();
			Register<TexturedMesh>();
			Register<ClothSimulation>();
			Register<PolylineElement>();
			Register<ConductorElement>();
			Register<PolygonObject>();
			Register<SensorObject>();
			Register<TriggerObject>();
			Register<ModalTriggerObject>();
			Register<DragSwitch>();
			Register<Portal>();
			Register<AudioTrack>();
			Register<MusicElement>();
			Register<SoundAttributes>();
			Register<ConditionCheck>();
			Register<ControllerTrack>();
			Register<LinkGroup>();
			Register<ScriptNode>();
			Register<ThresholdCounter>();
			Register<ParticleEmitter>();
			Register<LineEmitter>();
			Register<CircleEmitter>();
			Register<PolygonEmitter>();
			Register<Game.Switches.ScriptObject>();
			Register<Game.Switches.ItemSwitch>();
			Register<Game.Switches.AmbientSoundSetting>();
			Register<Game.Switches.VoiceSoundSetting>();
		}

		/// <summary>
		/// The name is read from a prototype, so it is always the one the class writes and a
		/// loader compares.
		/// </summary>
		protected bool Register<TNode>() where TNode : SceneObject, new()
		{
			return RegisterType<TNode>(new TNode().GetTypeName());
		}
	}
}
