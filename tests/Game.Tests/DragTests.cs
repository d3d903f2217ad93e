using System;
using App.Drawing;
using Geometry;
using Input;
using Registry;
using Xunit;

namespace Game.Tests
{
	// A drag shown by TooltipController, started and ended the way the program does it.
	public class DragTests
	{
		// A handle pressed starts the drag; let go far away over no target, the drag ends as
		// cancelled and the handle's release handler shows it again and reports Released.
		[Fact]
		public void DragHandleLetGoOverNoTargetRunsItsReleaseHandler()
		{
			SceneObject root = NodeFactory.Instance.Allocate(new SceneObject().GetTypeName());
			DragHandle handle = (DragHandle)NodeFactory.Instance.Allocate(new DragHandle().GetTypeName());
			Assert.True(root.AddChild(handle));
			var states = new System.Collections.Generic.List<DragState>();
			handle.SetStateHandler((sender, state) => states.Add(state));

			handle.OnEngaged(PointerEvent.MouseDown, Vector22.Zero);
			Assert.Equal(new[] { DragState.Pressed }, states);
			Assert.False(handle.GetSelfVisible());
			ModuleHost.Instance.SetCurrentState(new Point(1000, 1000));
			ModuleHost.Instance.RaiseObjectExited(PointerEvent.MouseUp, new Point(1000, 1000));

			Assert.Equal(new[] { DragState.Pressed, DragState.Released }, states);
			Assert.True(handle.GetSelfVisible());
			Assert.False(Presentation.TooltipController.Instance.GetIsShowing());
		}

		// A 4 x 4 PNG whose top two rows are opaque red and bottom two rows clear.
		internal const string HalfOpaquePng = "iVBORw0KGgoAAAANSUhEUgAAAAQAAAAECAYAAACp8Z5+AAAAE0lEQVR42mP4z8DwHxkzYAgQBAAtQQ/xPkfGEgAAAABJRU5ErkJggg==";

		// A handle takes a press only where its image is opaque: the image is a PNG in the
		// resources folder, loaded by name as the game loads it, and sizes the handle.
		[Fact]
		public void DragHandleIsPickedOnlyOnTheOpaqueHalfOfItsImage()
		{
			Play.Boot();
			Play.WithResourceFile("half.png", Convert.FromBase64String(HalfOpaquePng), () =>
			{
				Resources.ResourceManager.Instance.CreateResource<Resources.ImageResource>("half", "drag", "half.png");
				SceneObject root = NodeFactory.Instance.Allocate(new SceneObject().GetTypeName());
				DragHandle handle = (DragHandle)NodeFactory.Instance.Allocate(new DragHandle().GetTypeName());
				Assert.True(root.AddChild(handle));
				handle.SetText("half");
				handle.ApplyCurrentSelection();
				root.UpdateState();

				// The handle spans (-2, -2) to (2, 2): its top-left quarter shows the opaque half, its
				// bottom-right quarter the clear half.
				Assert.Same(handle, root.FindHitObject(new Vector22(-1, -1)));
				Assert.Null(root.FindHitObject(new Vector22(1, 1)));
			});
		}

		// A movable object with a smoothing below 1, pressed away from its origin through the scene
		// as the pointer input does: while the pointer stays put the object stays put, and a move
		// carries it the smoothed part of the way.
		[Fact]
		public void DampedMovableObjectStaysUnderAStillPointer()
		{
			var scene = new Sequence();
			var movable = (MovableObject)NodeFactory.Instance.Allocate(new MovableObject().GetTypeName());
			Assert.True(scene.GetRoot().AddChild(movable));
			movable.SetShape(new Geometry.Quad(40, 40));
			movable.SetOrigin(new Vector22(100, 100));
			movable.SetSmoothing(0.5f);
			scene.GetRoot().UpdateState();

			scene.BeginAt(PointerEvent.Mouse0, new Point(110, 110));
			Assert.Same(movable, scene.GetCurrent());
			scene.UpdatePosition(new Point(110, 110));
			Assert.Equal(new Vector22(100, 100), movable.GetOrigin());
			scene.UpdatePosition(new Point(130, 110));
			Assert.Equal(new Vector22(110, 100), movable.GetOrigin());
			scene.Detach(PointerEvent.Mouse0, new Point(130, 110));
		}

