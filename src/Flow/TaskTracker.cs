/*
 * Tracks progress through an ordered task list. It pairs that list with a keyed collection of
 * progress records and a current index. CompleteTask marks one record done, and AdvanceProgress
 * moves the index past consecutive completed entries, raising Changed with Idle whenever the index
 * moves. JumpToTask rewrites the records so that every entry before the target counts as completed
 * and the target and every later entry count as not done. GetNextTask advances first and then
 * returns the entry at the index, which is null once the index is past the end.
 */
using Tasks;
using Progress;

namespace Flow
{
	/// <summary>
	/// タスク管理
	/// </summary>
	public class TaskTracker
	{
		//--------
		// 要素
		//--------

		/// <summary>
		/// 全タスクリスト
		/// </summary>
		protected TaskList taskList;

		/// <summary>
		/// 実行済みタスクリスト
		/// </summary>
		protected TaskCollection progress;

		//--------
		// イベント
		//--------

		/// <summary>
		/// タスク更新イベント
		/// </summary>
		protected TaskChangedHandler changedHandlers;
		/// <summary>
		/// タスク更新イベント
		/// </summary>
		public event TaskChangedHandler Changed { add { unchecked { this.changedHandlers -= value; this.changedHandlers += value; } } remove { unchecked { this.changedHandlers -= value; } } }

		//------
		// プロパティ
		//------

		/// <summary>
		/// 実行済みタスクリスト
		/// </summary>
		public TaskCollection GetProgress()
		{
			return this.progress;
		}
		/// <summary>
		/// 全タスクリスト
		/// </summary>
		public TaskList GetTaskList()
		{
			return this.taskList;
		}

		//------
		// 生成と破棄
		//------

		/// <summary>
		/// コンストラクタ
		/// </summary>
		protected TaskTracker()
		{
			this.taskList = new TaskList();
			this.progress = new TaskCollection();
		}
		/// <summary>
		/// 破棄
		/// </summary>
		public void Reset()
		{
			// TaskCollection.Dispose also sets the current index back to 0, so progress restarts
			// at the first entry.
			this.progress.Dispose();
			this.taskList.Dispose();
		}

		/// <summary>
		/// タスクを実行済みにする
		/// </summary>
		/// <param name="key">タスクのキー</param>
		/// <returns>成否</returns>
		public bool CompleteTask(string key)
		{
			TaskProgress task;
			// A key is accepted if it already has a progress record or appears in the task list; a
			// key in neither returns false without creating a record.
			if (!this.progress.TryGetItem(key, out task) && !this.taskList.ContainsKey(key))
			{
				return false;
			}
			// GetOrCreateTask returns the existing record when there is one, otherwise it adds a
			// new one for the key.
			task = this.progress.GetOrCreateTask(key);
			task.SetCompleted(true);
			// Completing an entry out of order leaves the index alone. With entries A, B, C at
			// index 0, completing B keeps index 0, and then completing A moves it to 2.
			this.AdvanceProgress();
			return true;
		}
		/// <summary>
		/// タスクが実行済みであるか
		/// </summary>
		/// <param name="key">タスクのキー</param>
		/// <returns>タスクが実行済みであるか</returns>
		public bool IsTaskCompleted(string key)
		{
			TaskProgress task;
			if (!this.progress.TryGetItem(key, out task))
			{
				return false;
			}
			return task.IsCompleted();
		}
		/// <summary>
		/// タスクリストを現在の状態にあうように更新する
		/// </summary>
		public void AdvanceProgress()
		{
			int i = this.progress.GetCurrentIndex();
			TaskEntry entry = this.taskList.GetTaskAt(i);
			// The loop stops at the first entry that is not completed, or when GetTaskAt returns
			// null past the end, so the index can end equal to Count.
			while (null != entry && this.IsTaskCompleted(entry.GetKey()))
			{
				entry = this.taskList.GetTaskAt(++i);
			}
			// Handlers fire only when the index actually moved.
			if (this.progress.GetCurrentIndex() != i)
			{
				this.progress.SetCurrentIndex(i);
				if (this.changedHandlers != null)
				{
					this.changedHandlers(this, TaskState.Idle);
				}
			}
		}
		/// <summary>
		/// 現在実行中のタスクを取得する
		/// </summary>
		/// <returns>現在実行中のタスク</returns>
		public TaskEntry GetNextTask()
		{
			this.AdvanceProgress();
			return this.taskList.GetTaskAt(this.progress.GetCurrentIndex());
		}
		/// <summary>
		/// 指定したタスクの直前まで実行済みにする
		/// </summary>
		/// <param name="key">タスクのキー</param>
		/// <returns>成否</returns>
		public bool JumpToTask(string key)
		{
			int num = this.taskList.IndexOfKey(key);
			// IndexOfKey gives a negative value for a key that is not in the list.
			if (0 > num)
			{
				return false;
			}
			// Moves the index past entries already completed before deciding which entries still
			// need marking.
			this.AdvanceProgress();
			if (this.progress.GetCurrentIndex() < num)
			{
				for (int i = this.progress.GetCurrentIndex(); i < num; i++)
				{
					TaskEntry entry = this.taskList.GetItem(i);
					TaskProgress task = this.progress.GetOrCreateTask(entry.GetKey());
					task.SetCompleted(true);
				}
			}
			// Example: with A, B, C, D at index 0, jumping to C marks A and B completed, removes
			// the records for C and D, and sets the index to 2.
			for (int num2 = num; num2 < this.taskList.Count; num2++)
			{
				TaskEntry entry2 = this.taskList.GetItem(num2);
				this.progress.RemoveTask(entry2.GetKey());
			}
			this.progress.SetCurrentIndex(num);
			// The target's record was just removed, so this call leaves the index at the target.
			this.AdvanceProgress();
			return true;
		}
		/// <summary>
		/// 全タスクリストをファイルから読み込む
		/// </summary>
		/// <param name="path">ファイルのパス</param>
		/// <returns>成否</returns>
		public bool HasTag(string path)
		{
			// Loads only the task list through its FormatRegistry.Load; the progress records are
			// not read here.
			return this.taskList.HasTag(path);
		}
		/// <summary>
		/// 全タスクリストをファイルに保存する
		/// </summary>
		/// <param name="path">ファイルのパス</param>
		/// <returns>成否</returns>
		public bool HasName(string path)
		{
			// Saves only the task list, through FormatRegistry.Save.
			return this.taskList.HasName(path);
		}
	}
}
