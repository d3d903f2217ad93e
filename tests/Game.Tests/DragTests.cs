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
		const string HalfOpaquePng = "iVBORw0KGgoAAAANSUhEUgAAAAQAAAAECAYAAACp8Z5+AAAAE0lEQVR42mP4z8DwHxkzYAgQBAAtQQ/xPkfGEgAAAABJRU5ErkJggg==";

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
	}
}
