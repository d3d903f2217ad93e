using System;
using System.IO;
using System.Text;
using Animation;
using App.Animation;
using App.Drawing;
using Core2;
using Geometry;
using Serialization2;
using Xunit;
using S = db.StringTable;

namespace Game.Tests
{
	// A scene is a Sequence whose root holds scene objects that the loader creates by type name
	// through Registry.NodeFactory; positions live in each object's animation keys.
	public class SceneTests
	{
		// The stand-in StringTable gives every string id its own text, so the type-name keys the
		// reader looks up (46988 to allocate a list item, 47008 to find a named child, 47028 to
		// match a node) differ; in the product they are one word. Each object carries all three.
		static string Node(string type, string body, string allocated = null)
		{
			return "{\"46988\":\"" + (allocated ?? type) + "\",\"47008\":\"" + type + "\",\"47028\":\"" + type + "\"," + body + "}";
		}

		// A key holds its frame (8190), the position (8570) and, for a quad, its corners (8794).
		// A track allocates keys under id 45806, while a key names its type "key" (the same word in
		// the product).
		static string Key(string body)
		{
			return Node(Keyframe.KeyAttributeName, body, S.Get(45806));
		}

		static string Track(params string[] keys)
		{
			return Node("animation", "\"47088\":[" + string.Join(",", keys) + "]");
		}

		static string SceneText()
		{
			string knob = Node(new TextLabel().GetTypeName(), "\"" + S.Get(1382) + "\":\"knob\",\"47110\":[" +
				Track(Key("\"" + S.Get(8190) + "\":0,\"" + S.Get(8570) + "\":\"1;2\"")) + "]");
			string door = Node(new App.Drawing.Quad().GetTypeName(), "\"" + S.Get(1382) + "\":\"door\",\"" + S.Get(7916) + "\":false,\"hint\":\"open me\",\"47110\":[" +
				Track(Key("\"" + S.Get(8190) + "\":0,\"" + S.Get(8570) + "\":\"10;20\",\"" + S.Get(8794) + "\":\"0;0;30;0;30;40;0;40\""),
					Key("\"" + S.Get(8190) + "\":10,\"" + S.Get(8570) + "\":\"110;20\",\"" + S.Get(8794) + "\":\"0;0;30;0;30;40;0;40\"")) + "," +
				Node("children", "\"47088\":[" + knob + "]") + "]");
			string root = Node(new RootElement().GetTypeName(), "\"47110\":[" + Node("children", "\"47088\":[" + door + "]") + "]");
			return Node(new Sequence().GetTypeName(), "\"47110\":[" + root + "]");
		}

		// Element.Load's call, on a stream instead of a mounted path: the scene's own filters, whose
		// after-filter applies each loaded object's first key.
		static Sequence Load(string format, byte[] data)
		{
			var scene = new Sequence();
			Assert.True(FormatRegistry.Load(new MemoryStream(data), format, null, scene, scene.CanLoadNode, scene.AcceptAnyNode));
			return scene;
		}

		static Sequence LoadText()
		{
			return Load(TextTreeFormat.FileExtension, Encoding.UTF8.GetBytes(SceneText()));
		}

		// Scene objects are locked (not hit-testable) by default; the door is unlocked (7916).
		// Returns the door and the knob after checking the tree, the keys and the user attribute.
		static Tuple<App.Drawing.Quad, TextLabel> AssertDoorScene(Sequence scene)
		{
			Assert.Equal(1, scene.GetRoot().GetChildCount());
			var door = Assert.IsType<App.Drawing.Quad>(scene.GetRoot().GetFirstChildNode().Value);
			Assert.Equal("door", door.GetKey());
			Assert.False(door.GetLocked());
			Assert.True(door.TryGetUserAttribute("hint", out string hint));
			Assert.Equal("open me", hint);
			Assert.Equal(1, door.GetChildCount());
			var knob = Assert.IsType<TextLabel>(door.GetFirstChildNode().Value);
			Assert.Equal("knob", knob.GetKey());
			Assert.Same(door, knob.GetParent());
			return Tuple.Create(door, knob);
		}

