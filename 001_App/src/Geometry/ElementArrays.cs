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
			int num = a.__nd2053306e76eb25bfd9847ed();
			Vector22[] array = new Vector22[num];
			for (int i = 0; i < num; i++)
			{
				array[i] = a.__n18bba8a00ac97960c3c4c23b(i);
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
			int num = Math.Min(a.__nd2053306e76eb25bfd9847ed(), b.__nd2053306e76eb25bfd9847ed());
			for (int i = 0; i < num; i++)
			{
				a.__nc4153cd004bc57bd8216f506(i, b.__n18bba8a00ac97960c3c4c23b(i));
			}
			return a;
		}
	}
}
