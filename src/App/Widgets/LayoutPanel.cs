namespace App.Widgets
{
	using System;
	using c = global::Geometry;
	using Data2;
	using Serialization;

	/// <summary>
	/// Панель с раскладкой, зависящей от формата
	/// </summary>
	public class LayoutPanel : PanelElement
	{
		/// <summary>
		/// Лейаут в зависимости от формата
		/// </summary>
		public const string LayoutTag = "format_layout";

		/// <summary>
		/// Признак форматирования
		/// </summary>
		protected bool Formatted;

		/// <summary>
		/// Активная раскладка
		/// </summary>
		protected c.Size Layout;

		/// <summary>
		/// Инициализировать экземпляр
		/// </summary>
		public LayoutPanel()
		{
			Layout = c.Size.Zero;
		}

		/// <summary>
		/// Получить активную раскладку
		/// </summary>
		public c.Size GetLayout()
		{
			return Layout;
		}

		/// <summary>
		/// Задать активную раскладку
		/// </summary>
		public void SetLayout(c.Size a)
		{
			if (Layout != a)
			{
				Layout = a;
				// This uses the same 4096 dirty bit as the margin, so a layout change also sends
				// the scroll ranges through recalculation.
				MarkDirty(4096u);
			}
		}

		/// <summary>
		/// Получить признак форматирования
		/// </summary>
		public bool IsFormatted()
		{
			return Formatted;
		}

		/// <summary>
		/// Задать признак форматирования
		/// </summary>
		public void SetFormatted(bool a)
		{
			if (Formatted != a)
			{
				Formatted = a;
				MarkDirty(4096u);
			}
		}

		/// <summary>
		/// Получить вычисленное имя типа ноды
		/// </summary>
		public override string GetTypeName()
		{
			return db.StringTable.pae(7182);
		}

		/// <summary>
		/// Скопировать состояние
		/// </summary>
		public override ICopyable Copy(ICopyable a)
		{
			LayoutPanel b = a as LayoutPanel;
			if (b != null)
			{
				SetLayout(b.Layout);
				SetFormatted(b.Formatted);
			}
			return base.Copy(a);
		}

		/// <summary>
		/// Сбросить в начальное состояние
		/// </summary>
		public override void Expose()
		{
			base.Expose();

			// Plain assignment is used here, so unlike the setters no dirty bit is raised by this
			// reset.
			Layout = c.Size.Zero;
			Formatted = false;
		}

		/// <summary>
		/// Создать копию
		/// </summary>
		public override ICopyable Clone()
		{
			return new LayoutPanel().Copy(this);
		}

		/// <summary>
		/// Запросить перерисовку
		/// </summary>
		protected override void RequestRedraw()
		{
			// The base RequestRedraw is not called, so children are not measured here and
			// ChildBounds is left empty.
			ResetFormatState();
			// Raises pending flag 4 on the host page module, if one can be reached, so that the
			// host can lay out again.
			TryInvokeOnHost(new Action<PageModule>(MarkHost));
		}

		/// <summary>
		/// Получить индекс атрибута
		/// </summary>
		public override int GetAttributeIndex(string a)
		{
			int b = AttributeNames.IndexOf(a);
			if (b >= 0)
			{
				// Layout attributes follow the 17 indices used by the panel, so they take indices
				// 17 and up.
				return b + 17;
			}
			return base.GetAttributeIndex(a);
		}

		/// <summary>
		/// Получить имя атрибута
		/// </summary>
		public override string GetAttributeName(int a)
		{
			if (a >= 17 && a < 19)
			{
				return AttributeNames.GetName(a - 17);
			}
			return base.GetAttributeName(a);
		}

		/// <summary>
		/// Получить число атрибутов
		/// </summary>
		public override int GetAttributeCount()
		{
			// 17 inherited attributes plus those of this class.
			return 19;
		}

		/// <summary>
		/// Задать значение атрибута в памяти
		/// </summary>
		public override bool SetAttribute(int a, AttributeReader b)
		{
			switch ((LayoutAttr)a)
			{
				case LayoutAttr.Layout:
					// Reading the attribute assigns the field directly, so no dirty bit is raised,
					// unlike SetLayout.
					Layout = c.Size.ReadCoords(b);
					return true;
				case LayoutAttr.Formatted:
					// Any non-zero integer is read as true.
					Formatted = !(ReaderExtensions.ReadInt32(b) == 0);
					return true;
				default:
					return base.SetAttribute(a, b);
			}
		}

		/// <summary>
		/// Получить значение атрибута в памяти
		/// </summary>
		public override bool GetAttribute(int a, AttributeWriter b)
		{
			switch ((LayoutAttr)a)
			{
				case LayoutAttr.Layout:
					c.Size.WriteCoords(b, Layout);
					return true;
				case LayoutAttr.Formatted:
					b.Write(Formatted);
					return true;
				default:
					return base.GetAttribute(a, b);
			}
		}

		/// <summary>
		/// Совпадает ли атрибут со значением по умолчанию
		/// </summary>
		public override bool IsDefaultAttribute(int a)
		{
			switch ((LayoutAttr)a)
			{
				case LayoutAttr.Layout:
					return Layout.IsZero();
				case LayoutAttr.Formatted:
					return !Formatted;
				default:
					return base.IsDefaultAttribute(a);
			}
		}

		/// <summary>
		/// Сбросить состояние форматирования
		/// </summary>
		protected void ResetFormatState()
		{
			ChildBounds = c.Rect2.Empty;
			if (children2.Count == 0)
			{
				return;
			}
			// Both branches end with ChildBounds empty, whether or not there are children.
			ChildBounds = c.Rect2.Empty;
		}

		/// <summary>
		/// Пометить модуль страницы
		/// </summary>
		private static void MarkHost(PageModule a)
		{
			a.AddPendingFlags(4u);
		}

		/// <summary>
		/// Таблица ассоциации имен атрибутов с индексами
		/// </summary>
		private static readonly AttributeNameTable AttributeNames;

		static LayoutPanel()
		{
			AttributeNames = new AttributeNameTable(new string[] { db.StringTable.pae(7212), db.StringTable.pae(7240) });
		}
	}
}
