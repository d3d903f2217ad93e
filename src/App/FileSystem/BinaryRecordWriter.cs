namespace App.FileSystem
{
	using System;
	using System.IO;

	/// <summary>
	/// Писатель бинарных данных
	/// </summary>
	public class BinaryRecordWriter : IDisposable
	{
		/// <summary>
		/// Средство записи данных (бинарный писатель)
		/// </summary>
		protected BinaryWriter Writer;

		/// <summary>
		/// Тип блока данных
		/// </summary>
		protected int EntryType;

		/// <summary>
		/// Имя блока данных
		/// </summary>
		protected string EntryName;

		/// <summary>
		/// Позиция блока
		/// </summary>
		protected long EntryStart;

		/// <summary>
		/// Длина данных
		/// </summary>
		protected int PendingLength;

		/// <summary>
		/// Инициализировать экземпляр
		/// </summary>
		public BinaryRecordWriter(Stream a)
		{
			EntryType = -1;
			EntryStart = -1L;
			Writer = new BinaryWriter(a, System.Text.Encoding.UTF8);
		}

		/// <summary>
		/// Получить тип блока данных
		/// </summary>
		public int GetEntryType()
		{
			return EntryType;
		}

		/// <summary>
		/// Получить имя блока данных
		/// </summary>
		public string GetEntryName()
		{
			return EntryName;
		}

		/// <summary>
		/// Получить позицию блока данных
		/// </summary>
		public long GetEntryStart()
		{
			return EntryStart;
		}

		/// <summary>
		/// Получить позицию в потоке
		/// </summary>
		public long GetPosition()
		{
			if (Writer == null)
			{
				return 0L;
			}
			return Writer.BaseStream.Position;
		}

		/// <summary>
		/// Перейти на позицию в потоке
		/// </summary>
		public void SetPosition(long a)
		{
			if (Writer != null)
			{
				Writer.BaseStream.Position = a;
			}
		}

		/// <summary>
		/// Записать заголовок обьекта
		/// </summary>
		public bool WriteHeader()
		{
			if (Writer == null)
			{
				return false;
			}
			Writer.Write(new char[] { 'N', 'T', 'r', 'i' });
			return true;
		}

		/// <summary>
		/// Записать заголовок блока данных
		/// </summary>
		public bool BeginEntry(string a)
		{
			if (Writer == null)
			{
				return false;
			}
			EntryName = a;
			EntryStart = Writer.BaseStream.Position;
			// A zero placeholder for the length, which EndEntry overwrites once the size of the
			// entry is known.
			Writer.Write(0U);
			// EntryType starts at -1, so before any IncrementEntryType call it is written as the
			// byte 255.
			Writer.Write((byte)EntryType);
			Writer.Write(a);
			return true;
		}

		/// <summary>
		/// Фиксировать завершение блока данных
		/// </summary>
		public bool EndEntry()
		{
			if (Writer == null)
			{
				return false;
			}
			long position = Writer.BaseStream.Position;
			Writer.BaseStream.Seek(EntryStart, SeekOrigin.Begin);
			// The length counts from the entry start to the current position, including the length
			// field itself; the reader depends on this to skip entries.
			Writer.Write((uint)(position - EntryStart));
			// The stream is returned to the end of the entry so that the next write follows it.
			Writer.BaseStream.Seek(position, SeekOrigin.Begin);
			return true;
		}

		/// <summary>
		/// Повысить тип активного блока данных
		/// </summary>
		public void IncrementEntryType()
		{
			EntryType++;
		}

		/// <summary>
		/// Понизить тип активного блока данных
		/// </summary>
		public void DecrementEntryType()
		{
			EntryType--;
		}

		/// <summary>
		/// Запись 16-битного целого со знаком
		/// </summary>
		public bool WriteValue(short a)
		{
			if (Writer == null)
			{
				return false;
			}
			Writer.Write(a);
			return true;
		}

		/// <summary>
		/// Запись 16-битного целого без знака
		/// </summary>
		public bool WriteValue(ushort a)
		{
			return WriteVarint((ulong)a);
		}

		/// <summary>
		/// Запись 32-битного целого со знаком
		/// </summary>
		public bool WriteValue(int a)
		{
			if (Writer == null)
			{
				return false;
			}
			Writer.Write(a);
			return true;
		}

		/// <summary>
		/// Запись 32-битного целого без знака
		/// </summary>
		public bool WriteValue(uint a)
		{
			return WriteVarint((ulong)a);
		}

		/// <summary>
		/// Записать целое в формате VLQ
		/// </summary>
		protected bool WriteVarint(ulong a)
		{
			if (Writer == null)
			{
				return false;
			}
			// Zero needs its own branch because the loop below would write no bytes for it.
			if (a == 0UL)
			{
				Writer.Write((byte)0);
				return true;
			}
			while (a != 0UL)
			{
				// Writes 7 bits per byte, low group first, with the high bit set while more groups
				// follow; for example, 300 is written as 0xAC 0x02.
				Writer.Write(a > 127UL ? ((byte)((a & 127UL) | 128UL)) : ((byte)(a & 127UL)));
				a >>= 7;
			}
			return true;
		}

		/// <summary>
		/// Закрыть запись
		/// </summary>
		public void Dispose()
		{
			if (Writer == null)
			{
				return;
			}
			((IDisposable)Writer).Dispose();
		}

		/// <summary>
		/// Оператор приведения к писателю
		/// </summary>
		public static implicit operator BinaryWriter(BinaryRecordWriter a)
		{
			if (a == null)
			{
				return null;
			}
			return a.Writer;
		}

		/// <summary>
		/// Оператор приведения к потоку
		/// </summary>
		public static implicit operator Stream(BinaryRecordWriter a)
		{
			if (a == null)
			{
				return null;
			}
			if (a.Writer == null)
			{
				return null;
			}
			return a.Writer.BaseStream;
		}
	}
}
