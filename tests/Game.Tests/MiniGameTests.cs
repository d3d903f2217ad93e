using System;
using App.Drawing;
using Beams;
using Geometry;
using Registry;
using Serialization2;
using Xunit;

namespace Game.Tests
{
	// The mini-games as their registries create them: GameKit's and Match3's modules add their
	// node providers to NodeFactory, and every node here is allocated by its type name.
	public class MiniGameTests
	{
		public MiniGameTests()
		{
			Play.Boot();
		}

		static T Make<T>(string key) where T : SceneObject, new()
		{
			T node = (T)NodeFactory.Instance.Allocate(new T().GetTypeName());
			Assert.NotNull(node);
			node.SetKey(key);
			return node;
		}

		static Gear MakeGear(string key, float radius, float x, float y)
		{
			Gear gear = Make<Gear>(key);
			gear.SetRadius(radius);
			gear.SetOrigin(new Vector22(x, y));
			return gear;
		}

		[Fact]
		public void GearsMeshOnAPivotAndTurnByTheirRatio()
		{
			SceneObject root = NodeFactory.Instance.Allocate(new SceneObject().GetTypeName());
			GearBox box = Make<GearBox>("box");
			Gear driver = MakeGear("driver", 16, 0, 0);
			driver.SetIsDriver(true);
			Gear big = MakeGear("big", 32, 200, 0), loose = MakeGear("loose", 16, 100, 100);
			loose.SetHomePosition(new Vector22(100, 100));
			GearBinding pivot = Make<GearBinding>("pivot");
			pivot.SetOrigin(new Vector22(48, 0));
			box.AddChild(driver); box.AddChild(pivot); box.AddChild(big); box.AddChild(loose);
			root.AddChild(box);

			// Dropped near the free pivot, the big gear seats on it and meshes with the driver.
			box.AddGear(big);
			big.SetOrigin(new Vector22(45, 3));
			box.SnapGear(big);
			Assert.Equal(new Vector22(48, 0), big.GetOrigin());
			Assert.Equal("big", pivot.GetAxis());
			// Dropped where no pivot is free, a gear goes home unmeshed.
			box.AddGear(loose);
			loose.SetOrigin(new Vector22(60, 60));
			box.SnapGear(loose);
			Assert.Equal(new Vector22(100, 100), loose.GetOrigin());
			root.UpdateState();

			driver.SetAngle(0.2f);
			root.UpdateState();
			Assert.Equal(-0.1f, big.GetAngle(), 4);
			Assert.Equal(0f, loose.GetAngle());
		}

		// Every scene object the two game modules register is made under its own type name, and
		// joins a parent and updates: the board scene builds its match-3 field on the way.
		[Fact]
		public void EveryRegisteredGameNodeIsMadeByNameAndJoinsTheScene()
		{
			Assert.True(NodeFactory.Instance.TryGetModule("GameKit.Nodes", out var kit));
			Assert.True(NodeFactory.Instance.TryGetModule("Match3.Nodes", out var match3));
			foreach (var module in new[] { kit, match3 })
				foreach (Components2.IAllocator allocator in (System.Collections.IEnumerable)module)
				{
					SceneObject node = NodeFactory.Instance.Allocate(allocator.TypeName);
					Assert.Equal(allocator.TypeName, node.GetTypeName());
					SceneObject root = NodeFactory.Instance.Allocate(new SceneObject().GetTypeName());
					Assert.True(root.AddChild(node));
					Assert.Same(root, node.GetParent());
					root.UpdateState();
				}
			var board = (Match3.Scene.BoardScene)NodeFactory.Instance.Allocate(new Match3.Scene.BoardScene().GetTypeName());
			Assert.IsType<CellGrid.TileBoard>(board.GetBoard());
		}

