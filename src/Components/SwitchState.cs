namespace Components
{
	public partial class Switch
	{
		/// <summary>
		/// Where a switch stands: at rest off or on, or fading between them.
		/// </summary>
		public enum TimelineState
		{
			Off = 0,
			TurningOn = 1,
			On = 2,
			TurningOff = 3,

			// Names that callers use for the rest states: a slide-in ends on, a slide-out ends off;
			// a curtain ends shown on, hidden off.
			Left = On,
			Right = Off,
			value_invisible = Off,
			value_visible = On,
		}
	}
}
