using Containers;
using Data2;
using Serialization2;

namespace Tasks
{
	/// <summary>
	/// タスクコレクション
	/// </summary>
	public class TaskList : NamedItemCollection<string, TaskEntry>
	{
		/// <summary>
		/// XML要素名
		/// </summary>
		public const string ListKind = "tasks";

		//------
		// 静的
		//------

		/// <summary>
		/// シングルトンインスタンス
		/// </summary>
		public static readonly TaskList Instance = new TaskList();

		public TaskList() : base(ListKind)
		{
		}

		//------
		// 生成と破棄
		//------

		/// <summary>
		/// ディープコピーしたインスタンスの作成
		/// </summary>
		/// <returns>作成されたインスタンス</returns>
		public override ICopyable Clone()
		{
			return new TaskList().Copy(this);
		}

		/// <summary>
		/// キーのインデックスを取得する
		/// </summary>
		/// <returns>キーのインデックス</returns>
		public override int GetKeyIndex()
		{
			// Tasks are keyed on attribute 0, which is "key".
			return 0;
		}

		//------
		// 処理
		//------

		/// <summary>
		/// インデックスからタスクを取得する
		/// </summary>
		/// <param name="index">インデックス</param>
		/// <returns>タスク</returns>
		public TaskEntry GetTaskAt(int a)
		{
			// Out of range indices, negative or past the end, give null instead of throwing;
			// TaskTracker relies on that null to stop walking.
			if (0 > a || this.Items.Count <= a)
			{
				return null;
			}
			return this.Items[a];
		}
		/// <summary>
		/// ファイルから読み込む
		/// </summary>
		/// <param name="path">ファイルのパス</param>
		/// <returns>成否</returns>
		public bool HasTag(string a)
		{
			// Loads from the file at the given path and returns whether that worked.
			return FormatRegistry.Load(a, this);
		}
		/// <summary>
		/// ファイルに保存する
		/// </summary>
		/// <param name="path">ファイルのパス</param>
		/// <returns>成否</returns>
		public bool HasName(string a)
		{
			return FormatRegistry.Save(a, this);
		}
	}
}
