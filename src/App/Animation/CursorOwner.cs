namespace App.Animation
{
	/// <summary>
	/// Which cursor set AnimationPlayer shows; the number is the index of the clip in the set.
	/// Profiles store it as their language setting.
	/// </summary>
	public enum LanguageCode
	{
		None = 0,
		Active = 1,

		English = None,
	}

	/// <summary>
	/// Told by AnimationPlayer whether it is drawing an animated cursor.
	/// </summary>
	public interface IAnimationOwner
	{
		void SetAnimating(bool animating);
	}

	/// <summary>
	/// Owner that hides the system cursor while the animated one is drawn, and shows it again
	/// otherwise.
	/// </summary>
	public abstract class CursorBase : IAnimationOwner
	{
		public abstract bool CursorVisible { get; set; }

		public void SetAnimating(bool animating)
		{
			CursorVisible = !animating;
		}
	}
}
