namespace App.Widgets
{
	using System;
	using c = global::Geometry;
	using Data2;
	using Elements;
	using Serialization;

	/// <summary>
	/// Панель с прокручиваемым содержимым
	/// </summary>
	public class PanelElement : AnchoredWidget
	{
		/// <summary>
		/// Тэг типа панели
		/// </summary>
		public const string TypeTag = "panel";

		/// <summary>
		/// Границы дочерних элементов
		/// </summary>
		protected c.Rect2 ChildBounds;

		protected ref c.Rect2 mBindingAnchors => ref ChildBounds;

		/// <summary>
		/// Полоса прокрутки по вертикали
		/// </summary>
		protected ScrollBar PrimarySource;

		/// <summary>
		/// Имя полосы прокрутки по вертикали (атрибут)
		/// </summary>
		protected string PrimarySourceName;

		/// <summary>
		/// Полоса прокрутки по горизонтали
		/// </summary>
		protected ScrollBar SecondarySource;

		/// <summary>
		/// Имя полосы прокрутки по горизонтали (атрибут)
		/// </summary>
		protected string SecondarySourceName;

		/// <summary>
		/// Поля (атрибут)
		/// </summary>
		protected c.Defaults Margin2;

		/// <summary>
		/// Инициализировать экземпляр
		/// </summary>
		public PanelElement()
		{
			// ChildBounds starts at the same empty value ResetOffset restores, so content size
			// falls back to placement until children are measured.
			ChildBounds = c.Rect2.Empty;
			PrimarySourceName = string.Empty;
			SecondarySourceName = string.Empty;
			Margin2 = c.Defaults.Empty;
			solid = true;
		}

		/// <summary>
		/// Получить границы дочерних элементов
		/// </summary>
		public c.Rect2 GetOffset()
		{
			return ChildBounds;
		}

		/// <summary>
		/// Получить полосу прокрутки по вертикали
		/// </summary>
		public ScrollBar GetPrimarySource()
		{
			return PrimarySource;
		}

		/// <summary>
		/// Получить полосу прокрутки по горизонтали
		/// </summary>
		public ScrollBar GetSecondarySource()
		{
			return SecondarySource;
		}

		/// <summary>
		/// Получить имя полосы прокрутки по вертикали (атрибут)
		/// </summary>
		public string GetPrimarySourceName()
		{
			return PrimarySourceName;
		}

		/// <summary>
		/// Задать имя полосы прокрутки по вертикали (атрибут)
		/// </summary>
		public void SetPrimarySourceName(string a)
		{
			if (PrimarySourceName != a)
			{
				PrimarySourceName = a;
				// 16384 is the dirty bit RefreshSources checks to look the vertical scroll bar up
				// again by name; it is also part of the 53312 mask.
				MarkDirty(16384u);
			}
		}

		/// <summary>
		/// Получить имя полосы прокрутки по горизонтали (атрибут)
		/// </summary>
		public string GetSecondarySourceName()
		{
			return SecondarySourceName;
		}

		/// <summary>
		/// Задать имя полосы прокрутки по горизонтали (атрибут)
		/// </summary>
		public void SetSecondarySourceName(string a)
		{
			if (SecondarySourceName != a)
			{
				SecondarySourceName = a;
				// 32768 is the dirty bit RefreshSources checks to look the horizontal scroll bar
				// up again; it is also part of the 53312 mask.
				MarkDirty(32768u);
			}
		}

		/// <summary>
		/// Получить поля
		/// </summary>
		public c.Defaults GetMargin()
		{
			return Margin2;
		}

		/// <summary>
		/// Задать поля
		/// </summary>
		public void SetMargin(c.Defaults a)
		{
			if (Margin2 != a)
			{
				Margin2 = a;
				// 4096 is part of the 53312 mask, so a margin change makes OnStateUpdated
				// recompute the scroll bar ranges.
				MarkDirty(4096u);
			}
		}

		/// <summary>
		/// Получить вычисленное имя типа ноды
		/// </summary>
		public override string GetTypeName()
		{
			return db.StringTable.pae(7082);
		}

		/// <summary>
		/// Освободить ресурсы
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();