		[Fact]
		public void SceneTextLoadsIntoNodesMadeByTheFactory()
		{
			var nodes = AssertDoorScene(LoadText());
			// The scene's after-filter applied each object's first key.
			Assert.Equal(new Vector22(10, 20), nodes.Item1.GetOrigin());
			Assert.Equal(new Vector22(30, 40), nodes.Item1.GetShape().GetCornerAt(2));
			Assert.Equal(new Vector22(1, 2), nodes.Item2.GetOrigin());
		}

		[Fact]
		public void BinarySceneWrittenByTheProgramLoadsBack()
		{
			Sequence text = LoadText();
			var stream = new MemoryStream();
			Assert.True(FormatRegistry.Save(stream, BinarySerializer.FileExtension, null, text, text.CanSaveNode));
			// The keys (and so the positions) do not come back under the stand-in: a binary entry's
			// one name must both allocate a key (id 45806) and match its type name ("key").
			AssertDoorScene(Load(BinarySerializer.FileExtension, stream.ToArray()));
		}

		[Fact]
		public void PointerHitsTheObjectInsideItsBoundsOnly()
		{
			Sequence scene = LoadText();
			SceneObject door = (SceneObject)scene.GetRoot().GetFirstChildNode().Value;
			// The door's 30 x 40 quad is moved to (10, 20), so it covers x 10..40 and y 20..60.
			scene.BeginAt(Input.PointerEvent.Mouse0, new Point(25, 50));
			Assert.Same(door, scene.GetCurrent());
			scene.BeginAt(Input.PointerEvent.Mouse0, new Point(45, 50));
			Assert.Null(scene.GetCurrent());
			scene.BeginAt(Input.PointerEvent.Mouse0, new Point(5, 25));
			Assert.Null(scene.GetCurrent());
		}

		[Fact]
		public void PlayingTheTrackInterpolatesBetweenKeys()
		{
			Sequence scene = LoadText();
			var door = (App.Drawing.Quad)scene.GetRoot().GetFirstChildNode().Value;
			door.GotoAndStop(5);
			Assert.Equal(new Vector22(60, 20), door.GetOrigin());
		}

		// A track that plays once seeks inside its keys, and a seek past its end stops on the last key.
		[Fact]
		public void SeekingATrackThatPlaysOnceStaysBetweenItsKeys()
		{
			Sequence scene = LoadText();
			var door = (App.Drawing.Quad)scene.GetRoot().GetFirstChildNode().Value;
			door.GetChildSet().SetWrapMode(TrackMode.Once);
			door.GotoAndStop(5);
			Assert.Equal(new Vector22(60, 20), door.GetOrigin());
			door.GotoAndStop(20);
			Assert.Equal(new Vector22(110, 20), door.GetOrigin());
		}

		// An effect node playing its two keys: Pause holds it, still playing, and Stop ends it
		// with its Stopped event.
		[Fact]
		public void AnEffectNodeStoppedMidPlayEndsWithItsStoppedEvent()
		{
			var node = new Effects2.SceneNode();
			node.GetSlots().AddKeyAtFrame(0);
			node.GetSlots().AddKeyAtFrame(10);
			int stops = 0;
			node.Stopped += n => stops++;
			node.Advance();
			node.Pause();
			Assert.True(node.IsPlay);
			Assert.Equal(0, stops);
			node.Stop();
			Assert.False(node.IsPlay);
			Assert.Equal(1, stops);
		}

		// The cursor player, whose drawn cell (its left edge, a quarter per cell here) the test reads.
		private class CursorPlayer : AnimationPlayer
		{
			public float CellLeft { get { return frameLayout.GetBox().Min.X; } }
		}

