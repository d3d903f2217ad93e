/*
 * Holds an ordered list of text entries shown two per page, with a shared Default instance built
 * in the static constructor. PageSpread is the book's only serialized attribute. AddEntry moves it
 * to the page holding the newest entry and then raises PageChanged to subscribers.
 */
namespace Items
{
	using System;
	using Containers;
	using Data2;
	using Serialization;
	using db;

	public class JournalBook : TypedItemCollection<NamedItem>
	{
		public const string JournalName = "journal";

		protected int Spread;
		protected JournalChangedHandler PageChangedHandler;
		public static JournalBook Default;
		private static readonly AttributeNameTable attributeNames;

		public JournalBook() : base(JournalName)
		{
		}

		#region 📌 JournalBook static constructor
		static JournalBook()
		{
			Default = new JournalBook();
			attributeNames = new AttributeNameTable(new string[] { StringTable.Get(60706) });
		}
		#endregion

		#region 📌 JournalBook counts
		/// <summary>
		/// Operator precedence gives (count + 1) &gt;&gt; 1, which is pages of two rounded up: 0
		/// entries give 0 pages, 1 or 2 give 1, and 3 give 2.
		/// </summary>
		public int PageCount()
		{
			return Items.Count + 1 >> 1;
		}

		public int EntryCount()
		{
			return Items.Count;
		}
		#endregion

		#region 📌 JournalBook PageSpread
		/// <summary>
		/// このインスタンスの PageSpread プロパティを取得します。
		/// このインスタンスの PageSpread プロパティを設定します。
		/// </summary>
		public int PageSpread {
			get	{
				return Spread;
			}
			set	{
				Spread = value;
			}
		} // PageSpread
		#endregion

		#region 📌 JournalBook PageChanged
		public event JournalChangedHandler PageChanged
		{
			add { PageChangedHandler += value; }
			remove { PageChangedHandler -= value; }
		}
		#endregion

		#region 📌 JournalBook
		public override void Dispose()
		{
			base.Dispose();

			PageChangedHandler = null;
			Spread = 0;
		}
		/// <summary>
		/// Copies only the spread; entries are left as they are and the base copy is not called.
		/// </summary>
		public override ICopyable Copy(ICopyable sour)
		{
			var item = sour as JournalBook;
			if (null != item)
			{
				Spread = item.Spread;
			}
			return this;
		}
		public override ICopyable Clone()
		{
			return new JournalBook().Copy(this);
		}

		#region datatable
		public override string GetAttributeName(int index)
		{
			if (index >= 0 && index < 1)
			{
				return attributeNames.GetName(index);
			}
			return string.Empty;
		}
		public override int GetAttributeIndex(string name)
		{
			var idx = attributeNames.IndexOf(name);
			return idx >= 0 ? idx : -1;
		}
		public override int GetAttributeCount() { return 1; }

		public override bool SetAttribute(int index, AttributeReader data)
		{
			if ((JournalAttribute)index == JournalAttribute.PageSpread)
			{
				Spread = ReaderExtensions.ReadInt32(data);
				return true;
			}
			return false;
		}
		public override bool GetAttribute(int index, AttributeWriter data)
		{
			if ((JournalAttribute)index == JournalAttribute.PageSpread)
			{
				data.Write(Spread);
				return true;
			}
			return false;
		}
		public override bool IsDefaultAttribute(int index)
		{
			return (JournalAttribute)index == JournalAttribute.PageSpread && Spread == 0;
		}
		#endregion

		#endregion

		#region 📌 JournalBook entries
		/// <summary>
		/// A refused Add leaves the spread and event untouched. After a successful add, (count - 1)
		/// &gt;&gt; 1 is the zero-based page of the last entry: 1 or 2 entries give 0, and 3 give
		/// 1; Math.Max keeps it from dropping below 0.
		/// </summary>
		public bool AddEntry(string text)
		{
			if (!Add(new NamedItem(text)))
			{
				return false;
			}
			Spread = Math.Max(Items.Count - 1 >> 1, 0);
			if (PageChangedHandler != null)
			{
				PageChangedHandler(this, JournalEventKind.EntryAdded);
			}
			return true;
		}

		public string GetEntryText(int index)
		{
			// Any index outside 0 to count - 1 returns an empty string instead of throwing.
			if (index >= Items.Count || index < 0)
			{
				return string.Empty;
			}
			return Items[index].GetName();
		}
		#endregion
	} // JournalBook
}
