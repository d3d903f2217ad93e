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
	}
}
