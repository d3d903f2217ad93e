using App.Drawing;
using App.Widgets;
using Beams;

namespace GameKit
{
	/// <summary>
	/// The mini-games' scene-object classes (beams, gears, valves, maze, neuro-net, rotators,
	/// sliders, puzzles, belts), each under the name its GetTypeName returns; Registry.NodeFactory
	/// asks it for the class of a scene node it reads by type name.
	/// </summary>
	public class GameKitNodeTypes : Components2.Registry<SceneObject>
	{
		public GameKitNodeTypes()
			: base("GameKit.Nodes")
		{
			Register<BeamBlock>();
			Register<BeamSource>();
			Register<BeamField>();
			Register<SpotLight>();
			Register<CollisionMask>();
			Register<ConveyorBelt>();
			Register<ConveyorAnchor>();
			Register<CellGrid2>();
			Register<Gear>();
			Register<GearBox>();
			Register<GearBinding>();
			Register<Lever>();
			Register<Valve>();
			Register<MazeNetwork>();
			Register<MazeSlider>();
			Register<NeuroNet>();
			Register<Neuron>();
			Register<NeuronLink>();
			Register<PuzzleElement>();
			Register<PuzzleBoard>();
			Register<Summand>();
			Register<Summer>();
			Register<Rotator>();
			Register<RotatorCell>();
			Register<RotatorElement>();
			Register<RotatorHandle>();
			Register<SlideElement>();
			Register<SlideCell>();
			Register<Slide>();
			Register<SwapTrigger>();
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

	/// <summary>
	/// The kit's widget classes, under their type names; TextureCatalog asks it for them.
	/// </summary>
	public class GameKitTextures : Components2.Registry<Widget>
	{
		public GameKitTextures()
			: base("GameKit.Widgets")
		{
			RegisterType<App.Windows.InformerLayer>(new App.Windows.InformerLayer().GetTypeName());
		}
	}

	/// <summary>
	/// The forms the kit's script commands open: the info dialog of ShowInfoDialog and
	/// HideInfoDialog, under the window name it is opened by.
	/// </summary>
	public class GameKitProfiles : Components2.Registry<FormWidget>
	{
		public GameKitProfiles()
			: base("GameKit.Forms")
		{
			RegisterType<App.Windows.InfoDialog>(db.StringTable.pae(73480));
		}
	}
}
