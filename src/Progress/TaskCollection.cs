using Containers;
using Data2;
using Serialization2;

namespace Progress
{
	/// <summary>
	/// タスクリスト
	/// </summary>
	public class TaskCollection : EntryCollection<string, TaskProgress>
	{
		/// <summary>
		/// XML要素名
		/// </summary>
		public const string TasksKind = "tasks";

		//--------
		// 属性
		//--------

		/// <summary>
		/// 現在のタスク
		/// </summary>
		protected int currentIndex;

		public TaskCollection() : base(TasksKind)
		{
		}

		//------
		// プロパティ
		//------

		/// <summary>
		/// 現在のタスク
		/// </summary>
		public int GetCurrentIndex()
		{
			return this.currentIndex;
		}
		/// <summary>
		/// 現在のタスク
		/// </summary>
		public void SetCurrentIndex(int a)
		{
			this.currentIndex = a;
		}

		//------
		// 生成と破棄
		//------

		/// <summary>
		/// 破棄
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			// The current index goes back to 0 so that a reused list starts again from the first
			// task.
			this.currentIndex = 0;
		}
		/// <summary>
		/// ディープコピーしたインスタンスの作成
		/// </summary>
		/// <returns>作成されたインスタンス</returns>
		public override ICopyable Clone()
		{
			return new TaskCollection().Copy(this);
		}

		//------
		// 処理
		//------

		/// <summary>
		/// タスクを取得する
		/// </summary>
		/// <param name="key">タスクのキー</param>
		/// <param name="task">結果の格納先</param>
		/// <returns>成否</returns>
		public bool TryGetTask(string a, out TaskProgress b)
		{
			// Looks up by key only; it never adds an entry.
			return this.Entries.TryGetValue(a, out b);
		}
		/// <summary>
		/// タスクを取得する
		/// </summary>
		/// <param name="key">タスクのキー</param>
		/// <returns>タスク</returns>
		public TaskProgress GetOrCreateTask(string a)
		{
			TaskProgress task;
			// An existing task is returned as it is, so the same key never gets a second entry.
			if (this.Entries.TryGetValue(a, out task))
			{
				return task;
			}
			// A new task is made under the key and added to this list before it is returned.
			task = new TaskProgress(a);
			this.AddItem(task);
			return task;
		}
		/// <summary>
		/// タスクを削除する
		/// </summary>
		/// <param name="key">タスクのキー</param>
		/// <returns>成否</returns>
		public bool RemoveTask(string a)
		{
			// The current index is left unchanged after a removal.
			return this.Entries.Remove(a);
		}
		/// <summary>
		/// ファイルから読み込む
		/// </summary>
		/// <param name="path">ファイルのパス</param>
		/// <returns>成否</returns>
		public bool HasTag(string a)
		{
			// Loads from the file at the given path and returns whether that worked.
			bool result = FormatRegistry.Load(a, this);
			return result;
		}
		/// <summary>
		/// ファイルに保存する
		/// </summary>
		/// <param name="path">ファイルのパス</param>
		/// <returns>成否</returns>
		public bool HasName(string a)
		{
			bool result = FormatRegistry.Save(a, this);
			return result;
		}
	}
}
