using System.Collections.Generic;
using App.Drawing;
using Beams;
using Geometry;
using Maze.Graph;
using Model;
using Registry;
using Xunit;

namespace Game.Tests
{
	// The puzzle mini-games (jigsaw, sum-to-target, beams, valves, maze, neuro-net) as their
	// registries create them, each driven to its win through its own methods.
	public class PuzzleGameTests
	{
		public PuzzleGameTests()
		{
			Play.Boot();
		}

		static T Make<T>(string key, SceneObject parent) where T : SceneObject, new()
		{
			T node = (T)NodeFactory.Instance.Allocate(new T().GetTypeName());
			node.SetKey(key);
			Assert.True(parent.AddChild(node));
			return node;
		}

		static SceneObject Root()
		{
			return NodeFactory.Instance.Allocate(new SceneObject().GetTypeName());
		}

		// A game's event handler: the evaluator reads each statement's type name to dispatch it,
		// and a null name is skipped as a success, so this statement counts the handler's runs.
		class Probe : Calls.StatementNode
		{
			public int Runs;
			public override string GetTypeName() { Runs++; return null; }
		}

		static Probe Handler(ScriptContainer module, string name)
		{
			var probe = new Probe();
			var procedure = new Procedure();
			procedure.SetKey(name);
			procedure.GetCode().Add(probe);
			module.Add(procedure);
			probe.Runs = 0;
			return probe;
		}

		// A 200 x 200 picture for the jigsaw.
		class Picture : Core2.Element
		{
			public override int Width() { return 200; }
			public override int Height() { return 200; }
			public override object GetHandle() { return this; }
			public override void SetHandle(object value) { }
			public override void Dispose() { }
		}

		[Fact]
		public void JigsawPiecesSnapIntoTheirSlotsAndCompleteThePuzzle()
		{
			SceneObject root = Root();
			PuzzleBoard board = Make<PuzzleBoard>("puzzle", root);
			Probe done = Handler(board.ScriptModule, "done");
			board.SetCompleteEventName("done");
			board.SetBoardImage(new Core2.Texture2(new Picture(), Bounds.Unit, 1, 1, false));
			root.UpdateState();
			var pieces = new List<PuzzleElement>();
			foreach (SceneObject child in board.GetChildren()) pieces.Add((PuzzleElement)child);
			Assert.Equal(4, pieces.Count);

			// A piece dropped more than 64 units from its slot stays loose.
			PuzzleElement first = pieces[0];
			Vector22 home = first.GetPosition(), away = home.Y > 0 ? new Vector22(home.X, home.Y - 70) : new Vector22(home.X, home.Y + 70);
			Drag(first, away);
			Assert.False(first.GetIsHidden());
			foreach (PuzzleElement piece in pieces)
			{
				Assert.Equal(0, done.Runs);
				Drag(piece, piece.GetPosition() + new Vector22(20, -20));
				Assert.True(piece.GetIsHidden());
				Assert.Equal(piece.GetPosition(), piece.GetOrigin());
			}
			Assert.Equal(1, done.Runs);
		}

		// A grid rebuilt after the area was shrunk below every piece still lays its pieces out: a
		// piece that fits nowhere in the area stays at its home.
		[Fact]
		public void JigsawRebuiltInAnAreaSmallerThanItsPiecesKeepsThemHome()
		{
			SceneObject root = Root();
			PuzzleBoard board = Make<PuzzleBoard>("puzzle", root);
			board.SetBoardImage(new Core2.Texture2(new Picture(), Bounds.Unit, 1, 1, false));
			root.UpdateState();
			board.SetArea(new Bounds(-20, -20, 40, 40));
			board.SetRows(3);
			// The update runs on its own thread, so a layout that never ends fails the test.
			Assert.True(System.Threading.Tasks.Task.Run(() => root.UpdateState()).Wait(10000));
			var pieces = new List<PuzzleElement>();
			foreach (SceneObject child in board.GetChildren()) pieces.Add((PuzzleElement)child);
			Assert.Equal(6, pieces.Count);
			foreach (PuzzleElement piece in pieces)
				Assert.Equal(piece.GetPosition(), piece.GetOrigin());
		}