		// A board scene saved with its cells enabled, which the writer skips as the default, and
		// read back as a scene's nodes are: its cells are enabled again.
		[Fact]
		public void AMatch3BoardReadBackKeepsItsEnabledCells()
		{
			string name = new Match3.Scene.BoardScene().GetTypeName();
			var board = (Match3.Scene.BoardScene)NodeFactory.Instance.Allocate(name);
			board.GetBoard().GetCells().Resize(3, 3);
			board.GetBoard().GetCells().ForEachItem(cell => cell.SetEnabled(true));
			var data = new System.IO.MemoryStream();
			Assert.True(FormatRegistry.Save(data, BinarySerializer.FileExtension, board));
			var loaded = (Match3.Scene.BoardScene)NodeFactory.Instance.Allocate(name);
			Assert.True(FormatRegistry.Load(new System.IO.MemoryStream(data.ToArray()), BinarySerializer.FileExtension, loaded));
			int enabled = 0;
			loaded.GetBoard().GetCells().ForEachItem(cell => enabled += cell.IsEnabled() ? 1 : 0);
			Assert.Equal("9 of 9", enabled + " of " + loaded.GetBoard().GetCells().Count);
		}

		// Press-in-order belt: only the anchor the last press enabled can be pressed next; pressing
		// the last one presses every anchor.
		[Fact]
		public void BeltAnchorsArePressedOnlyInTheirOrder()
		{
			SceneObject root = NodeFactory.Instance.Allocate(new SceneObject().GetTypeName());
			ConveyorBelt belt = Make<ConveyorBelt>("belt");
			belt.SetStartAnchorName("a");
			var anchors = new ConveyorAnchor[3];
			for (int i = 0; i < 3; i++)
			{
				anchors[i] = Make<ConveyorAnchor>("abc".Substring(i, 1));
				if (i < 2)
				{
					var link = new Links.EntityLink<ConveyorAnchor>();
					link.TargetName("abc".Substring(i + 1, 1));
					anchors[i].GetChildren2().Add(link);
				}
				belt.AddChild(anchors[i]);
			}
			root.AddChild(belt);
			root.UpdateState();
			Assert.True(anchors[0].GetEnabledOverride());
			Assert.False(anchors[2].GetEnabledOverride());

			anchors[2].OnDisengaged(default, Vector22.Zero);	// out of order: refused
			Assert.False(anchors[2].GetPressed());
			foreach (ConveyorAnchor anchor in anchors)
			{
				anchor.OnDisengaged(default, Vector22.Zero);
				root.UpdateState();
				Assert.True(anchor.GetPressed(), anchor.GetKey());
			}
			Assert.Equal("c", belt.GetAnchorName());
		}

		// A tile's drag data as the drop targets read it. SwapTrigger.OnDragEnter accepts only a
		// drag whose type name is StringTable.Get(77914), while FrameEvent names itself "image":
		// with hidden strings standing as ids, this stand-in answers to the id the reader uses.
		class TileDrag : FrameEvent, Presentation.IDragTarget
		{
			public TileDrag(string name, uint offset) : base(name, 0, offset) { }
			public new string GetTypeName() { return db.StringTable.Get(77914); }
		}

		// Swap tiles: a tile dragged onto a slot of its own target frame swaps images with it; a
		// slot of another frame refuses the drop.
		[Fact]
		public void SwapTilesSwapOnlyOnTheirTargetSlot()
		{
			SceneObject root = NodeFactory.Instance.Allocate(new SceneObject().GetTypeName());
			var tiles = new SwapTrigger[3];
			for (int i = 0; i < 3; i++)
			{
				tiles[i] = Make<SwapTrigger>("t" + i);
				tiles[i].SetText("img" + i);
				tiles[i].SetTargetFrame(i < 2 ? 1u : 2u);
				root.AddChild(tiles[i]);
			}
			root.UpdateState();
			var drag = new Presentation.ViewState();
			drag.SetCurrentPage(new TileDrag("img0", 1));
			drag.SetNavigator(tiles[0]);

			((Presentation.DropTarget)tiles[2]).OnDragEnter(drag);
			Assert.False(drag.GetIsReady());
			((Presentation.DropTarget)tiles[1]).OnDragEnter(drag);
			Assert.True(drag.GetIsReady());
			((Presentation.DropTarget)tiles[1]).OnDragDropped(drag);
			Assert.Equal("img0", tiles[1].GetText());
			Assert.Equal("img1", tiles[0].GetText());
		}

