namespace App.Geometry
{
	using global::Geometry;
	using Components;
	using Core2;
	using Data2;
	using Serialization;
	using System;
	using System.Globalization;

	/// <summary>
	/// Атрибут вершины с цветом
	/// </summary>
	public class Vector2Tagged : Vector2Value
	{
		/// <summary>
		/// Цвет вершины
		/// </summary>
		public Color2 Style;

		/// <summary>
		/// Таблица ассоциации имен атрибутов с индексами
		/// </summary>
		private static readonly AttributeNameTable AttributeNames;

		/// <summary>
		/// Конструктор по умолчанию
		/// </summary>
		public Vector2Tagged()
		{
			Style = Color2.White;
		}
		/// <summary>
		/// Конструктор по копии
		/// </summary>
		public Vector2Tagged(Vector2Tagged a) : base(a)
		{
			Style = Color2.White;
			Style = a.Style;
		}
		/// <summary>
		/// Конструктор по исходным данным базовой структурой
		/// </summary>
		public Vector2Tagged(Vector22 a) : base(a)
		{
			Style = Color2.White;
		}
		/// <summary>
		/// Конструктор по исходным данным
		/// </summary>
		public Vector2Tagged(Vector22 a, Color2 b) : base(a)
		{
			Style = Color2.White;
			Style = b;
		}
		/// <summary>
		/// Получить цвет вершины
		/// </summary>
		public Color2 GetStyle()
		{
			return Style;
		}
		/// <summary>
		/// Задать цвет вершины
		/// </summary>
		public void SetStyle(Color2 a)
		{
			Style = a;
		}
		/// <summary>
		/// Сформировать текстовое представление вершины
		/// </summary>
		public override string ToString(IFormatProvider a)
		{
			// The base coordinate text and the colour are joined with a semicolon in the format
			// string taken from the table.
			return string.Format(db.StringTable.pae(7288), base.ToString(a), ';', Style);
		}
		/// <summary>
		/// Равны ли вершины
		/// </summary>
		public override bool Equals(object a)
		{
			Vector2Tagged b = a as Vector2Tagged;
			// A plain Vector2Value never equals a Vector2Tagged here, even with the same
			// coordinates.
			return !(b == null) && b == this;
		}
		/// <summary>
		/// Получить хэш код вершины
		/// </summary>
		public override int GetHashCode()
		{
			return Coordinates.GetHashCode() ^ Style.GetHashCode();
		}
		/// <summary>
		/// Парсить вершину из строки
		/// </summary>
		public override bool TryParse(string a, IFormatProvider b)
		{
			string[] array = a.Split(Separators.Separators2, StringSplitOptions.RemoveEmptyEntries);
			// Needs at least three fields: two coordinates and a colour. The coordinates may
			// already be overwritten when the colour fails to parse.
			if (array.Length < 3)
			{
				return false;
			}
			int num = 0;
			if (!float.TryParse(array[num++], NumberStyles.Float, b, out Coordinates.X))
			{
				return false;
			}
			if (!float.TryParse(array[num++], NumberStyles.Float, b, out Coordinates.Y))
			{
				return false;
			}
			if (!Color2.TryParseHex(array[num++], b, out Style))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Скопировать состояние
		/// </summary>
		public override ICopyable Copy(ICopyable a)
		{
			// Only a Vector2Tagged source is copied; a plain Vector2Value source leaves both
			// coordinates and colour unchanged.
			Vector2Tagged b = a as Vector2Tagged;
			if (b != null)
			{
				Coordinates = b.Coordinates;
				Style = b.Style;
			}
			return this;
		}

		/// <summary>
		/// Создать копию
		/// </summary>
		public override ICopyable Clone()
		{
			return new Vector2Tagged().Copy(this);
		}

		/// <summary>
		/// Сформировать интерполированную вершину
		/// </summary>
		public override Vector2Value Lerp(Vector2Value a, Vector2Value b, float g)
		{
			Vector2Tagged ln = a as Vector2Tagged;
			Vector2Tagged ln2 = b as Vector2Tagged;
			// Blending takes place only when both ends carry a colour; otherwise this object is
			// returned unchanged.
			if (ln != null && ln2 != null)
			{
				Vector22.Lerp(out Coordinates, ref a.Coordinates, ref b.Coordinates, g);
				Color2.Lerp(out Style, ref ln.Style, ref ln2.Style, g);
			}
			return this;
		}

		/// <summary>
		/// Получить индекс атрибута
		/// </summary>
		public override int GetAttributeIndex(string a)
		{
			int num = AttributeNames.IndexOf(a);
			if (num >= 0)
			{
				// Index 0 belongs to the base coordinates, so the colour attribute takes index 1.
				return num + 1;
			}
			return base.GetAttributeIndex(a);
		}

		/// <summary>
		/// Получить имя атрибута
		/// </summary>
		public override string GetAttributeName(int a)
		{
			if (a >= 1 && a < 2)
			{
				return AttributeNames.GetName(a - 1);
			}
			return base.GetAttributeName(a);
		}

		/// <summary>
		/// Получить число атрибутов
		/// </summary>
		public override int GetAttributeCount()
		{
			return 2;
		}

		/// <summary>
		/// Задать значение атрибута в памяти
		/// </summary>
		public override bool SetAttribute(int a, AttributeReader b)
		{
			StyleAttr c = (StyleAttr)a;
			if (c == StyleAttr.Style)
			{
				SetStyle(ReaderExtensions.ReadAkvValue(b));
				return true;
			}
			return base.SetAttribute(a, b);
		}

		/// <summary>
		/// Получить значение атрибута в памяти
		/// </summary>
		public override bool GetAttribute(int a, AttributeWriter b)
		{
			StyleAttr c = (StyleAttr)a;
			if (c == StyleAttr.Style)
			{
				b.Write(Style);
				return true;
			}
			return base.GetAttribute(a, b);
		}

		/// <summary>
		/// Совпадает ли атрибут со значением по умолчанию
		/// </summary>
		public override bool IsDefaultAttribute(int a)
		{
			StyleAttr b = (StyleAttr)a;
			if (b == StyleAttr.Style)
			{
				return Style == Color2.White;
			}
			return base.IsDefaultAttribute(a);
		}

		/// <summary>
		/// Задать данные
		/// </summary>
		public void SetValue(Vector22 a, Color2 b)
		{
			Coordinates = a;
			Style = b;
		}
		/// <summary>
		/// Задать данные
		/// </summary>
		public void SetValue(float a, float b, Color2 g)
		{
			Coordinates.X = a;
			Coordinates.Y = b;
			Style = g;
		}
		/// <summary>
		/// Оператор приведения к компонентам вершины
		/// </summary>
		public static implicit operator Vector22(Vector2Tagged a)
		{
			return a.Coordinates;
		}
		/// <summary>
		/// Оператор приведения к цвету вершины
		/// </summary>
		public static implicit operator Color2(Vector2Tagged a)
		{
			return a.Style;
		}
		/// <summary>
		/// Равны ли вершины
		/// </summary>
		public static bool operator ==(Vector2Tagged a, Vector2Tagged b)
		{
			if (object.ReferenceEquals(a, b))
			{
				return true;
			}
			if (object.ReferenceEquals(a, null) || object.ReferenceEquals(b, null))
			{
				return false;
			}
			// Two tagged values are equal only when both the coordinates and the colour match.
			return a.Coordinates == b.Coordinates && a.Style == b.Style;
		}
		/// <summary>
		/// Различны ли вершины
		/// </summary>
		public static bool operator !=(Vector2Tagged a, Vector2Tagged b)
		{
			if (object.ReferenceEquals(a, b))
			{
				return false;
			}
			if (object.ReferenceEquals(a, null) || object.ReferenceEquals(b, null))
			{
				return true;
			}
			return a.Coordinates != b.Coordinates || a.Style != b.Style;
		}

		static Vector2Tagged()
		{
			AttributeNames = new AttributeNameTable(new string[] { db.StringTable.pae(7310) });
		}
	}
}