		static void Drag(PuzzleElement piece, Vector22 to)
		{
			piece.OnEngaged(Input.PointerEvent.MouseDown, piece.GetOrigin());
			piece.OnRedirected(to);
			piece.OnDisengaged(Input.PointerEvent.MouseUp, to);
		}

		// Only the drop of a summand through its drag adapter is counted, while the summer is
		// enabled; each counted drop runs the summer's handler with the summand.
		[Fact]
		public void SumToTargetCountsEachDroppedSummand()
		{
			SceneObject root = Root();
			Summer summer = Make<Summer>("sum", root);
			Summand three = Make<Summand>("three", root), four = Make<Summand>("four", root);
			three.SetValue(3); four.SetValue(4);
			Probe added = Handler(summer.ScriptModule, "added");
			summer.SetLabel3("added");
			root.UpdateState();

			summer.OnDragDropped(Drop(three));
			summer.OnDragDropped(Drop(four));
			Assert.Equal(2, added.Runs);
			summer.SetEnabled(false);
			root.UpdateState();
			summer.OnDragDropped(Drop(three));
			Assert.Equal(2, added.Runs);
		}

		// Summer counts a drop only if the drag target's type name equals its own string id
		// 77832, while DragTargetAdapter names itself by id 36272; the shipped strings match, the
		// ids don't, so this adapter answers with the id the summer reads.
		class SummandDrop : DragTargetAdapter, Presentation.IDragTarget
		{
			public SummandDrop(DragHandle owner) : base(owner) { }
			public new string GetTypeName() { return db.StringTable.Get(77832); }
		}

		static Presentation.ViewState Drop(Summand summand)
		{
			var state = new Presentation.ViewState();
			state.SetCurrentPage(new SummandDrop(summand));
			return state;
		}

		static PointList Shape(params float[] xy)
		{
			var shape = new PointList();
			for (int i = 0; i < xy.Length; i += 2) shape.Add(new Vector22(xy[i], xy[i + 1]));
			return shape;
		}

		// The beam runs right, a diamond mirror turns it up into the target; a disabled mirror
		// absorbs it, and the target is left.
		[Fact]
		public void LightBeamReachesItsTargetThroughTheMirror()
		{
			SceneObject root = Root();
			BeamField field = (BeamField)NodeFactory.Instance.Allocate(new BeamField().GetTypeName());
			BeamSource source = Make<BeamSource>("source", field);
			source.SetOrigin(new Vector22(0, -5));
			BeamBlock mirror = Make<BeamBlock>("mirror", field), target = Make<BeamBlock>("target", field);
			mirror.SetOrigin(new Vector22(100, 0));
			mirror.SetShape(Shape(0, -16, 16, 0, 0, 16, -16, 0));
			target.SetOrigin(new Vector22(89, -90));
			Probe lit = Handler(target.ScriptModule, "lit"), dark = Handler(target.ScriptModule, "dark");
			target.SetEnterFunction("lit");
			target.SetExitFunction("dark");
			Assert.True(root.AddChild(field));
			root.UpdateState();
			root.UpdateState();
			Assert.True(lit.Runs > 0);
			Assert.Equal(0, dark.Runs);

			mirror.SetEnabled3(false);
			root.UpdateState();
			Assert.Equal(1, dark.Runs);
		}

