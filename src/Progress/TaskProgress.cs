using Data2;
using Serialization;

namespace Progress
{
	/// <summary>
	/// タスク
	/// </summary>
	public class TaskProgress : TypedObject, ICopyable, IKeyed<string>, IAttributed, IChildNode, System.IDisposable
	{
		/// <summary>
		/// XML要素名
		/// </summary>
		public const string TaskKind = "task";

		//--------
		// 要素
		//--------

		/// <summary>
		/// 親要素
		/// </summary>
		protected TaskCollection parentList;

		//--------
		// 属性
		//--------

		/// <summary>
		/// タスクのキー
		/// </summary>
		protected string key = string.Empty;

		/// <summary>
		/// タスク完了
		/// </summary>
		protected bool completed;

		//------
		// 静的
		//------

		/// <summary>
		/// 属性名リスト
		/// </summary>
		private static readonly AttributeNameTable attributeNames = new AttributeNameTable(new string[]
		{
			"key",
			"complete"
		});

		//------
		// プロパティ
		//------

		/// <summary>
		/// 親
		/// </summary>
		ICopyable IChildNode.Parent
		{
			get
			{
				return this.parentList;
			}
			set
			{
				// Any parent that is not a TaskCollection becomes null, and the task then behaves
				// as a free-standing task.
				this.parentList = (value as TaskCollection);
			}
		}
		/// <summary>
		/// タスクのキー
		/// </summary>
		string IKeyed<string>.Key
		{
			get
			{
				return this.GetKey();
			}
			set
			{
				this.SetKey(value);
			}
		}
		/// <summary>
		/// キーのインデックス
		/// </summary>
		int IKeyed<string>.KeyIndex
		{
			get
			{
				return 0;
			}
		}

		/// <summary>
		/// タスクのキーの取得
		/// </summary>
		/// <returns>タスクのキー</returns>
		public string GetKey()
		{
			return this.key;
		}
		/// <summary>
		/// タスクのキーの設定
		/// </summary>
		public void SetKey(string a)
		{
			// Setting the same key again does nothing.
			if (this.key != a)
			{
				if (null != this.parentList)
				{
					// Inside a list the key only changes when it is free there; otherwise the call
					// has no effect.
					if (!this.parentList.ContainsKey(a))
					{
						TaskCollection list = this.parentList;
						// The task is taken out under its old key, renamed, then added back, so
						// the list's index always matches the key.
						list.RemoveKey(this.key);
						this.key = a;
						list.AddItem(this);
					}
				}
				else
				{
					this.key = a;
				}
			}
		}

		//------
		// 生成と破棄
		//------

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public TaskProgress()
		{
			this.key = string.Empty;
		}
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="Key">タスクのキー</param>
		public TaskProgress(string a)
		{
			// The key given is stored without going through SetKey, since a new task has no parent
			// list yet.
			this.key = string.Empty;
			this.key = a;
		}

		/// <summary>
		/// タスク完了
		/// </summary>
		/// <returns>タスク完了</returns>
		public bool IsCompleted()
		{
			return this.completed;
		}
		/// <summary>
		/// タスク完了
		/// </summary>
		public void SetCompleted(bool a)
		{
			this.completed = a;
		}
		/// <summary>
		/// キーが設定されているか
		/// </summary>
		public bool HasKey()
		{
			return !string.IsNullOrEmpty(this.key);
		}
		/// <summary>
		/// 要素名の取得
		/// </summary>
		/// <returns>要素名</returns>
		public override string GetTypeName()
		{
			return "task";
		}
		/// <summary>
		/// 破棄
		/// </summary>
		public override void Dispose()
		{
			// Only the key and the completed flag are reset; the parent link stays.
			this.key = string.Empty;
			this.completed = false;
		}

		//------
		// 複製
		//------

		/// <summary>
		/// ディープコピー
		/// </summary>
		/// <param name="source">複写元のオブジェクト</param>
		/// <returns>このオブジェクト</returns>
		public override ICopyable Copy(ICopyable source)
		{
			TaskProgress other = source as TaskProgress;
			if (other != null)
			{
				// The key is copied only while the task has no parent, so copying never breaks the
				// parent's key index; the completed flag is always copied.
				if (null == this.parentList)
				{
					this.key = other.GetKey();
				}
				this.completed = other.completed;
			}
			return this;
		}
		/// <summary>
		/// ディープコピーしたインスタンスの作成
		/// </summary>
		/// <returns>作成されたインスタンス</returns>
		public override ICopyable Clone()
		{
			return new TaskProgress().Copy(this);
		}

		/// <summary>
		/// インデックスを元に属性名を取得する
		/// </summary>
		/// <param name="n">属性のインデックス</param>
		/// <returns>属性名</returns>
		public override string GetAttributeName(int n)
		{
			// Only indices 0 and 1, "key" and "complete", belong to this table.
			if (0 <= n && 2 > n)
			{
				return TaskProgress.attributeNames.GetName(n);
			}
			return base.GetAttributeName(n);
		}
		/// <summary>
		/// 属性名を元にインデックスを取得する
		/// </summary>
		/// <param name="name">属性名</param>
		/// <returns>属性のインデックス</returns>
		public override int GetAttributeIndex(string name)
		{
			int num = TaskProgress.attributeNames.IndexOf(name);
			if (0 <= num)
			{
				return num;
			}
			return base.GetAttributeIndex(name);
		}

		/// <summary>
		/// 属性値を設定する
		/// </summary>
		/// <param name="idx">属性のインデックス</param>
		/// <param name="value">属性値</param>
		/// <returns>成否</returns>
		public override bool SetAttribute(int a, AttributeReader b)
		{
			switch (a)
			{
				case 0:
					// Reading the key from a file sets the field directly and does not update any
					// parent index.
					this.key = ReaderExtensions.ReadString(b);
					return true;
				case 1:
					this.completed = ReaderExtensions.ReadBool(b);
					return true;
				default:
					return base.SetAttribute(a, b);
			}
		}
		/// <summary>
		/// 属性値を取得する
		/// </summary>
		/// <param name="idx">属性のインデックス</param>
		/// <param name="value">属性値</param>
		/// <returns>成否</returns>
		public override bool GetAttribute(int a, AttributeWriter b)
		{
			switch (a)
			{
				case 0:
					b.Write(this.key);
					return true;
				case 1:
					b.Write(this.completed);
					return true;
				default:
					return base.GetAttribute(a, b);
			}
		}
		/// <summary>
		/// デフォルト値であるか
		/// </summary>
		/// <param name="n">属性値のインデックス</param>
		/// <returns>デフォルト値であるか</returns>
		public override bool IsDefaultAttribute(int n)
		{
			switch (n)
			{
				case 0:
					return string.IsNullOrEmpty(this.key);
				case 1:
					return !this.completed;
				default:
					return base.IsDefaultAttribute(n);
			}
		}
		/// <summary>
		/// 属性の個数を取得する
		/// </summary>
		/// <returns>属性の個数</returns>
		public override int GetAttributeCount()
		{
			// Two attributes: "key" and "complete".
			return 2;
		}
	}
}