		// A cursor of two four-cell clips picked by state: clip 0 (None) is still, clip 1 (Active)
		// plays four cells a second. Turning the animation off mid-loop shows the still clip's first
		// cell, and it stays there.
		[Fact]
		public void AStillClipPickedMidAnimationShowsItsFirstCell()
		{
			var asset = new CursorAsset();
			foreach (float rate in new[] { 0f, 4f })
			{
				var clip = new TileSheet();
				clip.SetColumns(4);
				clip.SetSpacing(rate);
				asset.Add(clip);
			}
			var resource = new Resources.CursorResource();
			resource.SetKey("spinner");
			resource.SetCursorAsset(asset);
			Resources.ResourceManager.Instance.RegisterResource(resource);
			try
			{
				var player = new CursorPlayer();
				player.SetState(LanguageCode.Active);
				player.PushName("spinner");
				player.Refresh();
				player.Update(0.6f);
				Assert.Equal(0.5f, player.CellLeft);
				player.SetState(LanguageCode.None);
				player.Update(0.1f);
				Assert.Equal(0f, player.CellLeft);
				player.Update(0.2f);
				Assert.Equal(0f, player.CellLeft);
			}
			finally
			{
				Resources.ResourceManager.Instance.UnregisterResource(resource);
			}
		}

		// A 3 x 3 background grid spread over a 20 x 20 box centred on the origin: a point in the
		// top-left cell next to its top-left corner is nearest to point (0, 0).
		[Fact]
		public void TheGridFindsTheNearestPointInItsFirstCell()
		{
			var grid = new Grids.Grid(3, 3);
			grid.InterpolateCells(new Geometry.Quad(20f, 20f));
			Assert.True(grid.FindNearest(new Vector22(-9f, -9f), out int row, out int column));
			Assert.Equal(0, row);
			Assert.Equal(0, column);
			Assert.True(grid.FindNearest(new Vector22(2f, 9f), out row, out column));
			Assert.Equal(2, row);
			Assert.Equal(1, column);
		}

		// A conductor, whose drawn quads (world space, here its local space) the tests read.
		private class Conductor : ConductorElement
		{
			public Enumerators.ReusableList<Geometry2.Quad> Drawn { get { return Nodes; } }
		}

		static Conductor Wire(params Vector22[] points)
		{
			var conductor = new Conductor();
			conductor.Expose();
			conductor.SetPoints(new Matrix(points));
			conductor.UpdateState();
			return conductor;
		}

		// A straight conductor of the default width 8 from (0, 0) to (100, 0) is one quad 4 to
		// each side of its line.
		[Fact]
		public void AStraightConductorIsAsWideAsItsWidth()
		{
			Geometry.Quad quad = Wire(new Vector22(0, 0), new Vector22(100, 0)).Drawn.GetAt(0).GetFirstPoints();
			Assert.Equal(new Vector22(0, 4), quad.GetCorner0());
			Assert.Equal(new Vector22(100, 4), quad.GetCorner1());
			Assert.Equal(new Vector22(100, -4), quad.GetCorner2());
			Assert.Equal(new Vector22(0, -4), quad.GetCorner3());
		}

		// A conductor cut back to one point, or to none, has no segment left to draw.
		[Fact]
		public void AConductorCutBackToOnePointDrawsNoQuad()
		{
			foreach (Vector22[] points in new[] { new[] { new Vector22(5, 5) }, new Vector22[0] })
			{
				Conductor conductor = Wire(new Vector22(0, 0), new Vector22(100, 0), new Vector22(100, 100));
				Assert.Equal(4, conductor.Drawn.GetCount());
				conductor.SetPoints(new Matrix(points));
				conductor.UpdateState();
				Assert.Equal(0, conductor.Drawn.GetCount());
			}
		}

		// A point given twice in a row is a segment of no length: every corner stays a number.
		[Fact]
		public void AConductorWithARepeatedPointDrawsFiniteQuads()
		{
			Conductor conductor = Wire(new Vector22(0, 0), new Vector22(100, 0), new Vector22(100, 0), new Vector22(100, 100));
			Assert.Equal(7, conductor.Drawn.GetCount());
			for (int i = 0; i < conductor.Drawn.GetCount(); i++)
			{
				Geometry.Quad quad = conductor.Drawn.GetAt(i).GetFirstPoints();
				foreach (Vector22 corner in new[] { quad.GetCorner0(), quad.GetCorner1(), quad.GetCorner2(), quad.GetCorner3() })
				{
					Assert.True(float.IsFinite(corner.X) && float.IsFinite(corner.Y), "quad " + i);
				}
			}
		}
	}
}