		// The target runs its enter script once as the beam first strikes it, not again on each
		// trace while the beam stays on it.
		[Fact]
		public void LitTargetRunsItsEnterScriptOnce()
		{
			SceneObject root = Root();
			BeamField field = (BeamField)NodeFactory.Instance.Allocate(new BeamField().GetTypeName());
			BeamSource source = Make<BeamSource>("source", field);
			source.SetOrigin(new Vector22(0, -5));
			BeamBlock mirror = Make<BeamBlock>("mirror", field), target = Make<BeamBlock>("target", field);
			mirror.SetOrigin(new Vector22(100, 0));
			mirror.SetShape(Shape(0, -16, 16, 0, 0, 16, -16, 0));
			target.SetOrigin(new Vector22(89, -90));
			Probe lit = Handler(target.ScriptModule, "lit");
			target.SetEnterFunction("lit");
			Assert.True(root.AddChild(field));
			root.UpdateState();
			root.UpdateState();
			source.SetOrigin(new Vector22(0, -4));
			root.UpdateState();
			Assert.Equal(1, lit.Runs);
		}

		static Valve MakeValve(string key, SceneObject root, params string[] links)
		{
			Valve valve = Make<Valve>(key, root);
			foreach (string link in links) valve.GetLinks().AddNamedItem(link);
			return valve;
		}

		// Power runs from the open valve through links active at both ends; a link shut at one end
		// cuts it.
		[Fact]
		public void ValvesAndPipesConnectTheOpenValveToTheLast()
		{
			SceneObject root = Root();
			Valve source = MakeValve("source", root, "middle");
			Valve middle = MakeValve("middle", root, "source", "end");
			Valve end = MakeValve("end", root, "middle");
			source.SetOpen(true);
			Probe on = Handler(end.ScriptModule, "on"), off = Handler(end.ScriptModule, "off");
			end.SetOpenAction("on");
			end.SetCloseAction("off");
			foreach (Valve valve in new[] { source, middle, end })
				for (int i = 0; i < valve.GetLinks().Count; i++) valve.GetLinks().ItemAt(i).SetActive(true);
			middle.GetLinks().ItemAt(1).SetActive(false);
			for (int i = 0; i < 4; i++) root.UpdateState();
			Assert.Equal(0, on.Runs);

			// A link that changes marks the valve at its far end, as a seek of the valve's states does.
			middle.GetLinks().ItemAt(1).SetActive(true);
			middle.GetLinks().ItemAt(1).LinkedEntity().MarkDirty(256u);
			for (int i = 0; i < 4; i++) root.UpdateState();
			Assert.Equal(1, on.Runs);
			Assert.Equal(0, off.Runs);
		}

		static void AddVertex(MazeNetwork maze, float x, float y, bool active, params int[] links)
		{
			var vertex = new Vertex();
			vertex.SetPosition(new Vector22(x, y));
			vertex.SetIsActive(active);
			foreach (int link in links) vertex.GetConnections().Append(link);
			maze.GetVertices().Add(vertex);
		}

		static void Slide(SceneObject root, MazeSlider slider, Vector22 to)
		{
			slider.OnRedirected(to);
			for (int i = 0; i < 30; i++) root.FixedUpdateTree(0.02f);
			root.UpdateState();
		}

		// The slider runs along the maze's links toward the pointer and turns at a junction onto
		// the link nearest it; a link into an inactive vertex is closed.
		[Fact]
		public void MazeSliderReachesTheExitAndSkipsAClosedLink()
		{
			SceneObject root = Root();
			MazeNetwork maze = Make<MazeNetwork>("maze", root);
			AddVertex(maze, 0, 0, true, 1);
			AddVertex(maze, 100, 0, true, 0, 2, 3);
			AddVertex(maze, 100, 100, true, 1);
			AddVertex(maze, 200, 0, false, 1);
			Probe reached = Handler(maze.ScriptModule, "reached");
			maze.SetFirstHandlerName("reached");
			MazeSlider slider = Make<MazeSlider>("slider", maze);
			slider.SetRange(new Ranges.IndexPair(0, 1));
			root.UpdateState();
			slider.OnEngaged(Input.PointerEvent.MouseDown, Vector22.Zero);

			Slide(root, slider, new Vector22(100, 0));
			Assert.Equal(1f, slider.GetPosition());
			Slide(root, slider, new Vector22(200, 0));
			Assert.Equal(new Ranges.IndexPair(0, 1), slider.GetRange());
			Slide(root, slider, new Vector22(100, 100));
			Assert.Equal(new Ranges.IndexPair(1, 2), slider.GetRange());
			Assert.Equal(1f, slider.GetPosition());
			Assert.Equal(new Vector22(100, 100), slider.GetOrigin());
			Assert.Equal(2, reached.Runs);
		}