		// Touch/wipe grid: a press and a drag clear the corners they pass; once every corner of a
		// cell is wiped the cell no longer takes the pointer. A disabled grid ignores the touch.
		[Fact]
		public void WipeGridClearsTheCornersThePointerPasses()
		{
			SceneObject root = NodeFactory.Instance.Allocate(new SceneObject().GetTypeName());
			CellGrid2 grid = Make<CellGrid2>("grid");
			var cells = new App.Geometry.VertexGrid<App.Geometry.Vector2Tagged>(2, 2);
			cells.FillFromQuad(new Geometry.Quad(100, 100));
			grid.SetCells(cells);
			root.AddChild(grid);
			root.UpdateState();
			Assert.True(grid.AcceptsPoint(Vector22.Zero));

			grid.SetEnabledOverride(false);
			root.UpdateState();
			grid.OnEngaged(default, new Vector22(-50, -50));
			Assert.NotEqual(0, grid.GetCells().GetVertex(0, 0).Style.AlphaByte);

			grid.SetEnabledOverride(true);
			root.UpdateState();
			grid.OnEngaged(default, new Vector22(-50, -50));
			grid.OnRedirected(new Vector22(50, -50));
			grid.OnRedirected(new Vector22(-50, 50));
			root.UpdateState();
			Assert.True(grid.AcceptsPoint(Vector22.Zero));
			grid.OnRedirected(new Vector22(50, 50));
			grid.OnDisengaged(default, new Vector22(50, 50));
			root.UpdateState();
			Assert.False(grid.AcceptsPoint(Vector22.Zero));
		}

		// Rotator: a handle's turn (its player's start and stop events) shifts the elements one
		// cell along its linked cells; the buttons are off while it turns. Each cell shows its
		// element solved once it holds its target element.
		[Fact]
		public void RotatorTurnShiftsElementsIntoTheirTargetCells()
		{
			SceneObject root = NodeFactory.Instance.Allocate(new SceneObject().GetTypeName());
			Rotator rotator = Make<Rotator>("rotator");
			var button = new ButtonWidget();
			RotatorHandle handle = Make<RotatorHandle>("handle");
			var cells = new RotatorCell[2];
			var elements = new RotatorElement[2];
			for (int i = 0; i < 2; i++)
			{
				elements[i] = Make<RotatorElement>("e" + i);
				elements[i].SetElementIndex(i);
				cells[i] = Make<RotatorCell>("c" + i);
				cells[i].SetTargetIndex(i);
				cells[i].SetElementName("e" + (1 - i));
				var link = new Links.EntityLink<RotatorCell>();
				link.TargetName("c" + i);
				handle.GetCells().Add(link);
				rotator.AddChild(cells[i]);
				rotator.AddChild(elements[i]);
			}
			rotator.AddChild(handle);
			rotator.AddChild(button);
			root.AddChild(rotator);
			root.UpdateState();
			Assert.Same(elements[1], cells[0].GetElement());
			Assert.Equal(0u, elements[0].GetItemIndex());

			handle.GetPlayback().OnStart();
			root.UpdateState();
			Assert.False(button.IsWorldEnabled());
			handle.GetPlayback().OnStop();
			root.UpdateState();
			Assert.True(button.IsWorldEnabled());
			for (int i = 0; i < 2; i++)
			{
				Assert.Same(elements[i], cells[i].GetElement());
				Assert.Equal(1u, elements[i].GetItemIndex());
			}
		}

