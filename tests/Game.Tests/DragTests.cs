using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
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
		static byte[] HalfOpaquePng()
		{
			var rows = new byte[4 * 17];
			for (int i = 0; i < 2 * 17; i++) rows[i] = (byte)(i % 17 > 0 && i % 17 % 4 < 2 ? 255 : 0);
			var idat = new MemoryStream();
			using (var z = new ZLibStream(idat, CompressionLevel.Optimal, true)) z.Write(rows);
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			Chunk(png, "IHDR", new byte[] { 0, 0, 0, 4, 0, 0, 0, 4, 8, 6, 0, 0, 0 });
			Chunk(png, "IDAT", idat.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Chunk(Stream png, string type, byte[] data)
		{
			var body = new List<byte>(Encoding.ASCII.GetBytes(type));
			body.AddRange(data);
			uint crc = ~0u;
			foreach (byte b in body)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (0u - (crc & 1)));
			}
			png.Write(BigEndian((uint)data.Length));
			png.Write(body.ToArray());
			png.Write(BigEndian(~crc));
		}

		static byte[] BigEndian(uint v)
		{
			return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
		}

		// A handle takes a press only where its image is opaque: the image is a PNG in the
		// resources folder, loaded by name as the game loads it, and sizes the handle.
		[Fact]
		public void DragHandleIsPickedOnlyOnTheOpaqueHalfOfItsImage()
		{
			Play.Boot();
			string folder = Path.Combine(Path.GetTempPath(), "drag-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			File.WriteAllBytes(Path.Combine(folder, "half.png"), HalfOpaquePng());
			string resources = UnityEngine.Resources.Root;
			UnityEngine.Resources.Root = folder;
			try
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
			}
			finally
			{
				UnityEngine.Resources.Root = resources;
			}
		}
	}
}
