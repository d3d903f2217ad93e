using System.Collections.Generic;
using App.Logic;
using Calls;
using Components;
using Execution;
using Model;
using Xunit;

namespace Game.Tests
{
	// The script engine: procedures built as the Calls/App.Logic node trees that the serializers
	// load, run by StandardEvaluator with the libraries it registers.
	public class ScriptTests
	{
		// The evaluator dispatches on string-table ids of its own. In the shipped game they decode
		// to the same words as the nodes' own type names; under the stand-in table they differ, so
		// these first-commit nodes get the evaluator's id here.
		class Const : ConstantNode { public override string GetTypeName() { return db.StringTable.Get(27104); } }
		class Invoke : InvokeNode { public override string GetTypeName() { return db.StringTable.Get(27212); } }
		class Compare : CompareCondition { public override string GetTypeName() { return db.StringTable.Get(27266); } }
		class Arith : ArithmeticExpression { public override string GetTypeName() { return db.StringTable.Get(27298); } }
		class ArrayLit : ArrayExpression { public override string GetTypeName() { return db.StringTable.Get(27198); } }
		class While : WhileStatement { public override string GetTypeName() { return db.StringTable.Get(27032); } }
		class Break : BreakStatement { public override string GetTypeName() { return db.StringTable.Get(27074); } }
		class Method : MethodCall { public override string GetTypeName() { return db.StringTable.Get(26954); } }
		class For : ForStatement { public override string GetTypeName() { return db.StringTable.Get(27046); } }
		class Cast : CastExpression { public override string GetTypeName() { return db.StringTable.Get(27322); } }

		// The libraries that GameSetup and the mini-games' modules add to the evaluator; they stay
		// registered after a quit.
		static ScriptTests()
		{
			Play.Boot();
		}

		internal static ExpressionNode C(object value)
		{
			var node = new Const();
			node.GetValue().SetFromObject(value);
			return node;
		}

		static ExpressionNode R(string name)
		{
			var node = new App.Logic.ReferenceNode();
			node.SetName(name);
			return node;
		}

		static T With<T>(T node, ArgumentList list, ExpressionNode[] items) where T : ExpressionNode
		{
			foreach (var item in items)
			{
				list.Add(item);
			}
			return node;
		}

		static ExpressionNode Call(string library, string function, params ExpressionNode[] args)
		{
			var node = new Invoke();
			node.SetTargetName(library);
			node.SetMethodName(function);
			return With(node, node.GetArguments(), args);
		}

		internal static StatementNode Do(string library, string function, params ExpressionNode[] args)
		{
			var node = new Method();
			node.Target = library;
			node.MethodName = function;
			foreach (var a in args) node.Arguments.Add(a);
			return node;
		}

		static ExpressionNode CallProc(string name, params ExpressionNode[] args)
		{
			var node = new CallNode();
			node.SetFunctionName(name);
			return With(node, node.GetArguments(), args);
		}

		static ExpressionNode Cmp(CompareMode mode, ExpressionNode left, ExpressionNode right)
		{
			var node = new Compare();
			node.SetComparison(mode);
			return With(node, node.GetOperands(), new[] { left, right });
		}

		static ExpressionNode Op(ArithmeticOp op, params ExpressionNode[] operands)
		{
			var node = new Arith();
			node.SetOperation(op);
			return With(node, node.GetOperands(), operands);
		}

		static StatementNode Set(string name, ExpressionNode value)
		{
			var node = new AssignmentStatement();
			node.GetTarget().Add(value);
			var target = new Calls.ReferenceNode();
			target.SetName(name);
			node.GetValues().Add(target);
			return node;
		}

		static StatementNode Ret(params ExpressionNode[] values)
		{
			var node = new ReturnStatement();
			foreach (var value in values)
			{
				node.GetValue().Add(value);
			}
			return node;
		}

		static StatementNode If(ExpressionNode condition, StatementNode[] then, params StatementNode[] otherwise)
		{
			var node = new IfStatement();
			node.GetCondition().Add(condition);
			foreach (var s in then) node.GetThenBranch().Add(s);
			foreach (var s in otherwise) node.GetElseBranch().Add(s);
			return node;
		}

