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
			public Core2.Element Texture { get { return MainTexture; } }

			// The batched vertices in order, each as its position and texture coordinate.
			public string Batched()
			{
				var corners = new System.Text.StringBuilder();
				for (int i = 0; i < Vertices.GetCount(); i++)
				{
					App.Rendering.QuadVertex v = Vertices.GetAt(i);
					corners.AppendFormat("({0},{1} {2},{3}) ", v.X, v.Y, v.U0, v.V0);
				}
				return corners.ToString();
			}
		}

		/// <summary>Draws two filled rectangles and a line, then ends the frame; returns the GL counts.
		/// With a target, the drawing switches to it after the first rectangle.</summary>
		private static int[] DrawFrame(bool withShaders, Core2.ContextBase target = null)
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
				if (target != null)
					renderer.ApplySurface(target);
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
		public void SwitchingToAnOffScreenSurfaceDrawsWhatWasQueuedForTheScreenFirst()
		{
			// The first rectangle is drawn on the screen before the switch, so the rectangles no
			// longer share a batch.
			Assert.Equal(new[] { 3, 10 }, DrawFrame(true, new App.Rendering.RenderTargetSurface(16, 16)));
		}

		[Fact]
		public void BatchWithoutShaderIsDropped()
		{
			Assert.Equal(new[] { 0, 0 }, DrawFrame(false));
		}

		/// <summary>Draws a 100 x 50 element as the scene draws it; returns the vertices it batched.</summary>
		private static string Draw(App.Drawing.Quad element, Renderer renderer = null)
		{
			element.SetShape(new Geometry.Quad(100f, 50f));
			element.UpdateState();
			renderer = renderer ?? new Renderer();
			element.DrawTree(renderer);
			return renderer.Batched();
		}

		// A frame whose edges stretch with no margins is one quad, drawn with the frame's image.
		[Fact]
		public void AStretchedFrameIsDrawnWithItsImage()
		{
			var picture = new Core2.Texture2(new App.Rendering.Texture2DSurface(4, 4), Geometry.Bounds.Unit, 1, 1, false);
			var frame = new App.Drawing.FrameNode();
			Draw(frame);
			frame.Target = picture;
			var renderer = new Renderer();
			Draw(frame, renderer);
			Assert.Same((Core2.Element)picture, renderer.Texture);
		}

		// An icon asked to reload its texture (dirty bit 2) takes the image its path names again,
		// in place of one set since.
		[Fact]
		public void AnIconReloadsTheImageItsPathNames()
		{
			Play.Boot();
			Play.WithResourceFile("half.png", Convert.FromBase64String(DragTests.HalfOpaquePng), () =>
			{
				Resources.ResourceManager.Instance.CreateResource<Resources.ImageResource>("half", "icon", "half.png");
				var icon = new App.Widgets.IconWidget();
				icon.ImagePath = "half";
				Core2.Texture2 loaded = icon.ImageSource;
				Assert.NotNull(loaded);
				icon.ImageSource = new Core2.Texture2(new App.Rendering.Texture2DSurface(4, 4), Geometry.Bounds.Unit, 1, 1, false);
				icon.UpdateState(2u, false);
				Assert.Same(loaded, icon.ImageSource);
			});
		}

		[Fact]
		public void LayerIsDrawnInTheOutlineOrderOfAPlainImage()
		{
			// A layer and a plain image of one picture batch the same corners, in the same order,
			// with the same texture coordinates.
			var picture = new Core2.Texture2(new App.Rendering.Texture2DSurface(4, 4), Geometry.Bounds.Unit, 1, 1, false);
			var layer = new App.Drawing.LayerElement();
			layer.SetPrimaryAnimation(picture);
			var image = new App.Drawing.ImageWidget();
			image.SetTexture(picture);
			Assert.Equal(Draw(image), Draw(layer));
		}
	}
}
