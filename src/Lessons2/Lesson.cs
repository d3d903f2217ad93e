using Containers;
using Data2;
using Hierarchy;
using Serialization;

namespace Lessons2
{
	/// <summary>
	/// LESSON
	/// </summary>
	public class Lesson : TypedItemCollection<ItemSettings>
	{
		/// <summary>
		/// XML要素名
		/// </summary>
		public const string LessonKind = "lesson";

		public Lesson() : base(LessonKind)
		{
		}

		//--------
		// 属性
		//--------

		/// <summary>
		/// 行のキー
		/// </summary>
		protected string name = string.Empty;

		/// <summary>
		/// 最大実行時間（秒）
		/// </summary>
		protected float duration;

		//------
		// 静的
		//------

		/// <summary>
		/// 属性名リスト
		/// </summary>
		private static readonly AttributeNameTable attributeNames = new AttributeNameTable(new string[]
		{
			"key",
			"max_seconds"
		});

		//------
		// プロパティ
		//------

		/// <summary>
		/// 行のキー
		/// </summary>
		public string GetName()
		{
			return this.name;
		}
		/// <summary>
		/// 行のキー
		/// </summary>
		public void SetName(string a)
		{
			this.name = a;
		}
		/// <summary>
		/// 最大実行時間（秒）
		/// </summary>
		public float GetDuration()
		{
			return this.duration;
		}
		/// <summary>
		/// 最大実行時間（秒）
		/// </summary>
		public void SetDuration(float a)
		{
			this.duration = a;
		}

		//------
		// 処理
		//------

		/// <summary>
		/// 文字列に変換する
		/// </summary>
		/// <returns>文字列</returns>
		public override string ToString()
		{
			return string.Format("{0}行 行数：{1}", LocalizationCatalog.Instance.LookupText(this.name), this.Count);
		}

		//------
		// アクセサ
		//------

		/// <summary>
		/// 要素名の取得
		/// </summary>
		/// <returns>要素名</returns>
		public override string GetTypeName()
		{
			return "lesson";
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
			Lesson other = source as Lesson;
			if (other != null)
			{
				this.name = other.name;
				// The duration is copied as well, so copies and clones keep the time limit.
				this.duration = other.duration;
			}
			return base.Copy(source);
		}
		/// <summary>
		/// ディープコピーしたインスタンスの作成
		/// </summary>
		/// <returns>作成されたインスタンス</returns>
		public override ICopyable Clone()
		{
			return new Lesson().Copy(this);
		}

		/// <summary>
		/// インデックスを元に属性名を取得する
		/// </summary>
		/// <param name="n">属性のインデックス</param>
		/// <returns>属性名</returns>
		public override string GetAttributeName(int n)
		{
			if (0 <= n && 2 > n)
			{
				return Lesson.attributeNames.GetName(n);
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
			int num = Lesson.attributeNames.IndexOf(name);
			if (0 <= num)
			{
				return num;
			}
			// The name "lesson_key" is taken as attribute 0, the same as "key".
			if (!(name == "lesson_key"))
			{
				return base.GetAttributeIndex(name);
			}
			// The same index means a value under "lesson_key" is read as the name.
			return 0;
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
					this.name = ReaderExtensions.ReadString(b);
					return true;
				case 1:
					this.duration = ReaderExtensions.ReadSingle(b);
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
					b.Write(this.name);
					return true;
				case 1:
					b.Write(this.duration);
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
					return string.IsNullOrEmpty(this.name);
				case 1:
					// Only exactly 0 counts as the default.
					return this.duration.Equals(0f);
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
			return 2;
		}
	}
}