			// Handlers stay attached to the scroll bars; only the references are dropped here.
			PrimarySource = null;
			SecondarySource = null;
		}

		/// <summary>
		/// Сбросить в начальное состояние
		/// </summary>
		public override void Expose()
		{
			base.Expose();

			solid = true;
			ChildBounds = c.Rect2.Empty;
			// The setters are used rather than plain assignment so that the dirty bits are raised
			// and the sources are looked up again.
			SetPrimarySourceName(string.Empty);
			SetSecondarySourceName(string.Empty);
			SetMargin(c.Defaults.Empty);
		}

		/// <summary>
		/// Скопировать состояние
		/// </summary>
		public override ICopyable Copy(ICopyable a)
		{
			PanelElement b = a as PanelElement;
			if (b != null)
			{
				// The margin and the source names are copied; the scroll bars are resolved again
				// by name on the target.
				SetPrimarySourceName(b.PrimarySourceName);
				SetSecondarySourceName(b.SecondarySourceName);
				SetMargin(b.Margin2);
			}
			return base.Copy(a);
		}

		/// <summary>
		/// Создать копию
		/// </summary>
		public override ICopyable Clone()
		{
			return new PanelElement().Copy(this);
		}

		/// <summary>
		/// Обновить активность состояния
		/// </summary>
		protected override void OnStateUpdate()
		{
			base.OnStateUpdate();

			// The scroll bars are resolved here, before OnStateUpdated reads them to set their
			// ranges.
			RefreshSources();
		}

		/// <summary>
		/// Было обновлено состояние
		/// </summary>
		protected override void OnStateUpdated()
		{
			base.OnStateUpdated();

			// 53312 = 4096 | 16384 | 32768, so the ranges are recalculated after a margin change
			// or after either source is rebound.
			if (IsDirty(53312u))
			{
				UpdateSourceOffsets();
			}
		}

		/// <summary>
		/// Запросить перерисовку
		/// </summary>
		protected override void RequestRedraw()
		{
			base.RequestRedraw();
			// Child bounds are measured again on each redraw so that GetClampRange works on the
			// current content.
			ResetOffset();
		}

		/// <summary>
		/// Обработать действие колеса мыши
		/// </summary>
		public override void OnOpacityChanged(float a)
		{
			base.OnOpacityChanged(a);
			// One wheel unit moves the content 100 units vertically, the same scale given to the
			// scroll bars through WheelScale(100).
			MoveBy(new c.Point(0, (int)(a * 100f)));
		}

		/// <summary>
		/// Получить индекс атрибута
		/// </summary>
		public override int GetAttributeIndex(string a)
		{
			int b = AttributeNames.IndexOf(a);
			if (b >= 0)
			{
				// The panel's own attributes come after the 14 base ones, so indices 14 to 16 map
				// to the three names in the table.
				return b + 14;
			}
			return base.GetAttributeIndex(a);
		}

		/// <summary>
		/// Получить имя атрибута
		/// </summary>
		public override string GetAttributeName(int a)
		{
			if (a >= 14 && a < 17)
			{
				return AttributeNames.GetName(a - 14);
			}
			return base.GetAttributeName(a);
		}

		/// <summary>
		/// Получить число атрибутов
		/// </summary>
		public override int GetAttributeCount()
		{
			// 14 base attributes plus the 3 panel attributes; LayoutPanel starts its own indices
			// at 17.
			return 17;
		}