		static StatementNode Loop(ExpressionNode condition, params StatementNode[] body)
		{
			var node = new While();
			node.Conditions().Add(condition);
			foreach (var s in body) node.Body().Add(s);
			return node;
		}

		internal static Procedure Proc(ScriptContainer module, string name, string[] parameters, string[] locals, params StatementNode[] body)
		{
			var procedure = new Procedure();
			procedure.SetKey(name);
			foreach (var p in parameters) procedure.GetParameters().Add(new VariableNode(p, ValueType.Dynamic));
			foreach (var l in locals) procedure.Variables.Add(new VariableNode(l, ValueType.Int));
			foreach (var s in body) procedure.GetCode().Add(s);
			module.Add(procedure);
			return procedure;
		}

		// Runs a procedure the way a CallStatement does and returns copies of its results, or null
		// when the run fails.
		static List<DataValue> Run(Procedure procedure, params object[] args)
		{
			var context = new ScriptContext();
			context.Attach(StandardEvaluator.Instance);
			context.BeginScope();
			context.PushValues(args);
			bool ok = StandardEvaluator.Instance.CallMethod(context, procedure);
			var results = new List<DataValue>();
			for (int i = 0; i < context.GetResultArgumentCount(); i++)
			{
				var copy = new DataValue();
				copy.CopyFrom(context.GetResult(i));
				results.Add(copy);
			}
			return ok ? results : null;
		}

		internal static List<DataValue> RunCall(string library, string function, params object[] args)
		{
			var module = new ScriptContainer();
			var constants = new List<ExpressionNode>();
			foreach (var a in args) constants.Add(a is ExpressionNode ? (ExpressionNode)a : C(a));
			return Run(Proc(module, "main", new string[0], new string[0], Ret(Call(library, function, constants.ToArray()))));
		}

		// Runs one library command as a statement of a procedure, its arguments passed as the
		// procedure's parameters; false when the call fails.
		internal static bool Act(string library, string function, params object[] args)
		{
			var names = new string[args.Length];
			var refs = new ExpressionNode[args.Length];
			for (int i = 0; i < args.Length; i++)
			{
				names[i] = "p" + i;
				refs[i] = R(names[i]);
			}
			return Run(Proc(new ScriptContainer(), "main", names, new string[0], Do(library, function, refs)), args) != null;
		}

		[Fact]
		public void ProcedureWithVariablesIfLoopAndCallOfAnotherProcedure()
		{
			var module = new ScriptContainer();
			Proc(module, "double", new[] { "x" }, new string[0], Ret(Op(ArithmeticOp.Multiply, R("x"), C(2))));
			// while (i < n) { i = i + 1; if (i < 3) total = total + double(i) else break } return total, i
			var main = Proc(module, "main", new[] { "n" }, new[] { "i", "total" },
				Loop(Cmp(CompareMode.Less, R("i"), R("n")),
					Set("i", Op(ArithmeticOp.Add, R("i"), C(1))),
					If(Cmp(CompareMode.Less, R("i"), C(3)),
						new[] { Set("total", Op(ArithmeticOp.Add, R("total"), CallProc("double", R("i")))) },
						new Break())),
				Ret(R("total"), R("i")));

			var results = Run(main, 10);
			Assert.NotNull(results);
			Assert.Equal(2, results.Count);
			Assert.Equal(6, results[0].AsInt());
			Assert.Equal(3, results[1].AsInt());
			// A second run starts its locals afresh.
			results = Run(main, 1);
			Assert.Equal(2, results[0].AsInt());
			Assert.Equal(1, results[1].AsInt());
			// The module runs it by name, with a host object, as the scene scripts do.
			Assert.True(module.RunScript(new object(), "main", 4));
		}

		[Fact]
		public void ForLoopOfTheDefaultTypeRunsItsBody()
		{
			// for i = 0, 4, 1 { n = n + 1 } return i, n
			var loop = new For();
			loop.SetVariableName("i");
			foreach (var e in new[] { C(0), C(4), C(1) }) loop.Children().Add(e);
			loop.Body().Add(Set("n", Op(ArithmeticOp.Add, R("n"), C(1))));
			var results = Run(Proc(new ScriptContainer(), "main", new string[0], new[] { "i", "n" }, loop, Ret(R("i"), R("n"))));
			Assert.Equal(new[] { 3, 4 }, results.ConvertAll(v => v.AsInt()).ToArray());
		}

