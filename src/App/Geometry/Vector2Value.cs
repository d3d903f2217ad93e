namespace App.Geometry
{
	using global::Geometry;
	using Components;
	using Data2;
	using Serialization;
	using System;
	using System.Globalization;

	/// <summary>
	/// Атрибут вершины
	/// </summary>
	public class Vector2Value : TypedObject, ITextParsable
	{
		/// <summary>
		/// Тэг вершины
		/// </summary>
		public const string VertexTag = "vertex";

		/// <summary>
		/// Данные вершины
		/// </summary>
		public Vector22 Coordinates;

		/// <summary>
		/// Таблица ассоциации имен атрибутов с индексами
		/// </summary>
		private static readonly AttributeNameTable AttributeNames;

		/// <summary>
		/// Конструктор по умолчанию
		/// </summary>
		public Vector2Value()
		{
			Coordinates = Vector22.Zero;
		}
		/// <summary>
		/// Конструктор по копии
		/// </summary>
		public Vector2Value(Vector2Value a)
		{
			Coordinates = Vector22.Zero;
			Coordinates = a.Coordinates;
		}
		/// <summary>
		/// Конструктор по исходным данным
		/// </summary>
		public Vector2Value(Vector22 a)
		{
			Coordinates = Vector22.Zero;
			Coordinates = a;
		}
		/// <summary>
		/// Получить данные вершины
		/// </summary>
		public Vector22 GetCoordinates()
		{
			return Coordinates;
		}
		/// <summary>
		/// Задать данные вершины
		/// </summary>
		public void SetCoordinates(Vector22 a)
		{
			Coordinates = a;
		}
		/// <summary>
		/// Получить текстовое представление вершины в инвариантной локали
		/// </summary>
		public override string ToString()
		{
			return ToString(CultureInfo.InvariantCulture);
		}
		/// <summary>
		/// Равны ли вершины
		/// </summary>
		public override bool Equals(object a)
		{
			Vector2Value b = a as Vector2Value;
			// Reference and value equality go through the operator ==, which compares the
			// coordinates only.
			return !(b == null) && b == this;
		}
		/// <summary>
		/// Получить хэш код вершины
		/// </summary>
		public override int GetHashCode()
		{
			return Coordinates.GetHashCode();
		}
		/// <summary>
		/// Сформировать текстовое представление вершины
		/// </summary>
		public virtual string ToString(IFormatProvider a)
		{
			return Coordinates.ToString(a);
		}
		/// <summary>
		/// Парсить вершину из строки
		/// </summary>
		public virtual bool TryParse(string a, IFormatProvider b)
		{
			// Extra fields after the first two are ignored; empty parts between separators are
			// dropped before counting.
			string[] array = a.Split(Separators.Separators2, StringSplitOptions.RemoveEmptyEntries);
			if (array.Length < 2)
			{
				return false;
			}
			int num = 0;
			// Parsing writes straight into Coordinates, so if the second number fails, the first
			// has already changed.
			if (!float.TryParse(array[num++], NumberStyles.Float, b, out Coordinates.X))
			{
				return false;
			}
			if (!float.TryParse(array[num++], NumberStyles.Float, b, out Coordinates.Y))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Получить вычисленное имя типа ноды
		/// </summary>
		public override string GetTypeName()
		{
			return db.StringTable.pae(7262);
		}

		/// <summary>
		/// Скопировать состояние
		/// </summary>
		public override ICopyable Copy(ICopyable a)
		{
			Vector2Value b = a as Vector2Value;
			if (b != null)
			{
				Coordinates = b.Coordinates;
			}
			// Copy ignores a source that is not a Vector2Value and returns this, so Clone always
			// gives a new object.
			return this;
		}

		/// <summary>
		/// Создать копию
		/// </summary>
		public override ICopyable Clone()
		{
			return new Vector2Value().Copy(this);
		}

		/// <summary>
		/// Сформировать интерполированную вершину
		/// </summary>
		public virtual Vector2Value Lerp(Vector2Value a, Vector2Value b, float g)
		{
			// The result is written into this object and also returned; a and b are left
			// unchanged.
			Vector22.Lerp(out Coordinates, ref a.Coordinates, ref b.Coordinates, g);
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
				// The index is not offset, since this type's attributes start at 0.
				return num;
			}
			return base.GetAttributeIndex(a);
		}

		/// <summary>
		/// Получить имя атрибута
		/// </summary>
		public override string GetAttributeName(int a)
		{
			if (a >= 0 && a < 1)
			{
				return AttributeNames.GetName(a);
			}
			return base.GetAttributeName(a);
		}

		/// <summary>
		/// Получить число атрибутов
		/// </summary>
		public override int GetAttributeCount()
		{
			return 1;
		}

		/// <summary>
		/// Задать значение атрибута в памяти
		/// </summary>
		public override bool SetAttribute(int a, AttributeReader b)
		{
			VectorAttr c = (VectorAttr)a;
			if (c == VectorAttr.Coordinates)
			{
				SetCoordinates(Vector22.Read(b));
				return true;
			}
			return base.SetAttribute(a, b);
		}

		/// <summary>
		/// Получить значение атрибута в памяти
		/// </summary>
		public override bool GetAttribute(int a, AttributeWriter b)
		{
			VectorAttr c = (VectorAttr)a;
			if (c == VectorAttr.Coordinates)
			{
				Vector22.Write(b, Coordinates);
				return true;
			}
			return base.GetAttribute(a, b);
		}

		/// <summary>
		/// Совпадает ли атрибут со значением по умолчанию
		/// </summary>
		public override bool IsDefaultAttribute(int a)
		{
			VectorAttr b = (VectorAttr)a;
			if (b == VectorAttr.Coordinates)
			{
				return Coordinates == Vector22.Zero;
			}
			return base.IsDefaultAttribute(a);
		}

		/// <summary>
		/// Задать данные
		/// </summary>
		public void SetComponents(float a, float b)
		{
			Coordinates.X = a;
			Coordinates.Y = b;
		}

		/// <summary>
		/// Сформировать интерполированную вершину
		/// </summary>
		/// <param name="a">Результирующая вершина</param>
		/// <param name="b">Значение 0</param>
		/// <param name="g">Значение 1</param>
		/// <param name="o">Нормализованное расстояние</param>
		public static Vector2Value Blend(Vector2Value a, Vector2Value b, Vector2Value g, float o)
		{
			// The result goes into a, so a must not be null; b and g are the ends of the blend and
			// o is the weight between them.
			return a.Lerp(b, g, o);
		}
		/// <summary>
		/// Оператор приведения к компонентам вершины
		/// </summary>
		public static implicit operator Vector22(Vector2Value a)
		{
			return a.Coordinates;
		}
		/// <summary>
		/// Равны ли вершины
		/// </summary>
		public static bool operator ==(Vector2Value a, Vector2Value b)
		{
			if (object.ReferenceEquals(a, b))
			{
				return true;
			}
			if (object.ReferenceEquals(a, null) || object.ReferenceEquals(b, null))
			{
				return false;
			}
			return a.Coordinates == b.Coordinates;
		}
		/// <summary>
		/// Различны ли вершины
		/// </summary>
		public static bool operator !=(Vector2Value a, Vector2Value b)
		{
			if (object.ReferenceEquals(a, b))
			{
				return false;
			}
			if (object.ReferenceEquals(a, null) || object.ReferenceEquals(b, null))
			{
				return true;
			}
			return a.Coordinates != b.Coordinates;
		}
		/// <summary>
		/// Получить результирующую вершину трансформации
		/// </summary>
		public static Vector2Value operator *(Matrix2 a, Vector2Value b)
		{
			Vector2Value result = new Vector2Value();
			result.Coordinates = a * b.Coordinates;
			return result;
		}
		/// <summary>
		/// Получить результирующую вершину трансформации
		/// </summary>
		public static Vector2Value TransformInto(Vector2Value a, Matrix2 b, Vector2Value g)
		{
			// The result is written into a and returned, so that one object can be reused across
			// many transforms.
			Vector22.Transform(out a.Coordinates, b, ref g.Coordinates);
			return a;
		}
		/// <summary>
		/// Парсить вершину из текстового представления в указанной локали
		/// </summary>
		public static bool TryParseInto(string a, IFormatProvider b, Vector2Value g)
		{
			return g.TryParse(a, b);
		}
		/// <summary>
		/// Парсить вершину из текстового представления в указанной локали
		/// </summary>
		public static Vector2Value ParseValue(string a, IFormatProvider b)
		{
			Vector2Value result = new Vector2Value();
			if (!result.TryParse(a, b))
			{
				// An unparsable string throws here, whereas TryParse reports failure by returning
				// false.
				throw new InvalidCastException();
			}
			return result;
		}

		static Vector2Value()
		{
			AttributeNames = new AttributeNameTable(new string[] { db.StringTable.pae(7278) });
		}
	}
}
