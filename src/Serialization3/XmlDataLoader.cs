using System.IO;
using App.Logging2;
using Data2;
using Serialization;
using Serialization2;

namespace Serialization3
{
    /// <summary>
    /// The file type support for xml.
    /// </summary>
    public class XmlDataLoader : SerializerBase
    {
        /// <summary>
        /// The file extenstion.
        /// </summary>
        public const string XmlFormatName = "xml";

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlDataLoader"/> class.
        /// </summary>
        /// 
        /// <param name="theExtension">The extension.</param>
        public XmlDataLoader(string theExtension)
            : base(theExtension)
        {
        }

		/// <summary>
		/// Loads objects.
        /// The extended so called signature is looks like following
        /// TAG:
        ///     unique="true" - The object reading from the stream will be cached and returned, rather than allocate a new one.
        ///     overwrite="theTypeName" - Overwriting the object type.
        ///     depth="xxx" - For container object, describes how many levels of the elements will  be read.
        ///     serializable="true" - The object can be modify, if it is support it.
        ///  Besides, part of the serializer will provide extened attributes for its configuartion.
		/// </summary>
		/// 
        /// <param name="theStream">The stream.</param>
		/// <param name="theFactory">The factory.</param>
		/// <param name="theSignature">The factory.</param>
        /// <param name="theReaderCase">The reader case for each object.</param>
        /// <param name="theRWCase">The rw case for each object.</param>
		/// 
		/// <returns>
		/// true if it succeeds, false if it fails.
		/// </returns>
        public override bool Load(Stream theStream, ICopyable theFactory, ICopyable theSignature, ElementFilter theReaderCase, ElementFilter theRWCase)
		{
			if( null == theStream || null == theSignature)
				return false;

			System.Xml.XmlReader reader = null;
			try
			{
				// The resolver is cleared so no external entities or DTDs are fetched, and closing
				// the reader also closes the stream passed in.
				System.Xml.XmlReaderSettings rdrSettings = new System.Xml.XmlReaderSettings() { CloseInput = true, IgnoreWhitespace = true, XmlResolver = null };
				reader = System.Xml.XmlReader.Create(theStream, rdrSettings);

				// Every element at any depth is offered to the signature; ones whose name does not
				// match are rejected inside ReadElement.
				while (reader.Read())
				{
					if (reader.NodeType != System.Xml.XmlNodeType.Element)
						continue;
					ReadElement(reader, theFactory, theSignature, theReaderCase, theRWCase);
				}
			}
			catch(System.Exception e)
			{
				LogSinkRegistry.WriteFormatToDefault(db.StringTable.pae(620), new object[] { e.Message, e.StackTrace });
				return false;
			}
			finally
			{
				if( null != reader )
					reader.Close();
			}

			return true;
		}

        /// <summary>
        /// Loads the children of an object.
        /// </summary>
        /// 
        /// <param name="theStream">The stream.</param>
        /// <param name="theObject">The object.</param>
        /// <param name="theReaderCase">The reader case for each object.</param>
        /// <param name="theRWCase">The rw case for each object.</param>
        /// 
        /// <returns>
        /// true if it succeeds, false if it fails.
        /// </returns>
        public override bool LoadChildren(Stream theStream, ICopyable theObject, ElementFilter theReaderCase, ElementFilter theRWCase)
        {
            if (null == theStream)
                return false;

            System.Xml.XmlReader reader = null;
            try
            {
                System.Xml.XmlReaderSettings rdrSettings = new System.Xml.XmlReaderSettings() { CloseInput = true, IgnoreWhitespace = true, XmlResolver = null };
                reader = System.Xml.XmlReader.Create(theStream, rdrSettings);
                // The list pass runs first and the map pass continues from where it stopped on the
                // same reader, so both read from one forward-only stream.
                ReadRootList(reader, theObject as IContainer, theReaderCase, theRWCase);
                ReadRootDict(reader, theObject as IElementMap, theReaderCase, theRWCase);
            }
            catch (System.Exception e)
            {
                LogSinkRegistry.WriteFormatToDefault(db.StringTable.pae(656), new object[] { e.Message, e.StackTrace });
                return false;
            }
            finally
            {
                if (null != reader)
                    reader.Close();
            }

            return true;
        }