		[Fact]
		public void BoolCastReadBackFromAFileStaysBool()
		{
			var cast = new Cast();
			cast.SetCastKind(ValueKind.Bool);
			var stream = new System.IO.MemoryStream();
			Assert.True(Serialization2.FormatRegistry.Save(stream, Serialization2.BinarySerializer.FileExtension, cast));
			var loaded = new Cast();
			Assert.True(Serialization2.FormatRegistry.Load(new System.IO.MemoryStream(stream.ToArray()), Serialization2.BinarySerializer.FileExtension, loaded));
			loaded.GetOperands().Add(C(5));
			var result = Run(Proc(new ScriptContainer(), "main", new string[0], new string[0], Ret(loaded)))[0];
			Assert.Equal(ValueKind.Bool, result.GetKind());
			Assert.True(result.AsBool());
		}

		[Fact]
		public void EngineRejectsUnknownNamesWrongArgumentsAndStopsAtBreakOutsideALoop()
		{
			var module = new ScriptContainer();
			var host = new object();
			Proc(module, "unknownFunction", new string[0], new string[0], Ret(Call("Math", "NoSuchFunction", C(1f))));
			Proc(module, "unknownLibrary", new string[0], new string[0], Ret(Call("NoSuchLibrary", "Cos", C(1f))));
			Proc(module, "unknownProcedure", new string[0], new string[0], Ret(CallProc("noSuchProcedure")));
			Proc(module, "tooFewArguments", new string[0], new string[0], Ret(Call("Math", "Cos")));
			Proc(module, "wrongType", new string[0], new string[0], Ret(Call("Math", "Cos", C("abc"))));
			Proc(module, "oneParameter", new[] { "x" }, new string[0], Ret(R("x")));
			Proc(module, "unknownVariable", new string[0], new string[0], Set("nothing", C(1)));
			Proc(module, "callWithTooFew", new string[0], new string[0], Ret(CallProc("oneParameter")));
			foreach (var name in new[] { "unknownFunction", "unknownLibrary", "unknownProcedure", "tooFewArguments", "wrongType", "unknownVariable", "callWithTooFew" })
			{
				Assert.False(module.RunScript(host, name), name);
			}
			Assert.False(module.RunScript(host, "oneParameter"));
			Assert.True(module.RunScript(host, "oneParameter", 1));

			// A break outside a loop ends the block: the return after it never runs.
			var stops = Proc(module, "breakOutside", new string[0], new[] { "a" }, Set("a", C(1)), new Break(), Ret(R("a")));
			var results = Run(stops);
			Assert.NotNull(results);
			Assert.Empty(results);
		}

		[Fact]
		public void MathAndNumberCommands()
		{
			Assert.Equal(1f, RunCall("Math", "Cos", 0f)[0].AsFloat());
			Assert.Equal(1f, RunCall("Math", "Log", (float)System.Math.E)[0].AsFloat(), 5);
			Assert.Equal(9, RunCall("Log", new App.Logging.MaxIntCommand().GetName(), 3, 9, 4)[0].AsInt());
			Assert.Equal(1.5f, RunCall("Log", new App.Logging.MinFloatCommand().GetName(), 2f, 1.5f)[0].AsFloat());
			Assert.Equal(7, RunCall("Log", new App.Logging.SumIntCommand().GetName(), 3, 4)[0].AsInt());
			Assert.Equal(5, RunCall("Log", new App.Logging.AbsIntNode().GetName(), -5)[0].AsInt());

			// The context commands set and read the running procedure's host object.
			var node = new Elements.SceneNode();
			var main = Proc(new ScriptContainer(), "main", new[] { "node" }, new string[0],
				Do("Log", new App.Logging.SetContextNode().GetName(), R("node")),
				Ret(Call("Log", new App.Logging.GetContextNode().GetName())));
			Assert.Same(node, Run(main, node)[0].AsObject());
			// The view size is the display's current size, width first.
			Viewport2.DisplayViewport.Instance.SetWindowSize(new Geometry.Size(640, 480));
			Viewport2.DisplayViewport.Instance.Refresh();
			var size = Viewport2.DisplayViewport.Instance.GetCurrentSize();
			Assert.Equal(new[] { (float)size.GetX(), (float)size.GetY() }, RunCall("Log", "GetViewSize").ConvertAll(v => v.AsFloat()).ToArray());
			// The editor flag is the application's paused state.
			Assert.False(RunCall("Log", "IsAppEditor")[0].AsBool());
			Core.ApplicationManager.Instance.SetPaused(true);
			try { Assert.True(RunCall("Log", "IsAppEditor")[0].AsBool()); }
			finally { Core.ApplicationManager.Instance.SetPaused(false); }
			// One answer per argument; an object that takes no drop answers false.
			var slot = new App.Widgets.SlotControl();
			((Presentation.DropTarget)slot).OnDragEnter(new Presentation.ViewState());
			Assert.Equal(new[] { true, false }, RunCall("Log", "IsDragOver", slot, new object()).ConvertAll(v => v.AsBool()).ToArray());
		}

