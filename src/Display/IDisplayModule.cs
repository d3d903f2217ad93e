using Geometry4;
using Viewport2;

namespace Display
{
	/// <summary>
	/// The platform side of DisplayViewport: reports the screen size and mode, and applies a new
	/// resolution.
	/// </summary>
	public interface IDisplayModule
	{
		ScreenSize GetScreenSize();

		ControlScheme GetFullScreenMode();

		void ApplyResolution(ScreenSize size, ControlScheme mode, bool matchAspect, bool preferSmallest);
	}
}
