using System.IO;
using System.Reflection;
using App.Widgets;
using Geometry;
using Xunit;

namespace Game.Tests
{
	// The game as stubs/UnityPlayer runs it: Unity's messages sent to one Kernel, with time,
	// pointer and typed text set on the UnityEngine stand-in before each frame. The game boots once
	// (to its first form) and keeps running for every test that plays it; StartTests quits it, and
	// the next test to play boots it again.
	public static class Play
	{
		static Kernel kernel;

		static void Send(string message)
		{
			kernel.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(kernel, null);
		}

		public static void Boot()
		{
			if (kernel != null)
			{
				// FormLauncher takes one launch at a time: one that another test started ends before
				// this one plays.
				Settle();
				return;
			}
			string root = Path.Combine(Path.GetTempPath(), "play-" + Path.GetRandomFileName());
			UnityEngine.Application.dataPath = Path.Combine(root, "data");
			UnityEngine.Application.persistentDataPath = Path.Combine(root, "persistent");
			Directory.CreateDirectory(UnityEngine.Application.persistentDataPath);
			UnityEngine.Application.CancelQuit();
			UnityEngine.Screen.width = 1024;
			UnityEngine.Screen.height = 768;
			kernel = new UnityEngine.GameObject("kernel").AddComponent<Kernel>();
			Send("Awake");
			Send("Start");
			// The launcher's curtain fades in, the first form opens and the curtain fades out.
			Frames(150);
		}

		public static void Quit()
		{
			if (kernel != null)
			{
				Settle();
				UnityEngine.Application.Quit();
				Send("OnApplicationQuit");
				kernel = null;
			}
		}

		public static void Frames(int count)
		{
			for (int i = 0; i < count; i++)
			{
				Frame(null);
			}
		}

		// One frame in the host's order; the input is what the host sets at the frame's start.
		static void Frame(System.Action input)
		{
			UnityEngine.Input.BeginFrame();
			if (input != null)
			{
				input();
			}
			UnityEngine.Time.deltaTime = UnityEngine.Time.fixedDeltaTime = 1f / 60f;
			Send("FixedUpdate");
			Send("Update");
			UnityEngine.Event.current.type = UnityEngine.EventType.Repaint;
			Send("OnGUI");
		}

		// Plays a frame, which runs what the game has queued (a scene another test launched
		// without playing on, say), then frames until no curtain is left.
		static void Settle()
		{
			int i = 0;
			do
			{
				Frames(1);
			}
			while (WindowManager.Instance.FindForm<CurtainForm>() != null && ++i < 300);
		}

		// Runs frames until the window is open and no curtain covers it. The first frames run the
		// requests the game has queued, such as a scene to launch.
		public static PageModule Until(string window)
		{
			Frames(2);
			for (int i = 0; i < 300; i++)
			{
				PageModule page = WindowManager.Instance.FindWindow(window);
				if (page != null && page.Form.Visible && WindowManager.Instance.FindForm<CurtainForm>() == null)
				{
					return page;
				}
				Frames(1);
			}
			var open = new System.Collections.Generic.List<string>();
			WindowManager.Instance.ForEachWindow(page => open.Add(page.GetDescription() + ":" + page.Form.GetType().Name));
			Assert.Fail("window " + window + " did not open; open: " + string.Join(", ", open));
			return null;
		}

		// Puts the pointer over a point of the canvas that the widgets are laid out on: the screen
		// shows the canvas scaled into the viewport's canvas rectangle (letterboxed when the game's
		// size and the screen's differ, as after a second boot), and Unity's origin is the bottom
		// left.
		static void PointAt(Point point)
		{
			Viewport2.DisplayViewport viewport = Viewport2.DisplayViewport.Instance;
			Rect2 area = viewport.GetCanvas();
			float x = area.Min.X + point.X * (float)area.GetWidth() / viewport.GetCurrentSize().X;
			float y = area.Min.Y + point.Y * (float)area.GetHeight() / viewport.GetCurrentSize().Y;
			UnityEngine.Input.SetMousePosition(x, UnityEngine.Screen.height - y);
		}

		// Presses and releases the left button over the widget's centre, as the host feeds a click.
		public static void Click(Widget widget)
		{
			// A frame first lays the widget out, as a drawn frame would before the player clicks.
			Frames(1);
			Point centre = widget.AbsoluteBounds().GetCenter();
			// The pointer moves onto the widget, so the host reports a new position even where an
			// earlier click left it.
			Frame(() => PointAt(centre + new Point(1, 0)));
			Frame(() => PointAt(centre));
			Frame(() => UnityEngine.Input.PressKey(UnityEngine.KeyCode.Mouse0));
			Frame(() => UnityEngine.Input.ReleaseKey(UnityEngine.KeyCode.Mouse0));
			// The click counts once the double-click window after the release has run.
			Frames(10);
		}

		// Presses the left button over the widget's centre, moves the pointer with it held to the
		// point in ten steps and lets go there, as the host feeds a drag.
		public static void Drag(Widget widget, Point to)
		{
			Frames(1);
			Point from = widget.AbsoluteBounds().GetCenter();
			Frame(() => PointAt(from));
			Frame(() => UnityEngine.Input.PressKey(UnityEngine.KeyCode.Mouse0));
			for (int i = 1; i <= 10; i++)
			{
				Point at = from + (to - from) * i / 10;
				Frame(() => PointAt(at));
			}
			Frame(() => UnityEngine.Input.ReleaseKey(UnityEngine.KeyCode.Mouse0));
			Frames(10);
		}

		// A frame in which the host reports the scroll wheel turned by the value.
		public static void Scroll(float value)
		{
			Frame(() => UnityEngine.Input.SetScroll(value));
		}

		public static void Type(string text)
		{
			foreach (char c in text)
			{
				Frame(() => UnityEngine.Input.inputString = c.ToString());
			}
		}

		// A button of the form's layout, which is not part of this source: the form gets it by key,
		// and the screen's size as the layout would give it.
		public static ButtonControl AddButton(FormWidget form, string key, int x, int y)
		{
			form.SetBounds(new Rect2(0, 0, UnityEngine.Screen.width, UnityEngine.Screen.height));
			ButtonControl button = new ButtonControl();
			button.SetKey(key);
			button.SetBounds(new Rect2(x, y, 100, 40));
			return Add(form, button);
		}

		// Runs the body while UnityEngine.Resources reads a new folder that holds the one file.
		public static void WithResourceFile(string name, byte[] data, System.Action body)
		{
			string folder = Path.Combine(Path.GetTempPath(), "resources-" + Path.GetRandomFileName());
			Directory.CreateDirectory(folder);
			File.WriteAllBytes(Path.Combine(folder, name), data);
			string resources = UnityEngine.Resources.Root;
			UnityEngine.Resources.Root = folder;
			try
			{
				body();
			}
			finally
			{
				UnityEngine.Resources.Root = resources;
			}
		}

		// A widget of the form's layout, wired to the form as its attach wires the layout's.
		public static TWidget Add<TWidget>(FormWidget form, TWidget widget) where TWidget : Widget
		{
			form.AddChild(widget);
			typeof(FormWidget).GetMethod("WireChildEvents", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { widget });
			return widget;
		}

		// A 40-pixel font of the digits, each 8 pixels wide: hidden ids read as digits.
		public static Core2.FontAsset DigitFont()
		{
			var font = new Core2.FontAsset();
			font.Size(40);
			for (char c = '0'; c <= '9'; c++)
			{
				var glyph = new Core2.Glyph();
				glyph.Key(c);
				glyph.SetAdvance(8);
				font.AddItem(glyph);
			}
			return font;
		}
	}
}