		// The fast inverse square root: one bit-trick estimate and one Newton step.
		[Fact]
		public void FastInverseSquareRootOfFourIsAboutAHalf()
		{
			Assert.Equal(0.5f, MathUtil.InvSqrtFastAlt(4f), 2);
		}

		[Fact]
		public void StringCommands()
		{
			var parts = RunCall("String", new App.Strings.SplitCommand().GetName(), "a,b;c", ",;");
			Assert.Equal(new[] { "a", "b", "c" }, parts.ConvertAll(v => v.ToString()).ToArray());
			Assert.Equal("1-x", RunCall("String", new App.Strings.FormatCommand().GetName(), "{0}-{1}", 1, "x")[0].ToString());
			Assert.Equal("12", RunCall("String", new App.Strings.SumCommand().GetName(), 1, 2)[0].ToString());
		}

		[Fact]
		public void ArrayCommandsWorkOnAnArrayLiteral()
		{
			var module = new ScriptContainer();
			var literal = new ArrayLit();
			literal.GetElements().Add(C(10));
			literal.GetElements().Add(C(20));
			// a = [10, 20]; Add(a, 30); Insert(a, 0, 5); RemoveAt(a, 1); Set(a, 0, 7); Resize(a, 4);
			// Set(a, 3, 9); return Length(a), At(a, 0), At(a, 2), At(a, 3). Growing fills the new
			// slots from the pool, so a new slot takes a value.
			var main = Proc(module, "main", new string[0], new string[0]);
			main.Variables.Add(new VariableNode("a", ValueType.Object));
			foreach (var s in new[] {
				Set("a", literal),
				Do("Array", "Add", R("a"), C(30)),
				Do("Array", "Insert", R("a"), C(0), C(5)),
				Do("Array", "RemoveAt", R("a"), C(1)),
				Do("Array", "Set", R("a"), C(0), C(7)),
				Do("Array", "Resize", R("a"), C(4)),
				Do("Array", "Set", R("a"), C(3), C(9)),
				Ret(Call("Array", "Length", R("a")), Call("Array", "At", R("a"), C(0)), Call("Array", "At", R("a"), C(2)), Call("Array", "At", R("a"), C(3))) })
			{
				main.GetCode().Add(s);
			}
			var results = Run(main);
			Assert.Equal(new[] { 4, 7, 30, 9 }, results.ConvertAll(v => v.AsInt()).ToArray());
		}

		[Fact]
		public void AttributeAndNodeCommandsOnASceneNode()
		{
			var node = new Elements.SceneNode();
			node.SetKey("door");
			var module = new ScriptContainer();
			var main = Proc(module, "main", new[] { "node" }, new string[0],
				Do("Attribute", "SetInt", R("node"), C("count"), C(4)),
				Ret(Call("Attribute", "GetInt", R("node"), C("count")), Call("Nodes", "GetName", R("node"))));
			var results = Run(main, node);
			Assert.Equal(4, results[0].AsInt());
			Assert.Equal("door", results[1].ToString());
			string stored;
			Assert.True(node.TryGetUserAttribute("count", out stored));
			Assert.Equal("4", stored);
		}