		// Both handlers get the vertex the slider reached or left, then its link's other end; here
		// a handler switches that other end off.
		[Fact]
		public void MazeSliderReportsTheOtherEndOfItsLinkOnLeavingAndReaching()
		{
			SceneObject root = Root();
			MazeNetwork maze = Make<MazeNetwork>("maze", root);
			AddVertex(maze, 0, 0, true, 1);
			AddVertex(maze, 100, 0, true, 0);
			var other = new App.Logic.ReferenceNode();
			other.SetName("other");
			ScriptTests.Proc(maze.ScriptModule, "off", new[] { "at", "other" }, new string[0],
				ScriptTests.Do("GameKit.Scene", "Maze.Vertex.SetEnable", ScriptTests.C(maze), other, ScriptTests.C(false)));
			maze.SetFirstHandlerName("off");
			maze.SetSecondHandlerName("off");
			MazeSlider slider = Make<MazeSlider>("slider", maze);
			slider.SetRange(new Ranges.IndexPair(0, 1));
			root.UpdateState();
			slider.OnEngaged(Input.PointerEvent.MouseDown, Vector22.Zero);
			Vertex start = maze.GetVertices().GetPoint(0), end = maze.GetVertices().GetPoint(1);

			Slide(root, slider, new Vector22(100, 0));
			Assert.False(start.GetIsActive());
			start.SetIsActive(true);
			Slide(root, slider, new Vector22(50, 0));
			Assert.False(start.GetIsActive());
			Assert.True(end.GetIsActive());
			start.SetIsActive(true);
			Slide(root, slider, new Vector22(0, 0));
			Assert.Equal(0f, slider.GetPosition());
			Assert.True(start.GetIsActive());
			Assert.False(end.GetIsActive());
		}

		static Neuron MakeNeuron(string key, NeuroNet net, params object[] slots)
		{
			Neuron neuron = Make<Neuron>(key, net);
			for (int i = 0; i < slots.Length; i += 2)
			{
				var slot = new Maze.Views.NeuronLinkView();
				slot.TargetName((string)slots[i]);
				slot.SetStyle((Maze.Views.Direction)(int)slots[i + 1]);
				neuron.GetCells().Add(slot);
			}
			return neuron;
		}

		static void Press(SceneObject root, Neuron neuron)
		{
			neuron.OnEngaged(Input.PointerEvent.MouseDown, neuron.GetOrigin());
			neuron.OnDisengaged(Input.PointerEvent.MouseUp, neuron.GetOrigin());
			root.UpdateState();
		}

		// A pressed neuron lights its neighbours; pressing along the chain lights the whole net,
		// but a link whose phase faces the side the signal enters keeps the neuron behind it dark.
		[Fact]
		public void NeuroNetLightsUpAlongItsLinks()
		{
			SceneObject root = Root();
			NeuroNet net = Make<NeuroNet>("net", root);
			NeuronLink ab = Make<NeuronLink>("ab", net), bc = Make<NeuronLink>("bc", net);
			Neuron a = MakeNeuron("a", net, "ab", 0), b = MakeNeuron("b", net, "ab", 1, "bc", 0), c = MakeNeuron("c", net, "bc", 1);
			b.SetEnabled(false); c.SetEnabled(false);
			bc.Kind = NeuronKind.Phase1;
			root.UpdateState();

			Press(root, a);
			Press(root, b);
			Assert.True(a.IsWorldEnabled() && b.IsWorldEnabled());
			Assert.False(c.IsWorldEnabled());

			bc.Kind = NeuronKind.Neutral;
			Press(root, a);
			Press(root, b);
			Assert.True(a.IsWorldEnabled() && b.IsWorldEnabled() && c.IsWorldEnabled());
		}
	}
}