		// A dial inside a parent that is moved and stretched twice as wide: turned through the scene,
		// it turns by the angle the pointer sweeps in the parent's space, so the point grabbed
		// stays under the pointer.
		[Fact]
		public void RotatableObjectInAMovedStretchedParentFollowsThePointer()
		{
			var scene = new Sequence();
			var parent = (SchematicElement)NodeFactory.Instance.Allocate(new SchematicElement().GetTypeName());
			Assert.True(scene.GetRoot().AddChild(parent));
			parent.SetOrigin(new Vector22(200, 100));
			parent.SetScale(new Vector22(2, 1));
			var dial = (RotatableObject)NodeFactory.Instance.Allocate(new RotatableObject().GetTypeName());
			Assert.True(parent.AddChild(dial));
			dial.SetShape(new Geometry.Quad(40, 40));
			scene.GetRoot().UpdateState();

			// The dial's pivot is at (200, 100) on screen; (220, 100) is 10 to its right in the
			// parent's space and (220, 120) is (10, 20).
			scene.BeginAt(PointerEvent.Mouse0, new Point(220, 100));
			Assert.Same(dial, scene.GetCurrent());
			scene.UpdatePosition(new Point(220, 120));
			Assert.Equal(Math.Atan2(20, 10), dial.GetAngle(), 3);
			scene.Detach(PointerEvent.Mouse0, new Point(220, 120));
		}

		// Records the segments a wire drawing makes.
		class Wire : Core2.ShapeRenderer
		{
			public Vector22 From, To;
			public Wire() : base(null) { }
			protected override void OnDrawSegment(Vector22 a, Vector22 b, Core2.Color2 g) { From = a; To = b; }
		}

		// A line emitter's end dragged as a corner, as the editor drags it, changes its length,
		// and its wire is drawn between the new ends; the drawing side's line emitter likewise.
		[Fact]
		public void LineEmitterEndDraggedAsACornerDrawsTheNewLength()
		{
			var line = (Effects2.LineEmitter)Pools.NodePool.Instance.Allocate(Effects2.LineEmitter.LineEmitterName);
			line.Length = 40;
			line.UpdateState();
			((ICornerPoints)line).SetElementAt(1, new Vector22(50, 0));
			line.UpdateState();
			var wire = new Wire();
			line.DrawWire(wire, Core2.Color2.White);
			Assert.Equal(new Vector22(-50, 0), wire.From);
			Assert.Equal(new Vector22(50, 0), wire.To);

			var drawn = new App.Drawing.LineEmitter { Length = 40 };
			drawn.UpdateState();
			((ICornerPoints)drawn).SetElementAt(0, new Vector22(-30, 0));
			drawn.UpdateState();
			drawn.DrawWire(wire, Core2.Color2.White);
			Assert.Equal(new Vector22(30, 0), wire.To);
		}

		// A text element resized through its rectangle, its width, its height or its size, as the
		// editor resizes it, takes a point where its rectangle now is, and its bounds follow.
		[Fact]
		public void ResizedTextElementTakesPointsWhereItsRectangleNowIs()
		{
			SceneObject root = NodeFactory.Instance.Allocate(new SceneObject().GetTypeName());
			var text = (TextElement)NodeFactory.Instance.Allocate(new TextElement().GetTypeName());
			Assert.True(root.AddChild(text));
			root.UpdateState();

			text.SetRect(new Rect2(0, 0, 100, 20));
			root.UpdateState();
			Assert.Equal((100f, 20f), (text.GetBounds().GetWidth(), text.GetBounds().GetHeight()));
			Assert.True(text.AcceptsPoint(new Vector22(90, 10)));
			text.SetLeft(200);
			text.SetTop(40);
			root.UpdateState();
			Assert.Equal((200f, 40f), (text.GetBounds().GetWidth(), text.GetBounds().GetHeight()));
			Assert.True(text.AcceptsPoint(new Vector22(190, 30)));
			text.SetPosition(new Size(50, 50));
			root.UpdateState();
			Assert.Equal((50f, 50f), (text.GetBounds().GetWidth(), text.GetBounds().GetHeight()));
			Assert.False(text.AcceptsPoint(new Vector22(190, 30)));
		}

		// A document that gives a braced token's text.
		class Lines : Hierarchy.FormatSpec
		{
			public bool TryTranslate(string key, ref string text) { text = "1\n2\n3"; return key == "lines"; }
		}

		// A rich text element whose text is a token that its document expands to three lines
		// measures as the three lines it lays out, not as the one line of the token.
		[Fact]
		public void RichTextElementMeasuresItsExpandedText()
		{
			var font = Play.DigitFont();
			RichTextElement Make(string content)
			{
				var text = (RichTextElement)NodeFactory.Instance.Allocate(new RichTextElement().GetTypeName());
				text.SetFont(font);
				text.SetDocument(new Lines());
				text.Text = content;
				return text;
			}
			RichTextElement token = Make("{lines}"), written = Make("1\n2\n3");
			Assert.Equal(written.MeasureSize(200).Y, token.MeasureSize(200).Y);
			Assert.Equal(written.GetPointAt(200).Y, token.GetPointAt(200).Y);
			Assert.NotEqual(Make("1").MeasureSize(200).Y, token.MeasureSize(200).Y);
		}
	}
}
