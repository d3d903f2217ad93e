using Data2;
using Hierarchy;
using Serialization;

namespace Tasks
{
	/// <summary>
	/// タスク
	/// </summary>
	public class TaskEntry : TypedObject, ICopyable, IKeyed<string>, IAttributed, IChildNode, System.IDisposable
	{
		/// <summary>
		/// XML要素名
		/// </summary>
		public const string EntryKind = "task";

		//--------
		// 要素
		//--------

		/// <summary>
		/// 親
		/// </summary>
		protected TaskList parentList;

		//--------
		// 属性
		//--------

		/// <summary>
		/// タスクのキー
		/// </summary>
		protected string key = string.Empty;

		/// <summary>
		/// シーン名
		/// </summary>
		protected string sceneName = string.Empty;

		/// <summary>
		/// エリア名
		/// </summary>
		protected string path = string.Empty;

		/// <summary>
		/// 座標ハッシュ値
		/// </summary>
		protected uint depth = 4294967295U;

		/// <summary>
		/// 文言
		/// </summary>
		protected string displayText = string.Empty;

		/// <summary>
		/// LESSONキー
		/// </summary>
		protected string content = string.Empty;

		/// <summary>
		/// アイコン表示
		/// </summary>
		protected bool enabled;

		//------
		// 静的
		//------

		/// <summary>
		/// 属性名リスト
		/// </summary>
		private static readonly AttributeNameTable attributeNames = new AttributeNameTable(new string[]
		{
			"key",
			"scene_name",
			"area_name",
			"position_hash",
			"icon_display",
			"lesson_key"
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
				this.parentList = (value as TaskList);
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
			if (this.key != a)
			{
				if (null != this.parentList)
				{
					// Inside a list the key only changes when it is not used yet and the list
					// accepts it as a key; otherwise the call has no effect.
					if (!this.parentList.ContainsKey(a) && this.parentList.IsValidKey(a))
					{
						TaskList list = this.parentList;
						// The entry is taken out under its old key, renamed, then added back, so
						// the list's index always matches the key.
						list.RemoveKey(this.key);
						this.key = a;
						list.Add(this);
					}
				}
				else
				{
					this.key = a;
				}
			}
		}

		/// <summary>
		/// シーン名
		/// </summary>
		public string SceneName
		{
			get
			{
				return this.sceneName;
			}
			set
			{
				this.sceneName = value;
			}
		}
		/// <summary>
		/// エリア名
		/// </summary>
		public string GetPath()
		{
			return this.path;
		}
		/// <summary>
		/// エリア名
		/// </summary>
		public void SetPath(string a)
		{
			this.path = a;
		}
		/// <summary>
		/// 座標ハッシュ値
		/// </summary>
		public uint GetDepth()
		{
			return this.depth;
		}
		/// <summary>
		/// 座標ハッシュ値
		/// </summary>
		public void SetDepth(uint a)
		{
			this.depth = a;
		}
		/// <summary>
		/// アイコン表示
		/// </summary>
		public bool IsEnabled()
		{
			return this.enabled;
		}
		/// <summary>
		/// アイコン表示
		/// </summary>
		public void SetEnabled(bool a)
		{
			this.enabled = a;
		}
		/// <summary>
		/// LESSONキー
		/// </summary>
		public string GetContent()
		{
			return this.content;
		}
		/// <summary>
		/// LESSONキー
		/// </summary>
		public void SetContent(string a)
		{
			this.content = a;
			// The display text is looked up again each time the lesson key changes, so text set
			// earlier through Text is replaced.
			this.displayText = LocalizationCatalog.Instance.GetText(this.content);
		}
		/// <summary>
		/// 文言
		/// </summary>
		public string Text
		{
			get
			{
				return this.displayText;
			}
			set
			{
				this.displayText = value;
			}
		}
		/// <summary>
		/// キーが設定されているか
		/// </summary>
		public bool HasKey()
		{
			return !string.IsNullOrEmpty(this.key);
		}

		//------
		// 生成と破棄
		//------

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
			this.key = string.Empty;
			this.sceneName = string.Empty;
			this.path = string.Empty;
			// 4294967295 (uint.MaxValue) is the default value for the position hash;
			// IsDefaultAttribute checks for the same value.
			this.depth = 4294967295U;
			this.enabled = false;
			this.displayText = string.Empty;
			this.content = string.Empty;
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
			TaskEntry other = source as TaskEntry;
			if (other != null)
			{
				// The key is copied only while the entry has no parent, so the parent's key index
				// is kept correct.
				if (null == this.parentList)
				{
					this.key = other.GetKey();
				}
				this.sceneName = other.sceneName;
				this.path = other.path;
				this.depth = other.depth;
				this.enabled = other.enabled;
				this.displayText = other.displayText;
				this.content = other.content;
			}
			return this;
		}
		/// <summary>
		/// ディープコピーしたインスタンスの作成
		/// </summary>
		/// <returns>作成されたインスタンス</returns>
		public override ICopyable Clone()
		{
			return new TaskEntry().Copy(this);
		}

		/// <summary>
		/// インデックスを元に属性名を取得する
		/// </summary>
		/// <param name="n">属性のインデックス</param>
		/// <returns>属性名</returns>
		public override string GetAttributeName(int n)
		{
			if (0 <= n && 6 > n)
			{
				return TaskEntry.attributeNames.GetName(n);
			}
			// Unknown indices give an empty name instead of going to the base class.
			return string.Empty;
		}
		/// <summary>
		/// 属性名を元にインデックスを取得する
		/// </summary>
		/// <param name="name">属性名</param>
		/// <returns>属性のインデックス</returns>
		public override int GetAttributeIndex(string name)
		{
			int num = TaskEntry.attributeNames.IndexOf(name);
			if (0 <= num)
			{
				return num;
			}
			// Unknown names give -1.
			return -1;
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
					this.key = ReaderExtensions.ReadString(b);
					return true;
				case 1:
					this.sceneName = ReaderExtensions.ReadString(b);
					return true;
				case 2:
					this.path = ReaderExtensions.ReadString(b);
					return true;
				case 3:
					this.depth = ReaderExtensions.ReadUInt32(b);
					return true;
				case 4:
					this.enabled = ReaderExtensions.ReadBool(b);
					return true;
				case 5:
					// Goes through SetContent so the display text is filled in from the lesson key
					// at load time.
					this.SetContent(ReaderExtensions.ReadString(b));
					return true;
				default:
					return false;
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
					b.Write(this.sceneName);
					return true;
				case 2:
					b.Write(this.path);
					return true;
				case 3:
					b.Write(this.depth);
					return true;
				case 4:
					b.Write(this.enabled);
					return true;
				case 5:
					// Only the lesson key is saved; the display text is rebuilt from it on load.
					b.Write(this.content);
					return true;
				default:
					return false;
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
					return string.IsNullOrEmpty(this.sceneName);
				case 2:
					return string.IsNullOrEmpty(this.path);
				case 3:
					return 4294967295U == this.depth;
				case 4:
					return !this.enabled;
				case 5:
					return string.IsNullOrEmpty(this.content);
				default:
					return false;
			}
		}

		/// <summary>
		/// 属性の個数を取得する
		/// </summary>
		/// <returns>属性の個数</returns>
		public override int GetAttributeCount()
		{
			return 6;
		}
	}
}
