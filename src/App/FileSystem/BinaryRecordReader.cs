namespace App.FileSystem
{
	using System;
	using System.IO;

	/// <summary>
	/// Читатель бинарных данных
	/// </summary>
	public class BinaryRecordReader : IDisposable
	{
		/// <summary>
		/// Средство чтения данных (бинарный ридер)
		/// </summary>
		protected BinaryReader Reader;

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
		/// Позиция данных
		/// </summary>
		protected long EntryDataStart;

		/// <summary>
		/// Длина блока
		/// </summary>
		protected int EntryLength;

		/// <summary>
		/// Инициализировать экземпляр
		/// </summary>
		public BinaryRecordReader(Stream a)
		{
			EntryType = -1;
			EntryStart = -1L;
			EntryDataStart = -1L;
			// Strings use BinaryReader's length-prefixed UTF-8 format, the same one
			// BinaryRecordWriter writes.
			Reader = new BinaryReader(a, System.Text.Encoding.UTF8);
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
		/// Получить позицию блока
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
			if (Reader == null)
			{
				return 0L;
			}
			return Reader.BaseStream.Position;
		}

		/// <summary>
		/// Перейти на позицию в потоке
		/// </summary>
		public void SetPosition(long a)
		{
			if (Reader != null)
			{
				Reader.BaseStream.Position = a;
			}
		}

		/// <summary>
		/// Длина
		/// </summary>
		public long Length
		{
			get
			{
				if (Reader == null)
				{
					return 0L;
				}
				return Reader.BaseStream.Length;
			}
		}

		/// <summary>
		/// Было достигнуто состояние конца данных?
		/// </summary>
		public bool IsEndOfStream()
		{
			if (Reader == null)
			{
				return true;
			}
			return GetPosition() >= Length;
		}

		/// <summary>
		/// Проверить заголовок обьекта (ридер должен быть установлен в начало пакета)
		/// </summary>
		public bool IsHeaderValid()
		{
			if (Reader == null)
			{
				return false;
			}
			char[] a = Reader.ReadChars(4);
			// Reads four characters from the current position and expects the signature "NTri"
			// that WriteHeader writes.
			return a.Length == 4 && a[0] == 'N' && a[1] == 'T' && a[2] == 'r' && a[3] == 'i';
		}

		/// <summary>
		/// Прочитать заголовок блока данных
		/// </summary>
		public bool ReadEntryHeader()
		{
			if (Reader == null)
			{
				return false;
			}
			// After the first entry, the reader jumps to the end of the previous entry using its
			// stored length, even if that entry's data was only partly read.
			if (EntryLength != 0)
			{
				Reader.BaseStream.Seek(EntryStart + EntryLength, SeekOrigin.Begin);
			}
			try
			{
				EntryStart = Reader.BaseStream.Position;
				// The stored length covers the whole entry, header included, measured from
				// EntryStart, as EndEntry writes it.
				EntryLength = (int)Reader.ReadUInt32();
				EntryType = (int)Reader.ReadByte();
				EntryName = Reader.ReadString();
				EntryDataStart = Reader.BaseStream.Position;
			}
			catch (EndOfStreamException)
			{
				// Running out of data part way through the header counts as no further entry, not
				// as an error.
				return false;
			}
			return true;
		}

		/// <summary>
		/// Перейти к содержимому блока данных
		/// </summary>
		public bool SeekEntryData()
		{
			if (Reader == null || EntryDataStart < 0L)
			{
				return false;
			}
			Reader.BaseStream.Position = EntryDataStart;
			return true;
		}

		/// <summary>
		/// Чтение 16-битного целого со знаком
		/// </summary>
		public short ReadShort()
		{
			if (Reader == null)
			{
				return 0;
			}
			// Signed values are stored as fixed-width little-endian words, while unsigned ones use
			// the varint form.
			return Reader.ReadInt16();
		}

		/// <summary>
		/// Чтение 16-битного целого без знака
		/// </summary>
		public ushort ReadUShort()
		{
			return (ushort)ReadVarint();
		}

		/// <summary>
		/// Чтение 32-битного целого со знаком
		/// </summary>
		public int ReadInt()
		{
			if (Reader == null)
			{
				return 0;
			}
			return Reader.ReadInt32();
		}

		/// <summary>
		/// Чтение 32-битного целого без знака
		/// </summary>
		public uint ReadUInt()
		{
			return (uint)ReadVarint();
		}

		/// <summary>
		/// Чтение 64-битного целого без знака
		/// </summary>
		public ulong ReadULong()
		{
			return ReadVarint();
		}

		/// <summary>
		/// Чтение целого в формате VLQ
		/// </summary>
		protected ulong ReadVarint()
		{
			if (Reader == null)
			{
				return 0UL;
			}
			// At most 9 bytes are read, giving up to 63 payload bits; longer sequences stop early
			// and leave the remaining bytes unread.
			byte[] a = new byte[9];
			int num = 0;
			try
			{
				do
				{
					a[num] = Reader.ReadByte();
					num++;
				}
				while ((a[num - 1] & 128) != 0 && num < 9);
			}
			catch (EndOfStreamException)
			{
				// A sequence cut short by the end of the stream reads as 0.
				return 0UL;
			}
			ulong num3 = 0UL;
			for (int i = 0; i < num; i++)
			{
				ulong num4 = (ulong)(a[i] & 127);
				// Groups are little-endian at 7 bits each; for example, bytes 0xAC 0x02 give 44 +
				// (2 << 7) = 300.
				num3 |= num4 << (7 * i);
			}
			return num3;
		}

		/// <summary>
		/// Закрыть чтение
		/// </summary>
		public void Dispose()
		{
			if (Reader == null)
			{
				return;
			}
			((IDisposable)Reader).Dispose();
		}

		/// <summary>
		/// Оператор приведения к ридеру
		/// </summary>
		public static implicit operator BinaryReader(BinaryRecordReader a)
		{
			if (a == null)
			{
				return null;
			}
			return a.Reader;
		}

		/// <summary>
		/// Оператор приведения к потоку
		/// </summary>
		public static implicit operator Stream(BinaryRecordReader a)
		{
			if (a == null)
			{
				return null;
			}
			if (a.Reader == null)
			{
				return null;
			}
			return a.Reader.BaseStream;
		}
	}
}
