/*
 * Reads and changes the Unity screen size and full-screen state. ApplyResolution treats the last
 * entry of Screen.resolutions as the default choice. It calls Screen.SetResolution only when the
 * result differs from the current size or mode.
 */
using UnityEngine;
using Viewport2;
using Geometry4;
namespace Display {
	internal class DisplayModeController : IDisplayModule {
		public DisplayModeController() {
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public ScreenSize GetScreenSize()
		{
			return new ScreenSize(Screen.width, Screen.height);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public ControlScheme GetFullScreenMode()
		{
			if (!Screen.fullScreen)
			{
				return ControlScheme.Windowed;
			}
			return ControlScheme.FullScreen;
		}
		
		public void ApplyResolution(ScreenSize size, ControlScheme mode, bool matchAspect, bool preferSmallest)
		{
			Resolution[] resolutions = Screen.resolutions;
			// With no reported resolutions, nothing is changed.
			if (resolutions.Length == 0)
			{
				return;
			}
			Resolution chosen = resolutions[resolutions.Length - 1];
			float nativeAspect = (float) chosen.width / (float) chosen.height;
			float requestedAspect = (float) size.X / (float) size.Y;
			Resolution smallest;
			int i;
			float aspectDifference;
			int count, index;
			ControlScheme selected = mode;
			switch (selected)
			{
				// Modes other than windowed and full screen change nothing.
				default:
				return;
				// Windowed mode uses the requested size as given.
				case ControlScheme.Windowed:
					if (Screen.width != size.X || Screen.height != size.Y || Screen.fullScreen)
					{
						Screen.SetResolution(size.X, size.Y, false);
					}
					break;
				case ControlScheme.FullScreen:
					// Either flag takes this path. The smaller-size search runs only when the last
					// entry's aspect is within 0.001 of the requested aspect. For example,
					// requesting 1280x720 with entries 1280x720, 1600x900 and 1920x1080 picks
					// 1280x720, the lowest-height match at least as large as requested.
					if (matchAspect || preferSmallest)
					{
						if (System.Math.Abs(nativeAspect - requestedAspect) < 0.001f)
						{
							smallest = chosen;
							for (i = resolutions.Length - 2; i >= 0; i--)
							{
								chosen = resolutions[i];
								if (chosen.width >= size.X && chosen.height >= size.Y)
								{
									aspectDifference = System.Math.Abs(requestedAspect - (float) chosen.width / (float) chosen.height);
									if (aspectDifference < 0.001f && chosen.height < smallest.height)
									{
										smallest = chosen;
									}
								}
							}
							chosen = smallest;
						}
						if (Screen.width != chosen.width || Screen.height != chosen.height || !Screen.fullScreen)
						{
							Screen.SetResolution(chosen.width, chosen.height, true);
						}
					}
					else
					{
						// Without flags, only an exact size match is taken; otherwise the last
						// entry stays chosen.
						for (count = resolutions.Length, index = 0; index < count; index++)
						{
							if (resolutions[index].width == size.X && resolutions[index].height == size.Y)
							{
								chosen = resolutions[index];
								break;
							}
						}
						if (Screen.width != chosen.width || Screen.height != chosen.height || !Screen.fullScreen)
						{
							Screen.SetResolution(chosen.width, chosen.height, true);
						}
					}
					break;
			}
		}
	}
}
