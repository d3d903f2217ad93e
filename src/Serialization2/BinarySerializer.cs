/*
 * Reads and writes trees of ICopyable objects in a binary entry format. Each element becomes an
 * entry named by its type name, holding an attribute block and, for user-attribute holders, a
 * user-attribute block. Its children follow as later entries whose entry type is one higher,
 * because WriteElement raises the type around them. Readers use that type to tell children from
 * siblings, and after a successful ReadElement the reader already sits on the next entry's header.
 * Filters may reject elements on both write and read; public Load and Save methods log exceptions
 * and return false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Data2;
using App.Logging2;
using System.IO;
using Serialization;
using App.FileSystem;

namespace Serialization2
{
	public class BinarySerializer : SerializerBase
	{
		public const string FileExtension = "bytes";
		public BinarySerializer(string name) : base(name)
		{
		}
		public override bool Load(Stream inputStream, ICopyable parent, ICopyable deserializedOutput, ElementFilter filterAction, ElementFilter rootPostFilterAction)
		{
			if (inputStream == null || deserializedOutput == null)
				return false;

			BinaryRecordReader binaryReader = null;

			try
			{
				binaryReader = new BinaryRecordReader(inputStream);
				if (!binaryReader.IsHeaderValid())
				{
					LogSinkRegistry.WriteToDefault(db.StringTable.pae(46538));
					return false;
				}
				// The first entry header must be read before the loop. After that, a successful
				// ReadElement leaves the next header already read, so only a failed one needs
				// ReadEntryHeader to move on.
				binaryReader.ReadEntryHeader();
				while (!binaryReader.IsEndOfStream())
				{
					// Every top-level entry is offered to the same output object, and entries
					// whose name differs from its type name are skipped.
					if (ReadElement(binaryReader, parent, deserializedOutput, filterAction, rootPostFilterAction))
						continue;
					binaryReader.ReadEntryHeader();
				}
			}
			catch (System.Exception ex)
			{
				LogSinkRegistry.WriteFormatToDefault(db.StringTable.pae(46592), new object[]{ ex.Message, ex.StackTrace });
				return false;
			}
			finally
			{
				if (binaryReader != null)
					binaryReader.Dispose();
			}
		
			return true;
		}
		public override bool LoadChildren(Stream theInputStream, ICopyable theParent, ElementFilter theFilterAction, ElementFilter theRootPostFilterAction)
		{
			if (theInputStream == null)
				return false;
			IContainer container = theParent as IContainer;
			IElementMap map = theParent as IElementMap;
			BinaryRecordReader binaryReader = null;
			try
			{
				binaryReader = new BinaryRecordReader(theInputStream);
				if (!binaryReader.IsHeaderValid())
				{
					LogSinkRegistry.WriteToDefault(db.StringTable.pae(46628));
					return false;
				}
				// Children are read into the parent as a container, then as a map. Each call
				// returns false at once when the parent is not that kind.
				ReadElements(binaryReader, container, theFilterAction, theRootPostFilterAction);
				ReadElements(binaryReader, map, theFilterAction, theRootPostFilterAction);
			}
			catch (System.Exception ex)
			{
				LogSinkRegistry.WriteFormatToDefault(db.StringTable.pae(46682), new object[]{ ex.Message, ex.StackTrace });
				return false;
			}
			finally
			{
				if (binaryReader != null)
					binaryReader.Dispose();
			}
			return true;
		}
		public override bool SaveElement(Stream theInputStream, ICopyable theParent, ICopyable theChild, ElementFilter theFilterAction)
		{
			if (theInputStream == null)
				return false;
			BinaryRecordWriter binaryWriter = null;
			try
			{
				binaryWriter = new BinaryRecordWriter(theInputStream);
				binaryWriter.WriteHeader();
				WriteElement(binaryWriter, theParent, theChild, theFilterAction);
			}
			catch (System.Exception ex)
			{
				LogSinkRegistry.WriteFormatToDefault(db.StringTable.pae(46718), new object[]{ ex.Message, ex.StackTrace });
				return false;
			}
			finally
			{
				if (binaryWriter != null)
					binaryWriter.Dispose();
			}
			return true;
		}
		public override bool SaveElements(Stream theInputStream, ICopyable theParent, ElementFilter theFilterAction, params ICopyable[] theChildren)
		{
			if (theInputStream == null)
				return false;
			BinaryRecordWriter binaryWriter = null;
			try
			{
				binaryWriter = new BinaryRecordWriter(theInputStream);
				binaryWriter.WriteHeader();
				foreach (ICopyable child in theChildren)
				{
					if (child != null)
					{
						// The filter sees each top-level child here with a null parent, and
						// WriteElement asks it again with theParent.
						if (theFilterAction == null || theFilterAction(null, child))
							WriteElement(binaryWriter, theParent, child, theFilterAction);
					}
				}
			}
			catch (System.Exception ex)
			{
				LogSinkRegistry.WriteFormatToDefault(db.StringTable.pae(46754), new object[]{ ex.Message, ex.StackTrace });
				return false;
			}
			finally
			{
				if (binaryWriter != null)
					binaryWriter.Dispose();
			}
			return true;
		}
		/// <summary>
		/// Reads a ushort count, then for each record a uint byte length and that many bytes. The
		/// buffer starts with the ushort attribute index, and SetAttribute reads the value from
		/// what follows. SetAttribute's result is ignored and the method always returns true.
		/// </summary>
		public static bool ReadAttributes(BinaryRecordReader binaryReader, IAttributed serializable)
		{
			BinaryBuffer val = new BinaryBuffer();
			int num = binaryReader.ReadUShort();
			for (int i = 0; i < num; i++)
			{
				val.ReadFromStream(binaryReader, (int)binaryReader.ReadUInt());
				int index = ReaderExtensions.ReadUInt16(val);
				serializable.SetAttribute(index, val);
			}
			return true;
		}
		public static bool ReadUserAttributes(BinaryRecordReader binaryReader, IUserAttributeHolder serializable)
		{
			// A null holder reads nothing. This matches WriteUserAttributes, which writes no block
			// for it, so reader and writer stay aligned.
			if (serializable == null)
				return false;
			IAttributed attributed = serializable as IAttributed;
			BinaryBuffer buffer = new BinaryBuffer();
			DelimitedRecord record = new DelimitedRecord();
			int num = binaryReader.ReadUShort();
			for (int i = 0; i < num; i++)
			{
				buffer.ReadFromStream(binaryReader, (int)binaryReader.ReadUInt());
				string name = ReaderExtensions.ReadString(buffer);
				string value = ReaderExtensions.ReadString(buffer);
				// A name the object knows as an attribute is parsed through DelimitedRecord and
				// set as that attribute; any other name is kept as a user attribute.
				if (attributed != null)
				{
					int attributeIndex = attributed.GetAttributeIndex(name);
					if (attributeIndex >= 0)
					{
						attributed.SetAttribute(attributeIndex, record.Parse(value));
						continue;
					}
				}
				serializable.SetUserAttribute(name, value);
			}
			return true;
		}
		/// <summary>
		/// Reads sibling entries into a container, allocating each by entry name. The entry type of
		/// the first element read fixes the sibling level: deeper entries are skipped, and a
		/// shallower one ends the loop with its header left read. For example, a first child of
		/// type 1 fixes num at 1, a later type 2 entry is skipped, and a type 0 entry stops the
		/// read.
		/// </summary>
		public static bool ReadElements(BinaryRecordReader binaryReader, IContainer theList, ElementFilter filterAction, ElementFilter rootPostFilterAction)
		{
			if (theList == null)
				return false;
			int num = -1;
			binaryReader.ReadEntryHeader();
			while (!binaryReader.IsEndOfStream())
			{
				if (num >= 0)
				{
					if (num > binaryReader.GetEntryType())
						break;
					if (num < binaryReader.GetEntryType())
					{
						binaryReader.ReadEntryHeader();
						continue;
					}
				}
				ICopyable element = theList.Allocate(binaryReader.GetEntryName());
				if (element != null && ReadElement(binaryReader, theList, element, filterAction, rootPostFilterAction))
				{
					theList.Add(element);
					if (num < 0)
						num = binaryReader.GetEntryType();
					continue;
				}
				binaryReader.ReadEntryHeader();
			}
			return true;
		}
		/// <summary>
		/// Same walk as the container version, but elements come from Get by entry name and are
		/// filled in place instead of being allocated and added.
		/// </summary>
		public static bool ReadElements(BinaryRecordReader binaryReader, IElementMap theList, ElementFilter filterAction, ElementFilter rootPostFilterAction)
		{
			if (theList == null)
				return false;
			int num = -1;
			binaryReader.ReadEntryHeader();
			while (!binaryReader.IsEndOfStream())
			{
				if (num >= 0)
				{
					if (num > binaryReader.GetEntryType())
						break;
					if (num < binaryReader.GetEntryType())
					{
						binaryReader.ReadEntryHeader();
						continue;
					}
				}
				ICopyable element = theList.Get(binaryReader.GetEntryName());
				if (element != null && ReadElement(binaryReader, theList, element, filterAction, rootPostFilterAction))
				{
					if (num < 0)
						num = binaryReader.GetEntryType();
					continue;
				}
				binaryReader.ReadEntryHeader();
			}
			return true;
		}
		public static bool ReadElementList(BinaryRecordReader binaryReader, IContainer theList, ElementFilter filterAction, ElementFilter rootPostFilterAction)
		{
			if (theList == null)
				return false;
			// This is the entry type of the element being read. Its children are the entries with
			// a larger type, and the first entry at or below it ends the list.
			int num = binaryReader.GetEntryType();
			// The list is emptied first, so the children read here replace whatever it held.
			theList.Clear();
			binaryReader.ReadEntryHeader();
			while (!binaryReader.IsEndOfStream())
			{
				if (num >= binaryReader.GetEntryType())
					break;
				ICopyable element = theList.Allocate(binaryReader.GetEntryName());
				if (element != null && ReadElement(binaryReader, theList, element, filterAction, rootPostFilterAction))
				{
					theList.Add(element);
					continue;
				}
				binaryReader.ReadEntryHeader();
			}
			return true;
		}
		public static bool ReadElementMap(BinaryRecordReader binaryReader, IElementMap theList, ElementFilter filterAction, ElementFilter rootPostFilterAction)
		{
			if (theList == null)
				return false;
			int num = binaryReader.GetEntryType();
			binaryReader.ReadEntryHeader();
			while (!binaryReader.IsEndOfStream())
			{
				if (num >= binaryReader.GetEntryType())
					break;
				ICopyable element = theList.Get(binaryReader.GetEntryName());
				if (element != null && ReadElement(binaryReader, theList, element, filterAction, rootPostFilterAction))
					continue;
				binaryReader.ReadEntryHeader();
			}
			return true;
		}
		public static bool ReadElement(BinaryRecordReader binaryReader, ICopyable parent, ICopyable serializable, ElementFilter filterAction, ElementFilter rootPostFilterAction)
		{
			// The entry must be named exactly as the object's type name. Otherwise nothing is
			// consumed and the caller moves on to the next header.
			if (serializable == null || binaryReader.GetEntryName() != serializable.GetTypeName())
				return false;
			binaryReader.SeekEntryData();
			ReadAttributes(binaryReader, serializable);
			ReadUserAttributes(binaryReader, serializable as IUserAttributeHolder);
			// filterAction can reject after attributes are read but before children are read;
			// rootPostFilterAction can reject after the children.
			if (filterAction != null)
			{
				if (!filterAction(parent, serializable))
				{
					DisposeUnlessMapped(parent, serializable);
					return false;
				}
			}
			// The object is read as a list, else as a map. When it is neither, the next header is
			// read here, so every successful return leaves the reader on the following entry.
			if (!ReadElementList(binaryReader, serializable as IContainer, filterAction, rootPostFilterAction))
			{
				if (!ReadElementMap(binaryReader, serializable as IElementMap, filterAction, rootPostFilterAction))
					binaryReader.ReadEntryHeader();
			}
			if (rootPostFilterAction != null)
			{
				if (!rootPostFilterAction(parent, serializable))
				{
					DisposeUnlessMapped(parent, serializable);
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// The count is gathered in a first pass because it is written before the records. For
		/// example, three attributes with one at its default give a count of 2 and two records.
		/// Each record's length covers the ushort index plus the value GetAttribute writes.
		/// </summary>
		public static bool WriteAttributes(BinaryRecordWriter binaryWriter, IAttributed serializable)
		{
			if (serializable == null)
				return false;
			BinaryBuffer val = new BinaryBuffer(32);
			int attributeCount = serializable.GetAttributeCount();
			int theValue = 0;
			for (int i = 0; i < attributeCount; i++)
			{
				if (!serializable.IsDefaultAttribute(i))
					theValue += 1;
			}
			binaryWriter.WriteValue((ushort)theValue);
			for (int j = 0; j < attributeCount; j++)
			{
				val.Empty();
				if (!serializable.IsDefaultAttribute(j))
				{
					val.Write((ushort)j);
					serializable.GetAttribute(j, val);
					binaryWriter.WriteValue((uint)val.GetLength());
					val.WriteToStream(binaryWriter);
				}
			}
			return true;
		}
		public static bool WriteUserAttributes(BinaryRecordWriter binaryWriter, IUserAttributeHolder serializable)
		{
			if (serializable == null)
				return false;
			BinaryBuffer val = new BinaryBuffer(32);
			string text = null;
			int userAttributeCount = serializable.GetUserAttributeCount();
			// The written count comes from GetUserAttributeCount and must match what the
			// enumerator yields, because the reader loops by count.
			binaryWriter.WriteValue((ushort)userAttributeCount);
			System.Collections.Generic.IEnumerator<string> userAttributeEnumerator = serializable.GetUserAttributeEnumerator();
			while (userAttributeEnumerator.MoveNext())
			{
				val.Empty();
				val.Write(userAttributeEnumerator.Current);
				serializable.TryGetUserAttribute(userAttributeEnumerator.Current, out text);
				val.Write(text);
				binaryWriter.WriteValue((uint)val.GetLength());
				val.WriteToStream(binaryWriter);
			}
			return true;
		}
		public static bool WriteElementList(BinaryRecordWriter binaryWriter, IContainer theList, ElementFilter filterAction)
		{
			if (theList == null)
				return false;
			IEnumerator enumerator = ((IEnumerable)theList).GetEnumerator();
			while (enumerator.MoveNext())
			{
				ICopyable child = enumerator.Current as ICopyable;
				if (filterAction == null || filterAction(theList, child))
					WriteElement(binaryWriter, theList, child, filterAction);
			}
			return true;
		}
		public static bool WriteElementMap(BinaryRecordWriter binaryWriter, IElementMap theList, ElementFilter filterAction)
		{
			if (theList == null)
				return false;
			IEnumerator enumerator = ((IEnumerable<ICopyable>)theList).GetEnumerator();
			while (enumerator.MoveNext())
			{
				ICopyable child = enumerator.Current as ICopyable;
				if (filterAction == null || filterAction(theList, child))
					WriteElement(binaryWriter, theList, child, filterAction);
			}
			return true;
		}
		public static bool WriteElement(BinaryRecordWriter binaryWriter, ICopyable parent, ICopyable serializable, ElementFilter filterAction)
		{
			if (serializable == null)
				return false;
			if (filterAction != null && !filterAction(parent, serializable))
				return false;
			// The entry type rises before the entry and falls only after its children, so each
			// child entry carries a type one above its parent. Readers rely on this to find where
			// a child list ends.
			binaryWriter.IncrementEntryType();
			binaryWriter.BeginEntry(serializable.GetTypeName());
			WriteAttributes(binaryWriter, serializable);
			WriteUserAttributes(binaryWriter, serializable as IUserAttributeHolder);
			binaryWriter.EndEntry();
			// Children follow the closed entry as separate entries. WriteElementList returns false
			// only for non-containers, so the map is tried only in that case.
			if (!WriteElementList(binaryWriter, serializable as IContainer, filterAction))
				WriteElementMap(binaryWriter, serializable as IElementMap, filterAction);
			binaryWriter.DecrementEntryType();
			return true;
		}
	}
}