		[Fact]
		public void SceneEntityCommandMovesASceneObject()
		{
			var element = new App.Drawing.SchematicElement();
			// The entity commands register under their hidden names (GetName()).
			Assert.True(Act("Scene", new App.Lookup.EntitySetPositionXCommand().GetName(), element, 5f));
			Assert.Equal(5f, element.GetOrigin().X);
			Assert.Equal(5f, RunCall("Scene", new App.Lookup.EntityGetPositionXCommand().GetName(), element)[0].AsFloat());
			// An object that is no scene element makes the command fail.
			Assert.False(Act("Scene", new App.Lookup.EntitySetPositionXCommand().GetName(), new object(), 5f));
		}

		// The Scene commands that take a value and then names act on every named object under the
		// root of the host's scene, the first name included.
		[Fact]
		public void SceneValueCommandsSetTheFirstNamedObjectToo()
		{
			var scene = new App.Drawing.Sequence();
			var lamp = new App.Drawing.SchematicElement();
			lamp.SetKey("lamp");
			scene.GetRoot().AddChild(lamp);
			var module = new ScriptContainer();
			Proc(module, "dim", new string[0], new string[0],
				Do("Scene", new App.Lookup.SetColorRCommand().GetName(), C(0.25f), C("lamp")),
				Do("Scene", new App.Lookup.SetScaleYCommand().GetName(), C(2f), C("lamp")));
			Assert.True(module.RunScript(scene, "dim"));
			Assert.Equal(0.25f, lamp.GetTint().RedFraction(), 2);
			Assert.Equal(2f, lamp.GetScale().Y);
		}

		// The Complete action resets an open skip bar, also one shown for an object that has no
		// script of its own.
		[Fact]
		public void CompleteResetsASkipBarShownForAPlainObject()
		{
			string bar = db.StringTable.pae(73804);
			App.Windows.SkipPanel.ShowFor(new App.Drawing.SceneObject(), 0.5f);
			Assert.NotNull(App.Widgets.WindowManager.Instance.FindWindow(bar));
			try
			{
				Assert.True(Act("Game", new GameActions2.CompleteAction().GetName()));
			}
			finally
			{
				App.Widgets.WindowManager.Instance.CloseWindow(bar);
			}
		}

		[Fact]
		public void GuiCommandsOpenAndCloseAForm()
		{
			var page = RunCall("Gui", "OpenForm", "frm_script")[0].AsObject() as App.Widgets.PageModule;
			Assert.NotNull(page);
			Assert.Same(page, App.Widgets.WindowManager.Instance.FindWindow("frm_script"));
			Assert.True(RunCall("Gui", "CloseForm", "frm_script")[0].AsBool());
			Assert.Null(App.Widgets.WindowManager.Instance.FindWindow("frm_script"));
			Assert.False(RunCall("Gui", "CloseForm", "frm_script")[0].AsBool());
		}

		[Fact]
		public void VariableCommandsSetIncreaseAndReadAGlobalVariable()
		{
			// A game variable is declared, with its kind, in the global scope that GameSetup loads.
			var declared = new VariableTree.Variable();
			declared.SetName("score");
			declared.SetDataKind(Components.ValueKind.Int);
			Services.Singleton.Instance.GetScopeStore().Add(declared);
			Assert.True(Act("Variable", "SetValue", "score", 3));
			Assert.True(Act("Variable", "IncValue", "score", 2));
			Assert.Equal(5, RunCall("Variable", "GetValue", "score")[0].AsInt());
			Assert.True(Act("Variable", "DecValue", "score", 1));
			Assert.Equal(4, RunCall("Variable", "GetValue", "score")[0].AsInt());
			// A flag is raised by IncValue and cleared again by DecValue.
			var flag = new VariableTree.Variable();
			flag.SetName("flag");
			flag.SetDataKind(Components.ValueKind.Bool);
			Services.Singleton.Instance.GetScopeStore().Add(flag);
			Assert.True(Act("Variable", "IncValue", "flag", true));
			Assert.True(RunCall("Variable", "GetValue", "flag")[0].AsBool());
			Assert.True(Act("Variable", "DecValue", "flag", true));
			Assert.False(RunCall("Variable", "GetValue", "flag")[0].AsBool());
			// An undeclared variable has no kind to take a value: setting it is ignored.
			Assert.True(Act("Variable", "SetValue", "undeclared", 3));
			Assert.Equal(0, RunCall("Variable", "GetValue", "undeclared")[0].AsInt());
		}