		// Slider: a pressed piece slides along its cell's link (the link's track) into the free
		// cell; in the cell of its own order it is solved. A piece with no free neighbour is off.
		[Fact]
		public void SliderPieceSlidesIntoItsTargetCell()
		{
			SceneObject root = NodeFactory.Instance.Allocate(new SceneObject().GetTypeName());
			Slide slide = Make<Slide>("slide");
			var cells = new SlideCell[3];
			for (int i = 0; i < 3; i++)
			{
				cells[i] = Make<SlideCell>("c" + i);
				cells[i].SetIndex(i);
				slide.AddChild(cells[i]);
			}
			SlideElement piece = Make<SlideElement>("p"), stuck = Make<SlideElement>("s");
			piece.SetOrder(1);
			stuck.SetOrder(2);
			cells[0].SetElementName("p");
			cells[2].SetElementName("s");
			slide.AddChild(piece);
			slide.AddChild(stuck);
			foreach (var (from, to) in new[] { (0, 1), (2, 0) })
			{
				var link = new Appearance.NeuronList();
				link.TargetName("c" + to);
				link.GetTemplate().AddKeyAtFrame(0);
				link.GetTemplate().AddKeyAtFrame(2);
				link.GetTemplate().SetWrapMode(Animation.TrackMode.Once);
				cells[from].GetConnections().Add(link);
			}
			root.AddChild(slide);
			root.UpdateState();
			Assert.False(stuck.IsWorldEnabled());
			Assert.True(piece.IsWorldEnabled());
			Assert.False(piece.GetIsPaused());

			stuck.OnAttached(null);
			stuck.OnDisengaged(default, Vector22.Zero);
			piece.OnAttached(null);
			piece.OnDisengaged(default, Vector22.Zero);
			for (int i = 0; i < 10; i++)
			{
				root.UpdateTree(0.1f);
				root.UpdateState();
			}
			Assert.Same(cells[2], stuck.GetActiveCell());
			Assert.Same(cells[1], piece.GetActiveCell());
			Assert.Equal("p", cells[1].GetElementName());
			Assert.True(piece.GetIsPaused());
		}

		// Match-3: two taps on neighbouring tiles swap them (taps on tiles apart swap nothing); a swap
		// that makes a line of three clears it and the board refills and settles, and a swap that
		// makes none is swapped back.
		[Fact]
		public void Match3SwapClearsALineOrIsUndone()
		{
			SceneObject root = NodeFactory.Instance.Allocate(new SceneObject().GetTypeName());
			var scene = (Match3.Scene.BoardScene)NodeFactory.Instance.Allocate(new Match3.Scene.BoardScene().GetTypeName());
			CellGrid.FieldGrid board = scene.GetBoard();
			board.GetCells().Resize(2, 4);
			board.RefreshCellMap();
			ushort[] colours = { 0, 1, 0, 0, 2, 3, 2, 3 };
			for (int c = 0; c < 8; c++)
			{
				CellGrid.Cell cell = board.GetCells().ItemAt(c);
				cell.SetEnabled(true);
				board.AssignPiece(cell).SetLayerIndex(colours[c]);
			}
			root.AddChild(scene);
			Action<int> tap = c => scene.OnEngaged(default, (Vector22)board.GetMover().CellToPixel(board.GetCells().ItemAt(c).Location));
			Action settle = () => { for (int f = 0; f < 120; f++) { root.UpdateTree(1 / 30f); root.UpdateState(); } };

			CellGrid.BoardElement kept = board.GetCells().ItemAt(4).Visual();
			tap(4); tap(6);		// not neighbours: no swap
			Assert.Same(kept, board.GetCells().ItemAt(4).Visual());
			tap(4); tap(5);		// 2,3 -> 3,2: no line
			Assert.Same(kept, board.GetCells().ItemAt(5).Visual());
			settle();
			Assert.Same(kept, board.GetCells().ItemAt(4).Visual());

			CellGrid.BoardElement moved = board.GetCells().ItemAt(1).Visual();
			tap(0); tap(1);		// 0,1,0,0 -> 1,0,0,0: a line of three
			Assert.Same(moved, board.GetCells().ItemAt(0).Visual());
			settle();
			// The line went and new pieces (of random colours) fell into its cells; the board is
			// idle again with no line left.
			Assert.True(board.IsBusy());
			for (int c = 0; c < 8; c++)
				Assert.False(board.GetCells().ItemAt(c).Visual().IsHighlighted());
			Assert.False(board.GetCells().ItemAt(1).Visual().GetLayerIndex() == board.GetCells().ItemAt(2).Visual().GetLayerIndex()
				&& board.GetCells().ItemAt(2).Visual().GetLayerIndex() == board.GetCells().ItemAt(3).Visual().GetLayerIndex());
		}

