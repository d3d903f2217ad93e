using Containers;
using Data2;
using Serialization2;

namespace Lessons
{
	/// <summary>
	/// チュートリアルリスト
	/// </summary>
	public class TutorialCollection : EntryCollection<string, Lesson>
	{
		/// <summary>
		/// XML要素名
		/// </summary>
		public const string TutorialsKind = "tutorials";

		public TutorialCollection() : base(TutorialsKind)
		{
		}

		//-------------
		// 生成と破棄
		//-------------

		/// <summary>
		/// ディープコピーしたインスタンスの作成
		/// </summary>
		/// <returns>作成されたインスタンス</returns>
		public override ICopyable Clone()
		{
			return new TutorialCollection().Copy(this);
		}

		//-------------
		// 処理
		//-------------

		/// <summary>
		/// チュートリアルの取得
		/// </summary>
		/// <param name="key">取得するチュートリアルのキー</param>
		/// <param name="result">チュートリアルの格納先</param>
		/// <returns>成否</returns>
		public bool TryGetTutorial(string key, out Lesson result)
		{
			// Looks up by key only; it never adds a tutorial.
			return this.TryGetItem(key, out result);
		}
		/// <summary>
		/// 指定したキーのチュートリアルを取得する
		/// </summary>
		/// <param name="key">取得するチュートリアルのキー</param>
		/// <returns>チュートリアル</returns>
		public Lesson GetOrCreateTutorial(string a)
		{
			Lesson lesson;
			// An existing tutorial is returned as it is, so the same key never gets a second
			// entry.
			if (this.Entries.TryGetValue(a, out lesson))
			{
				return lesson;
			}
			lesson = new Lesson(a);
			this.AddItem(lesson);
			return lesson;
		}
		/// <summary>
		/// ファイルから読み込む
		/// </summary>
		/// <param name="path">ファイルのパス</param>
		/// <returns>成否</returns>
		public bool HasTag(string path)
		{
			return FormatRegistry.Load(path, this);
		}
		/// <summary>
		/// ファイルに保存する
		/// </summary>
		/// <param name="path">ファイルのパス</param>
		/// <returns>成否</returns>
		public bool HasName(string path)
		{
			return FormatRegistry.Save(path, this);
		}
	}
}