        /// <summary>
        /// Saves an objects.
        /// </summary>
        /// 
        /// <param name="theStream">The stream.</param>
        /// <param name="theObject">The object.</param>
        /// <param name="theSignature">The signature.</param>
        /// <param name="theWriterCase">The writer case.</param>
        /// 
        /// <returns>
        /// true if it succeeds, false if it fails.
        /// </returns>
        public override bool SaveElement(Stream theStream, ICopyable theObject, ICopyable theSignature, ElementFilter theWriterCase)
		{
			if (null == theStream)
				return false;

			System.Xml.XmlWriter writer = null;
			try
			{
				// Closing the writer also closes the caller's stream, so the stream cannot be
				// reused after saving.
				System.Xml.XmlWriterSettings wtSettings = new System.Xml.XmlWriterSettings() { CloseOutput = true, Encoding = System.Text.Encoding.UTF8, Indent = true };
				writer = System.Xml.XmlWriter.Create(theStream, wtSettings);
				writer.WriteStartDocument();
                WriteElement(writer, theObject, theSignature, theWriterCase);
				writer.WriteEndDocument();
			}
			catch(System.Exception e)
			{
				LogSinkRegistry.WriteFormatToDefault(db.StringTable.pae(692), new object[] { e.Message, e.StackTrace });
				return false;
			}
			finally
			{
				if( null != writer )
					writer.Close();
			}

			return true;
		}

		/// <summary>
		/// Saves a children.
		/// </summary>
		/// 
		/// <param name="theStream">The stream.</param>
		/// <param name="theObject">The object.</param>
		/// <param name="theWriterCase">The writer case for each object.</param>
		/// <param name="theChildren">The children.</param>
		/// 
		/// <returns>
		/// true if it succeeds, false if it fails.
		/// </returns>
		public override bool SaveElements(Stream theStream, ICopyable theObject, ElementFilter theWriterCase, params ICopyable[] theChildren)
		{
			if (null == theStream)
				return false;

			System.Xml.XmlWriter writer = null;
			try
			{
				System.Xml.XmlWriterSettings wtSettings = new System.Xml.XmlWriterSettings() { CloseOutput = true, Encoding = System.Text.Encoding.UTF8, Indent = true };
				writer = System.Xml.XmlWriter.Create(theStream, wtSettings);
				writer.WriteStartDocument();
				// The children are wrapped in one root element named after the object's type, so
				// the document has a single root even with zero children.
				writer.WriteStartElement(theObject.GetTypeName());
				for(int i=0;i<theChildren.Length;i++)
				{
					ICopyable child = theChildren[i];
					if( null == child )
						continue;
					// The filter is called with a null owner here, and WriteElement calls it again
					// for the same child with the object as owner, so a child must pass both.
					if (theWriterCase != null && !theWriterCase(null, child))
						continue;
					WriteElement(writer, theObject, child, theWriterCase);
				}
				writer.WriteEndElement();
				writer.WriteEndDocument();
			}
			catch(System.Exception e)
			{
				LogSinkRegistry.WriteFormatToDefault(db.StringTable.pae(728), new object[] { e.Message, e.StackTrace });
				return false;
			}
			finally
			{
				if( null != writer )
					writer.Close();
			}

			return true;
		}

        /// <summary>
        /// Reads an element.
        /// </summary>
        /// 
        /// <param name="reader">The reader.</param>
        /// <param name="theObject">The object.</param>
        /// <param name="theSignature">The signature.</param>
        /// <param name="theReaderCase">The reader case.</param>
        /// <param name="theRWCase">The rw case.</param>
        /// 
        /// <returns>
        /// true if it succeeds, false if it fails.
        /// </returns>
        public static bool ReadElement(System.Xml.XmlReader reader, ICopyable theObject, ICopyable theSignature, ElementFilter theReaderCase, ElementFilter theRWCase)
        {
            if (null == theSignature)
                return false;
            // The element name is matched case-insensitively, but the fallback type attribute must
            // match exactly, case included.
            if (!reader.Name.Equals(theSignature.GetTypeName(), System.StringComparison.InvariantCultureIgnoreCase))
            {
                string type = reader.GetAttribute(db.StringTable.pae(764));
                if (string.IsNullOrEmpty(type) || type != theSignature.GetTypeName())
                    return false;
            }
            // Attributes are read before the filter so the filter sees the populated object.
            ReadAttributes(reader, theSignature);
            if (theReaderCase != null && !theReaderCase(theObject, theSignature))
                return false;
            // An empty element has no end tag, so reading children would run into its siblings.
            if (!reader.IsEmptyElement)
            {
                // Both passes run on every element; a signature that is neither a list nor a map
                // makes both return at once.
                ReadListItems(reader, theSignature as IContainer, theReaderCase, theRWCase);
                ReadDictItems(reader, theSignature as IElementMap, theReaderCase, theRWCase);
            }
            // The second filter runs after the children are read, so it can judge the fully loaded
            // object.
            if (theRWCase != null && !theRWCase(theObject, theSignature))
                return false;
            return true;
        }

