using System;
using App.Drawing;
using App.Modules;
using Beams;
using Geometry;
using Registry;
using Xunit;

namespace Game.Tests
{
	// The mini-games as their registries create them: GameKit's and Match3's modules add their
	// node providers to NodeFactory, and every node here is allocated by its type name.
	public class MiniGameTests
	{
		static MiniGameTests()
		{
			new GameKit.GameKitExtension().RegisterHandlers(ModuleCollection.Instance);
			new Match3.Extension.MatchExtensionPlugin().RegisterHandlers(ModuleCollection.Instance);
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
			int count = 0;
			foreach (var module in new[] { kit, match3 })
				foreach (Components2.IAllocator allocator in (System.Collections.IEnumerable)module)
				{
					SceneObject node = NodeFactory.Instance.Allocate(allocator.TypeName);
					Assert.Equal(allocator.TypeName, node.GetTypeName());
					SceneObject root = NodeFactory.Instance.Allocate(new SceneObject().GetTypeName());
					Assert.True(root.AddChild(node));
					Assert.Same(root, node.GetParent());
					root.UpdateState();
					count++;
				}
			Assert.Equal(31, count);
			var board = (Match3.Scene.BoardScene)NodeFactory.Instance.Allocate(new Match3.Scene.BoardScene().GetTypeName());
			Assert.IsType<CellGrid.TileBoard>(board.GetBoard());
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
			((Presentation.DropTarget)tiles[1]).OnDrop(drag);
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
			Assert.NotEqual(0, grid.GetCells().GetVertex(0, 0).Style.ium);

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
	}
}
