namespace Hierarchy
{
	/// <summary>
	/// Supplies the text for a braced token name while the localization catalog expands a string.
	/// </summary>
	public interface FormatSpec
	{
		bool TryTranslate(string key, ref string text);
	}
}