		[Fact]
		public void AudioCommandPlaysASoundResourceOnABundle()
		{
			Play.WithResourceFile("beep.wav", new byte[64], () =>
			{
				// A bundle that GameSetup adds for sounds, loaded through GameBootstrap's loader.
				string bundle = db.StringTable.Get(60798);
				var sound = Resources.ResourceManager.Instance.CreateResource<Resources.SoundResource>("beep", "script", "beep.wav");

				Assert.True(Act("Audio", "PlaySound", bundle, "beep", 1f, 0f));
				Assert.Equal(1, sound.GetLoadedSound().GetPlayerCount());
				// An unknown bundle plays nothing, and the command still succeeds.
				Assert.True(Act("Audio", "PlaySound", "nobundle", "beep", 1f, 0f));
				Assert.Equal(1, sound.GetLoadedSound().GetPlayerCount());
			});
		}

		[Fact]
		public void ExecuteGlobalProcedureRunsItWithTheArgumentsAfterItsName()
		{
			Proc(ScriptCommands.GlobalProcedures.Instance, "twice", new[] { "x" }, new string[0], Ret(Op(ArithmeticOp.Multiply, R("x"), C(2))));
			Assert.Equal(42, RunCall("Game", "ExecuteGlobalProcedure", "twice", 21)[0].AsInt());
			// An unknown name, no name, or a procedure's missing argument makes the call fail.
			Assert.Null(RunCall("Game", "ExecuteGlobalProcedure", "noSuchProcedure", 21));
			Assert.Null(RunCall("Game", "ExecuteGlobalProcedure"));
			Assert.Null(RunCall("Game", "ExecuteGlobalProcedure", "twice"));
		}

		// GameKit's scene commands look up their belt or puzzle by name under the root of the
		// script's host; the maze commands take the maze and a vertex index.
		[Fact]
		public void GameKitSceneCommandsRestartABeltAndAPuzzleAndSwitchAMazeVertex()
		{
			var root = new App.Drawing.SceneObject();
			var belt = new Beams.ConveyorBelt();
			belt.SetKey("belt");
			belt.SetStartAnchorName("a");
			var anchor = new Beams.ConveyorAnchor();
			anchor.SetKey("a");
			belt.AddChild(anchor);
			var puzzle = new Beams.PuzzleBoard();
			puzzle.SetKey("puzzle");
			var maze = new Beams.MazeNetwork();
			var vertex = new Maze.Graph.Vertex();
			vertex.SetIsActive(true);
			maze.GetVertices().Add(vertex);
			root.AddChild(belt);
			root.AddChild(puzzle);
			root.AddChild(maze);
			root.UpdateState();
			anchor.OnDisengaged(default, Geometry.Vector22.Zero);
			Assert.True(anchor.GetPressed());
			puzzle.AddChild(new App.Drawing.SceneObject());

			var module = new ScriptContainer();
			Proc(module, "restart", new string[0], new string[0], Do("GameKit.Scene", "BeltRestart", C("belt")), Do("GameKit.Scene", "PuzzleRestart", C("puzzle")));
			Proc(module, "missing", new string[0], new string[0], Do("GameKit.Scene", "BeltRestart", C("nothing")));
			Assert.True(module.RunScript(maze, "restart"));
			Assert.False(anchor.GetPressed());
			Assert.True(anchor.GetEnabledOverride());
			Assert.True(puzzle.IsEmpty());
			Assert.False(module.RunScript(maze, "missing"));
			Assert.False(module.RunScript(new object(), "restart"));

			Assert.True(Act("GameKit.Scene", "Maze.Vertex.SetEnable", maze, 0, false));
			Assert.False(vertex.GetIsActive());
			Assert.True(Act("GameKit.Scene", "Maze.Vertex.SetEnable", maze, 0, true));
			Assert.True(RunCall("GameKit.Scene", "Maze.Vertex.GetEnable", maze, 0)[0].AsBool());
			Assert.Null(RunCall("GameKit.Scene", "Maze.Vertex.GetEnable", maze, 1));
			Assert.False(Act("GameKit.Scene", "Maze.Vertex.SetEnable", new object(), 0, true));
		}

