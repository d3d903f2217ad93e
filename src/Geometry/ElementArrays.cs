namespace Geometry
{
	using System;

	/// <summary>
	/// Статические методы для компонентов вершин
	/// </summary>
	public static class ElementArrays
	{
		/// <summary>
		/// Получить компоненты вершин как массив
		/// </summary>
		public static Vector22[] ToElementArray(ICornerPoints a)
		{
			if (a == null)
			{
				return null;
			}
			int num = a.GetCount();
			Vector22[] array = new Vector22[num];
			for (int i = 0; i < num; i++)
			{
				array[i] = a.GetElementAt(i);
			}
			return array;
		}

		/// <summary>
		/// Скопировать компоненты вершин из другого набора и вернуть результирующий набор
		/// </summary>
		public static ICornerPoints CopyElements(ICornerPoints a, ICornerPoints b)
		{
			if (b == null || a == null)
			{
				return a;
			}
			// Only the positions the two sets share are copied; any extra items in the target are
			// left unchanged.
			int num = Math.Min(a.GetCount(), b.GetCount());
			for (int i = 0; i < num; i++)
			{
				a.SetElementAt(i, b.GetElementAt(i));
			}
			return a;
		}
	}
}