        /// <summary>
        /// Reads an attributes.
        /// </summary>
        /// 
        /// <param name="reader">The reader.</param>
        /// <param name="theSignature">The signature.</param>
        /// 
        /// <returns>
        /// true if it succeeds, false if it fails.
        /// </returns>
        public static bool ReadAttributes(System.Xml.XmlReader reader, IAttributed theSignature)
        {
            var holder = theSignature as IUserAttributeHolder;
            // An element without attributes returns false, but ReadElement ignores this result.
            if (!reader.MoveToFirstAttribute())
            {
                // The reader is moved back to the element so later Name and IsEmptyElement checks
                // see the element, not the last attribute.
                reader.MoveToElement();
                return false;
            }
            // One parser instance is reused for every attribute of this element.
            var v = new DelimitedRecord();
            var index = theSignature.GetAttributeIndex(reader.Name);
            if (index >= 0)
                theSignature.SetAttribute(index, v.Parse(reader.Value));
            else if (holder != null)
                holder.SetUserAttribute(reader.Name, reader.Value);
            while (reader.MoveToNextAttribute())
            {
                index = theSignature.GetAttributeIndex(reader.Name);
                if (index >= 0)
                    theSignature.SetAttribute(index, v.Parse(reader.Value));
                else if (holder != null)
                    holder.SetUserAttribute(reader.Name, reader.Value);
            }
            reader.MoveToElement();
            return true;
        }

        /// <summary>
        /// Reads an children.
        /// </summary>
        /// 
        /// <param name="reader">The reader.</param>
        /// <param name="theSignature">The signature.</param>
        /// <param name="theReaderCase">The reader case.</param>
        /// <param name="theRWCase">The rw case.</param>
        /// 
        /// <returns>
        /// true if it succeeds, false if it fails.
        /// </returns>
        public static bool ReadListItems(System.Xml.XmlReader reader, IContainer theSignature, ElementFilter theReaderCase, ElementFilter theRWCase)
        {
            if (null == theSignature)
                return false;

            // The list is emptied first, so loading replaces the content instead of appending.
            theSignature.Clear();
            int depth = reader.Depth;
            while (reader.Read())
            {
                // Reading stops at the first node no deeper than the parent, which is its end tag
                // or the next sibling.
                if (depth >= reader.Depth)
                    break;
                if (reader.NodeType != System.Xml.XmlNodeType.Element)
                    continue;

                // An element name that cannot be allocated falls back to the type attribute; if
                // neither works the element is skipped.
                var child = theSignature.Allocate(reader.Name);
                if (null == child)
                {
                    var type = reader.GetAttribute(db.StringTable.pae(776));
                    if (string.IsNullOrEmpty(type))
                        continue;

                    child = theSignature.Allocate(type);
                    if (null == child)
                        continue;
                }
                // A child that fails to read is disposed and never added.
                if (!ReadElement(reader, theSignature, child, theReaderCase, theRWCase))
                    child.Dispose();
                else
                    theSignature.Add(child);
            }

            return true;
        }

