namespace Lessons
{
	/// <summary>
	/// Lesson's attributes, indexes 0 to 2.
	/// </summary>
	public enum LessonAttribute
	{
		Key,
		Enabled,
		Priority,
	}
}