		/// <summary>
		/// Задать значение атрибута в памяти
		/// </summary>
		public override bool SetAttribute(int a, AttributeReader b)
		{
			switch ((PanelAttr)a)
			{
				case PanelAttr.PrimarySource:
					SetPrimarySourceName(ReaderExtensions.ReadString(b));
					return true;
				case PanelAttr.SecondarySource:
					SetSecondarySourceName(ReaderExtensions.ReadString(b));
					return true;
				case PanelAttr.Margin:
					SetMargin(c.Defaults.ReadCorners(b));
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
			switch ((PanelAttr)a)
			{
				case PanelAttr.PrimarySource:
					b.Write(PrimarySourceName);
					return true;
				case PanelAttr.SecondarySource:
					b.Write(SecondarySourceName);
					return true;
				case PanelAttr.Margin:
					c.Defaults.WriteCorners(b, Margin2);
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
			PanelAttr b = (PanelAttr)a;
			switch (b)
			{
				case PanelAttr.PrimarySource:
					return PrimarySourceName == string.Empty;
				case PanelAttr.SecondarySource:
					return SecondarySourceName == string.Empty;
				case PanelAttr.Margin:
					return Margin2 == c.Defaults.Empty;
				default:
				{
					CommonAttribute g = (CommonAttribute)a;
					if (g == CommonAttribute.Solid)
					{
						// Solid is set to true by the constructor and by Expose, so for this type
						// true counts as the default.
						return solid;
					}
					return base.IsDefaultAttribute(a);
				}
			}
		}

		/// <summary>
		/// Сдвинуть содержимое так, чтобы дочерний элемент был виден
		/// </summary>
		public virtual bool NudgeToFit(Widget a)
		{
			if (FindChildNode((SceneNode)a) == null)
			{
				return false;
			}
			c.Rect2 b = LocalBounds() - Margin2;
			c.Rect2 g = a.Bounds();
			g.Offset(offset);
			// If the child already fits inside the area within the margin, the offset is left
			// unchanged.
			if (b.Contains(g))
			{
				return false;
			}
			c.Point o = offset;
			if (g.Min.Y < b.Min.Y)
			{
				// Moves the content down by the top gap so that the child's top edge meets the
				// visible top edge.
				o.Y = o.Y + (b.GetMin().Y - g.GetMin().Y);
			}
			else if (g.Max.Y > b.Max.Y)
			{
				// The upward shift is capped by the child's own top coordinate, so content is
				// never pushed past its origin.
				o.Y = o.Y - Math.Min(g.Max.Y - b.GetMax().Y, g.Min.Y);
			}
			if (g.Min.X < b.Min.X)
			{
				// Horizontal counterpart of the vertical case above, handling the left edge.
				o.X = o.X + (b.Min.X - g.GetMin().X);
			}
			else if (g.Max.X > b.Max.X)
			{
				// Horizontal counterpart of the vertical case above, handling the right edge.
				o.X = o.X - Math.Min(g.Max.X - b.Max.X, g.Min.X);
			}
			SetOffset(o);
			return true;
		}

		/// <summary>
		/// Получить размер содержимого
		/// </summary>
		public override c.Size GetPreferredSize()
		{
			UpdateState();
			if (ChildBounds.IsDegenerate())
			{
				// With no measured children, the content size is the panel's own placement size.
				return placement2.GetSize();
			}
			// The margin is added back so that the scroll range includes padding around the
			// children.
			return (ChildBounds + Margin2).GetSize();
		}

		/// <summary>
		/// Обновить ссылки на полосы прокрутки
		/// </summary>
		protected void RefreshSources()
		{
			SceneNode a = GetParent();
			if (IsDirty(16384u))
			{
				if (PrimarySource != null)
				{
					// The old handler is removed before rebinding, so the panel is never
					// subscribed twice or left on a stale bar.
					PrimarySource.ValueChanged -= new SourceHandler(OnSourceChanged);
				}
				// The bar is searched among the parent's descendants; with no parent the source is
				// cleared.
				PrimarySource = ((a != null) ? a.FindDescendantByName<ScrollBar>(PrimarySourceName) : null);
				if (PrimarySource != null)
				{
					// The stored name is set to the key of the bar actually found.
					PrimarySourceName = PrimarySource.GetKey();
					PrimarySource.ValueChanged += new SourceHandler(OnSourceChanged);
					PrimarySource.WheelScale = 100;
				}
			}
			if (IsDirty(32768u))
			{
				if (SecondarySource != null)
				{
					SecondarySource.ValueChanged -= new SourceHandler(OnSourceChanged);
				}
				SecondarySource = ((a != null) ? a.FindDescendantByName<ScrollBar>(SecondarySourceName) : null);
				if (SecondarySource != null)
				{
					SecondarySourceName = SecondarySource.GetKey();
					SecondarySource.ValueChanged += new SourceHandler(OnSourceChanged);
					SecondarySource.WheelScale = 100;
				}
			}
		}

		/// <summary>
		/// Было изменено значение полосы прокрутки
		/// </summary>
		protected void OnSourceChanged(ScrollBar a, SourceChange b)
		{
			if (b != SourceChange.Value)
			{
				return;
			}
			// The value check stops an update loop between the bar and the offset. Vertical bar
			// values are the negated offset, so 30 on the bar gives offset -30.
			if (object.ReferenceEquals(a, PrimarySource) && offset.Y != a.Value)
			{
				SetOffset(new c.Point(offset.X, -a.Value));
			}
			if (object.ReferenceEquals(a, SecondarySource) && offset.X != a.Value)
			{
				SetOffset(new c.Point(-a.Value, offset.Y));
			}
		}

		/// <summary>
		/// Сдвинуть содержимое
		/// </summary>
		public void MoveBy(c.Point a)
		{
			c.Defaults b = GetClampRange();
			c.Point g = offset;
			// An axis is skipped when its range is empty, that is when the content fits on that
			// axis.
			if (b.Y1 < 0 || b.Y2 > 0)
			{
				// Movement is applied only toward the open end of the range, so an offset past a
				// limit is not pushed further out.
				if (g.Y < b.Y2 && a.Y > 0 || g.Y > b.Y1 && a.Y < 0)
				{
					g.Y = g.Y + a.Y;
					// After the move the offset is clamped into the range; for example, range
					// -200..0 with offset -190 and delta -50 gives -200.
					if (g.Y < b.Y1)
					{
						g.Y = b.Y1;
					}
					if (g.Y > b.Y2)
					{
						g.Y = b.Y2;
					}
				}
			}
			if (b.X1 < 0 || b.X2 > 0)
			{
				if (g.X < b.X2 && a.X > 0 || g.X > b.X1 && a.X < 0)
				{
					g.X = g.X + a.X;
					if (g.X < b.X1)
					{
						g.X = b.X1;
					}
					if (g.X > b.X2)
					{
						g.X = b.X2;
					}
				}
			}
			SetOffset(g);
		}

		/// <summary>
		/// Пересчитать размеры дочерних элементов
		/// </summary>
		protected void ResetOffset()
		{
			ChildBounds = c.Rect2.Empty;
			// With no children the bounds stay empty, and GetClampRange and the content size treat
			// the content as having no extent.
			if (children2.Count == 0)
			{
				return;
			}
			this.ForEachChild<Widget>(CollectChildBounds);
		}

		/// <summary>
		/// Обновить диапазоны и значения полос прокрутки
		/// </summary>
		protected void UpdateSourceOffsets()
		{
			c.Defaults a = GetClampRange();
			if (PrimarySource != null)
			{
				// The bar's range is the negated offset range, so bar values grow as the content
				// moves up or left.
				PrimarySource.SetRange(-a.Y1, -a.Y2);
				// SetValueClamped keeps the bar inside its range even when the current offset is
				// outside it.
				PrimarySource.SetValueClamped(-Offset().Y);
			}
			if (SecondarySource != null)
			{
				SecondarySource.SetRange(-a.X1, -a.X2);
				SecondarySource.SetValueClamped(-Offset().X);
			}
		}

		/// <summary>
		/// Получить допустимый диапазон смещения
		/// </summary>
		public c.Defaults GetClampRange()
		{
			c.Rect2 a = LocalBounds() - Margin2;
			c.Rect2 b = a.Intersect(ChildBounds);
			// If the visible area and the child bounds do not overlap, the range is taken from the
			// visible area itself.
			if (b.IsDegenerate())
			{
				return a.GetMargin(ChildBounds);
			}
			return b.GetMargin(ChildBounds);
		}

		/// <summary>
		/// Добавить границы дочернего элемента
		/// </summary>
		private void CollectChildBounds(Widget a)
		{
			ChildBounds.Include(a.GetMarginBounds());
		}

		/// <summary>
		/// Таблица ассоциации имен атрибутов с индексами
		/// </summary>
		private static readonly AttributeNameTable AttributeNames;

		static PanelElement()
		{
			// The order of the names sets the attribute indices 14, 15 and 16.
			AttributeNames = new AttributeNameTable(new string[] { db.StringTable.pae(7096), db.StringTable.pae(7130), db.StringTable.pae(7164) });
		}
	}
}