		[Fact]
		public void GameKitDialogCommandsShowAndHideTheInfoDialog()
		{
			var windows = App.Widgets.WindowManager.Instance;
			Assert.True(Act("GameKit.Dialogs", "ShowInfoDialog", "hello"));
			string opened = db.StringTable.pae(73480), closed = db.StringTable.pae(73504);
			Assert.IsType<App.Windows.InfoDialog>(windows.FindWindow(opened).Form);
			// InfoDialog opens its window under id 73480 and closes it under id 73504: the shipped
			// strings match, the ids don't, so the window is also opened under the closing id here.
			windows.OpenWindow<App.Windows.InfoDialog>(closed);
			Assert.True(Act("GameKit.Dialogs", "HideInfoDialog"));
			Assert.Null(windows.FindWindow(closed));
			windows.CloseWindow(opened);
		}

		[Fact]
		public void Match3CommandsReadABoardSceneAndItsElements()
		{
			var scene = (Match3.Scene.BoardScene)Registry.NodeFactory.Instance.Allocate(new Match3.Scene.BoardScene().GetTypeName());
			var field = scene.GetBoard();
			Assert.Same(field, RunCall("Match3.Scene", "Get field", scene)[0].AsObject());
			Assert.Equal(field.GetClearedCount(), RunCall("Match3.Scene", "Get burnt plate count", scene)[0].AsInt());
			Assert.Equal(field.GetSettledCount(), RunCall("Match3.Scene", "Get max plate count", scene)[0].AsInt());
			Assert.Null(RunCall("Match3.Scene", "Get field", field));

			Assert.True(Act("Match3.Elements", "Add element", field, 1, 7));
			Assert.False(Act("Match3.Elements", "Add element", scene, 1, 7));
			var element = new CellGrid.BoardElement();
			element.SetPosition(new Geometry.Vector22(3, 4));
			element.Refresh();
			Assert.Equal(new[] { 3f, 4f }, RunCall("Match3.Elements", "Get world position", element).ConvertAll(v => v.AsFloat()).ToArray());
			// An element on no board has no image, nor has a piece of a kind the board has no skin for.
			Assert.Null(RunCall("Match3.Elements", "Get image", element));
			field.GetCells().Resize(1, 1);
			field.RefreshCellMap();
			field.GetCells().ItemAt(0).SetEnabled(true);
			Assert.Null(RunCall("Match3.Elements", "Get image", field.AssignPiece(field.GetCells().ItemAt(0))));
		}

		[Fact]
		public void GameActionSetsTheObjectiveAndFailsWithoutItsScreen()
		{
			Assert.True(Act("Game", new GameActions2.SetObjectiveAction().GetName(), "find the key"));
			Assert.Equal("find the key", Sessions.Session.Instance.ErrorMessage2);
			// With no main game screen open the HUD action fails, and the failure is reported.
			Assert.False(Act("Game", new GameActions2.SetHudVisibilityAction().GetName(), true));
		}

		class Switch : SwitchStatement { public override string GetTypeName() { return db.StringTable.Get(27016); } }

		[Fact]
		public void SwitchWhoseMatchingCaseFailsDoesNotRunTheDefault()
		{
			// switch (v) { case 1: Math.NoSuchFunction() default: a = 2 } return a
			var statement = new Switch();
			statement.Expressions().Add(R("v"));
			var one = new CaseNode();
			one.CaseValue().SetInt(1);
			one.Add(Do("Math", "NoSuchFunction"));
			statement.Cases().Add(one);
			statement.Body().Add(Set("a", C(2)));
			var main = Proc(new ScriptContainer(), "main", new[] { "v" }, new[] { "a" }, statement, Ret(R("a")));
			Assert.Equal(2, Run(main, 5)[0].AsInt());
			// The failing case fails the script; the default does not cover it up.
			Assert.Null(Run(main, 1));
		}
	}
}
