using Attributes;
using Data2;
using Serialization2;

namespace Surveys
{
	/// <summary>
	/// アンケートデータ
	/// </summary>
	public class SurveyElement : ItemContainer
	{
		/// <summary>
		/// XML要素名
		/// </summary>
		public const string SurveyKind = "survey";

		//------
		// 静的
		//------

		/// <summary>
		/// シングルトンインスタンス
		/// </summary>
		public static readonly SurveyElement Instance = new SurveyElement();

		//------
		// 処理
		//------

		/// <summary>
		/// ファイルから読み込む
		/// </summary>
		/// <param name="path">ファイルのパス</param>
		/// <returns>成否</returns>
		public bool HasTag(string path)
		{
			// Loads this singleton from the file at the given path and returns whether that
			// worked.
			bool result = FormatRegistry.Load(path, this);
			return result;
		}
		/// <summary>
		/// ファイルに保存する
		/// </summary>
		/// <param name="path">ファイルのパス</param>
		/// <returns>成否</returns>
		public bool HasName(string path)
		{
			// Saves this singleton to the file at the given path and returns whether that worked.
			bool result = FormatRegistry.Save(path, this);
			return result;
		}
	}
}