		// A match-3 field of nine colours that waits for a match clears its commonest colour,
		// here the ninth.
		[Fact]
		public void Match3FieldOfNineColoursClearsItsCommonestColourWhileWaiting()
		{
			SceneObject root = NodeFactory.Instance.Allocate(new SceneObject().GetTypeName());
			var scene = (Match3.Scene.BoardScene)NodeFactory.Instance.Allocate(new Match3.Scene.BoardScene().GetTypeName());
			CellGrid.FieldGrid board = scene.GetBoard();
			board.SetColorCount(9);
			board.GetCells().Resize(2, 4);
			board.RefreshCellMap();
			ushort[] colours = { 8, 1, 8, 2, 3, 8, 4, 5 };
			for (int c = 0; c < 8; c++)
			{
				CellGrid.Cell cell = board.GetCells().ItemAt(c);
				cell.SetEnabled(true);
				board.AssignPiece(cell).SetLayerIndex(colours[c]);
			}
			root.AddChild(scene);
			board.SetFlag(CellGrid.FieldFlag.AwaitingMatch, true);
			root.UpdateTree(1 / 30f);
			root.UpdateState();
			// The pieces of the ninth colour, and only they, start to clear.
			for (int c = 0; c < 8; c++)
				Assert.Equal(colours[c] == 8, board.GetCells().ItemAt(c).Visual().IsBusy());
		}

		// A polygon emitter whose outline is flat, level or slanted, or that is disposed, has
		// nothing inside to spawn in: in its default mode a spawn makes no particle at once.
		[Fact]
		public void FlatPolygonEmitterSpawnsNoParticle()
		{
			var emitter = (Effects2.PolygonEmitter)Pools.NodePool.Instance.Allocate(Effects2.PolygonEmitter.PolygonEmitterName);
			emitter.SetPoints(new PointList(new[] { new Vector22(-16, 0), new Vector22(0, 0), new Vector22(16, 0) }));
			emitter.UpdateState();
			void SpawnsNothingAtOnce()
			{
				Vector22 position = Vector22.Zero, velocity = Vector22.Zero;
				var spawn = System.Threading.Tasks.Task.Run(() => emitter.ComputeSpawn(ref position, ref velocity));
				Assert.True(spawn.Wait(2000));
				Assert.False(spawn.Result);
			}
			SpawnsNothingAtOnce();

			emitter.SetPoints(new PointList(new[] { new Vector22(-16, -16), new Vector22(0, 0), new Vector22(16, 16) }));
			emitter.UpdateState();
			SpawnsNothingAtOnce();

			emitter.SetPoints(new PointList(new[] { new Vector22(-16, 0), new Vector22(0, 16), new Vector22(16, 0) }));
			emitter.UpdateState();
			emitter.Dispose();
			SpawnsNothingAtOnce();
		}

		// The drawing side's polygon emitter, spawning inside its outline: three points on one
		// slanted line have bounds with width and height but no inside, so it makes no particle
		// at once, also where it is placed and turned in its scene; a triangle still spawns a
		// particle inside it.
		[Fact]
		public void SlantedFlatDrawingPolygonEmitterSpawnsNoParticle()
		{
			PolygonEmitter emitter = Make<PolygonEmitter>("sparks");
			emitter.SetMode(Effects2.EmitterMode.INSIDE);
			emitter.SetPolygon(new PointList(new[] { new Vector22(-16, -16), new Vector22(0, 0), new Vector22(16, 16) }));
			Vector22 position = Vector22.Zero, velocity = Vector22.Zero;
			for (int placed = 0; placed < 2; placed++)
			{
				emitter.UpdateState();
				var spawn = System.Threading.Tasks.Task.Run(() => emitter.ComputeEmission(ref position, ref velocity));
				Assert.True(spawn.Wait(2000));
				Assert.False(spawn.Result);
				emitter.SetOrigin(new Vector22(100.1f, 50.3f));
				emitter.SetAngle(0.7f);
			}

			emitter.SetPolygon(new PointList(new[] { new Vector22(-16, -16), new Vector22(16, -16), new Vector22(16, 16) }));
			emitter.UpdateState();
			Assert.True(emitter.ComputeEmission(ref position, ref velocity));
			Assert.True(emitter.GetWorldPolygon().Contains(position));
		}
	}
}