        /// <summary>
        /// Reads an map.
        /// </summary>
        /// 
        /// <param name="reader">The reader.</param>
        /// <param name="theSignature">The signature.</param>
        /// <param name="theReaderCase">The reader case.</param>
        /// <param name="theRWCase">The rw case.</param>
        /// 
        /// <returns>
        /// true if it succeeds, false if it fails.
        /// </returns>
        public static bool ReadDictItems(System.Xml.XmlReader reader, IElementMap theSignature, ElementFilter theReaderCase, ElementFilter theRWCase)
        {
            if (null == theSignature)
                return false;

            int depth = reader.Depth;
            while (reader.Read())
            {
                if (depth >= reader.Depth)
                    break;
                if (reader.NodeType != System.Xml.XmlNodeType.Element)
                    continue;

                // Map entries are not allocated; only existing entries are looked up and filled,
                // and unknown names are skipped.
                var child = theSignature.Get(reader.Name);
                if (null == child)
                {
                    var type = reader.GetAttribute(db.StringTable.pae(788));
                    if (string.IsNullOrEmpty(type))
                        continue;

                    child = theSignature.Get(type);
                    if (null == child)
                        continue;
                }
                // The entry stays owned by the map, so a rejected one is left in place.
                ReadElement(reader, theSignature, child, theReaderCase, theRWCase);
            }

            return true;
        }

		/// <summary>
		/// Reads a serialize list.
		/// </summary>
		/// 
		/// <param name="reader">The reader.</param>
		/// <param name="theSignature">The readable object.</param>
		/// <param name="theReaderCase">The reader case.</param>
		/// <param name="theRWCase">The rw case.</param>
		/// 
		/// <returns>
		/// true if it succeeds, false if it fails.
		/// </returns>
		public static bool ReadRootList(System.Xml.XmlReader reader, IContainer theSignature, ElementFilter theReaderCase, ElementFilter theRWCase)
		{
			if(null == theSignature)
				return false;

			// The list depth is unknown until the first child is accepted; before that, elements
			// at any depth are tried.
			int depth = -1;
			while(reader.Read())
			{
				if(depth >= 0)
				{
					// Once fixed, anything shallower ends the list and anything deeper is skipped,
					// since ReadElement has already read that child's content.
					if( depth > reader.Depth) // end reading this list.
						break;
					else if( depth < reader.Depth)
						continue;
				}
				if(reader.NodeType != System.Xml.XmlNodeType.Element)
					continue;

				var child = theSignature.Allocate(reader.Name);
				if (null == child)
				{
					var type = reader.GetAttribute(db.StringTable.pae(800));
					if (string.IsNullOrEmpty(type))
						continue;

					child = theSignature.Allocate(type);
					if (null == child)
						continue;
				}
				if(!ReadElement(reader, theSignature, child, theReaderCase, theRWCase))
					child.Dispose();
				else
				{
					// For example, if the first accepted child sits at depth 1, only depth-1
					// elements are read afterwards and depth 0 stops the loop.
					if( depth < 0)
						depth = reader.Depth;
					theSignature.Add(child);
				}
			}

			return true;
		}

		/// <summary>
		/// Reads a serialize list.
		/// </summary>
		/// 
		/// <param name="reader">The reader.</param>
		/// <param name="theSignature">The readable object.</param>
		/// <param name="theReaderCase">The reader case.</param>
		/// <param name="theRWCase">The rw case.</param>
		/// 
		/// <returns>
		/// true if it succeeds, false if it fails.
		/// </returns>
		public static bool ReadRootDict(System.Xml.XmlReader reader, IElementMap theSignature, ElementFilter theReaderCase, ElementFilter theRWCase)
		{
			if(null == theSignature)
				return false;

			int depth = -1;
			while(reader.Read())
			{
				if(depth >= 0)
				{
					if( depth > reader.Depth) // end reading this list.
						break;
					else if( depth < reader.Depth)
						continue;
				}
				if(reader.NodeType != System.Xml.XmlNodeType.Element)
					continue;

				var child = theSignature.Get(reader.Name);
				if (null == child)
				{
					var type = reader.GetAttribute(db.StringTable.pae(812));
					if (string.IsNullOrEmpty(type))
						continue;

					child = theSignature.Get(type);
					if (null == child)
						continue;
				}
				// The entry stays owned by the map, so a rejected one is left in place.
				if(ReadElement(reader, theSignature, child, theReaderCase, theRWCase))
				{
					if( depth < 0)
						depth = reader.Depth;
				}
			}

			return true;
		}

