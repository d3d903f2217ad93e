using System;
using System.IO;
using Xunit;

namespace Game.Tests
{
	public class RenderingTests
	{
		private class Renderer : App.Rendering.QuadBatchRenderer
		{
			public Renderer() : base(Viewport2.DisplayViewport.Instance) { }
			public static string[][] Shaders { get { return ShaderNames; } }
		}

		/// <summary>Draws two filled rectangles and a line, then ends the frame; returns the GL counts.</summary>
		private static int[] DrawFrame(bool withShaders)
		{
			string root = Path.Combine(Path.GetTempPath(), "rendering-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(root);
			if (withShaders)
			{
				// The renderer loads its shaders by the names in its own table.
				foreach (string[] row in Renderer.Shaders)
					foreach (string name in row)
						File.WriteAllText(Path.Combine(root, name + ".shader"), string.Empty);
			}
			string oldRoot = UnityEngine.Resources.Root;
			UnityEngine.Resources.Root = root;
			try
			{
				Renderer renderer = new Renderer();
				renderer.Attach();
				UnityEngine.GL.ResetCounters();
				renderer.DrawFilledRect(new Geometry.Rect2(0, 0, 10, 10), Core2.Color2.White);
				renderer.DrawFilledRect(new Geometry.Rect2(20, 0, 10, 10), Core2.Color2.Red);
				renderer.DrawSegment(new Geometry.Vector22(0, 0), new Geometry.Vector22(5, 5), Core2.Color2.Blue);
				renderer.OnBeginDraw();
				int[] counts = { UnityEngine.GL.DrawCalls, UnityEngine.GL.Vertices };
				renderer.Dispose();
				return counts;
			}
			finally
			{
				UnityEngine.Resources.Root = oldRoot;
				Directory.Delete(root, true);
			}
		}

		[Fact]
		public void FrameOfQuadsIsDrawnInOneBatchPerPrimitive()
		{
			// Both rectangles share one QUADS batch; the line switches primitive and flushes it.
			Assert.Equal(new[] { 2, 10 }, DrawFrame(true));
		}

		[Fact]
		public void BatchWithoutShaderIsDropped()
		{
			Assert.Equal(new[] { 0, 0 }, DrawFrame(false));
		}
	}
}