		/// <summary>
		/// Writes attributes.
		/// </summary>
		/// 
		/// <param name="writer">The writer.</param>
		/// <param name="theSignature">The object.</param>
		/// 
		/// <returns>
		/// true if it succeeds, false if it fails.
		/// </returns>
		public static bool WriteAttributes(System.Xml.XmlWriter writer, IAttributed theSignature)
		{
			if(null == theSignature)
				return false;
			var v = new DelimitedRecord();
			int n = theSignature.GetAttributeCount();
			for(int i=0;i<n;i++)
			{
				// The record is cleared at the start of every pass, so a skipped attribute leaves
				// nothing for the next one.
				v.Clear();
				if (theSignature.IsDefaultAttribute(i))
					continue;
				if (!theSignature.GetAttribute(i, v))
					continue;
                // An attribute whose value holds no entries is not written.
                if (v.Count != 0)
                    writer.WriteAttributeString(theSignature.GetAttributeName(i), v.ToString());
			}
			var holder = theSignature as IUserAttributeHolder;
			if (holder != null)
			{
				string v2;
				var ie = holder.GetUserAttributeEnumerator();
				while (ie.MoveNext())
				{
					// The returned flag is not checked; the value is written as the enumerator
					// gives it.
					holder.TryGetUserAttribute(ie.Current, out v2);
					writer.WriteAttributeString(ie.Current, v2);
				}
			}
			return true;
		}

		/// <summary>
		/// Writes a signature list.
		/// </summary>
		/// 
		/// <param name="writer">The writer.</param>
		/// <param name="theContainer">The readable object.</param>
		/// <param name="theWriterCase">The writer case.</param>
		/// 
		/// <returns>
		/// true if it succeeds, false if it fails.
		/// </returns>
	    public static bool WriteListItems(System.Xml.XmlWriter writer, IContainer theContainer, ElementFilter theWriterCase)
		{
			if(null == theContainer)
				return false;

			var ie = theContainer.GetEnumerator();
			while(ie.MoveNext())
                WriteElement(writer, theContainer, ie.Current as ICopyable, theWriterCase);
			return true;
		}

		/// <summary>
		/// Writes a signature list.
		/// </summary>
		/// 
		/// <param name="writer">The writer.</param>
		/// <param name="theContainer">The readable object.</param>
		/// <param name="theWriterCase">The writer case.</param>
		/// 
		/// <returns>
		/// true if it succeeds, false if it fails.
		/// </returns>
	    public static bool WriteDictItems(System.Xml.XmlWriter writer, IElementMap theContainer, ElementFilter theWriterCase)
		{
			if(null == theContainer)
				return false;

            var ie = theContainer.GetEnumerator();
			while(ie.MoveNext())
                WriteElement(writer, theContainer, ie.Current as ICopyable, theWriterCase);
			return true;
		}

		/// <summary>
		/// Writes an element.
		/// </summary>
		/// 
		/// <param name="writer">The writer.</param>
		/// <param name="theObject">The object.</param>
		/// <param name="signature">The signature.</param>
		/// <param name="theWriterCase">The writer case.</param>
		/// 
		/// <returns>
		/// true if it succeeds, false if it fails.
		/// </returns>
		public static bool WriteElement(System.Xml.XmlWriter writer, ICopyable theObject, ICopyable signature, ElementFilter theWriterCase)
		{
			if (null == signature)
				return false;
			if (theWriterCase != null && !theWriterCase(theObject, signature))
				return false;

			var holder = signature as IUserAttributeHolder;
			var list = signature as IContainer;
			if (list != null)
			{
				// A list with no attributes, no user attributes and no items is left out of the
				// output entirely and still counts as written.
				int n = ((IAttributed)signature).GetAttributeCount() + (holder != null ? holder.GetUserAttributeCount() : 0) + list.Count;
				if (n == 0)
					return true;
			}

			// Attributes must be written before any child elements, since the writer does not
			// allow attributes after content.
			writer.WriteStartElement(signature.GetTypeName());
			WriteAttributes(writer, signature);
            WriteListItems(writer, list, theWriterCase);
            WriteDictItems(writer, signature as IElementMap, theWriterCase);
			writer.WriteEndElement();

			return true;
		}
	}
}
