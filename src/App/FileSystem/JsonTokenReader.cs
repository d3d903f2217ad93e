/*
 * Reads JSON text from a stream in 1024-character chunks and scans it one character at a time,
 * with ReadNext acting as a resumable scanner. Token gathers the characters of the current key or
 * value. A colon turns Token into CurrentKey, and commas and closing braces store it in Properties
 * or, inside arrays, hand it out as CurrentValue. Containers records the nesting as a stack of
 * container types, and IsContainerOpen lets each call cross one boundary and stop at the next.
 * Callers construct the reader, call ReadNext until it returns false, read depth, container type
 * and properties between calls, then call Close.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using App.Logging2;

namespace App.FileSystem
{
    /// <summary>
    /// Streaming JSON reader that stops at container boundaries and array items, gathering object
    /// members as flat key and value strings in Properties.
    /// </summary>
    public class JsonTokenReader
    {
        public JsonTokenReader(Stream stream)
        {
            this.Reader = null;
            this.Properties = new Dictionary<string, string>();
            this.Buffer = new char[JsonTokenReader.BufferSize];
            // -1 for both counters means nothing has been read yet, so the first EnsureBuffer call
            // fills the buffer.
            this.CharsRead = -1;
            this.BufferIndex = -1;
            this.Token = string.Empty;
            this.CurrentKey = string.Empty;
            this.CurrentValue = string.Empty;
            this.InQuotes = false;
            this.TokenQuoted = false;
            this.IsContainerOpen = false;
            this.Containers = new Stack<byte>();
            try
            {
                // The reader decodes UTF-8. If construction throws, the error is only logged and
                // Reader stays null, which Close checks for.
                this.Reader = new StreamReader(stream, Encoding.UTF8);
            }
            catch (Exception ex)
            {
                LogSinkRegistry.WriteFormatToDefault("Constructor: JsonParser failed(Message:{0}, StackTrace:{1}).", new object[]
                {
                    ex.Message,
                    ex.StackTrace
                });
            }
        }

        public int GetDepth()
        {
            // Zero outside any container, one inside the outermost object or array.
            return this.Containers.Count;
        }

        public JsonContainerType GetContainerType()
        {
            // The top byte of the stack is cast back to the container type; an empty stack gives
            // None.
            return (this.Containers.Count <= 0) ? JsonContainerType.None : ((JsonContainerType)this.Containers.Peek());
        }

        public string GetProperty(string key)
        {
            string result;
            // TryGetValue leaves result null for a missing key, so null means absent.
            this.Properties.TryGetValue(key, out result);
            return result;
        }

        public Dictionary<string, string> GetProperties()
        {
            // Returns the live dictionary, not a copy, so its contents change when a later
            // ReadNext opens or closes an object.
            return this.Properties;
        }

        /// <summary>
        /// A repeated key in one object throws rather than overwriting the earlier value.
        /// </summary>
        protected bool AddProperty(string key, string value)
        {
            // Properties is cleared whenever an object opens, so duplicates are only caught among
            // members read since the last clear.
            bool flag = this.Properties.ContainsKey(key);
            if (flag)
            {
                throw new Exception("OnDictAddKeyValue(Dictionary key had same key name).");
            }
            this.Properties[key] = value;
            return true;
        }

        protected bool ReadBuffer()
        {
            // Returns false only at end of stream, which is how ReadNext learns that input is
            // exhausted.
            bool endOfStream = this.Reader.EndOfStream;
            bool result;
            if (endOfStream)
            {
                result = false;
            }
            else
            {
                // Read can deliver fewer than BufferSize characters, so CharsRead, not the array
                // length, bounds the scan.
                this.CharsRead = this.Reader.Read(this.Buffer, 0, JsonTokenReader.BufferSize);
                this.BufferIndex = 0;
                result = true;
            }
            return result;
        }

        protected bool EnsureBuffer()
        {
            // True when BufferIndex still points at an unread character; otherwise the buffer is
            // refilled. The initial -1 index always forces a refill.
            return (this.BufferIndex >= 0 && this.BufferIndex < this.CharsRead) || this.ReadBuffer();
        }

        /// <summary>
        /// Returns true each time a container opens or closes or an array item ends; returns false
        /// at end of input.
        /// </summary>
        public bool ReadNext()
        {
            // Cleared on every call, so each call may cross exactly one container boundary before
            // a second one stops it.
            this.IsContainerOpen = false;
            // The outer loop refills the buffer whenever the inner loop has used it up.
            while (this.EnsureBuffer())
            {
                while (this.BufferIndex < this.CharsRead)
                {
                    char c = this.Buffer[this.BufferIndex];
                    switch (c)
                    {
                        // Blanks outside quotes are dropped, so unquoted values lose inner spaces.
                        case '\t':
                        case ' ':
                            if (this.InQuotes)
                            {
                                this.Token += c;
                            }
                            break;
                        // Line breaks are dropped even inside quotes, so they never reach a key or
                        // value.
                        case '\n':
                        case '\r':
                            break;
                        case '"':
                            // Quote marks are not copied into Token, so a quoted "1" and a bare 1
                            // both become the text 1.
                            this.InQuotes = !this.InQuotes;
                            this.TokenQuoted = (this.InQuotes || this.TokenQuoted);
                            break;
                        case ',':
                            if (this.InQuotes)
                            {
                                this.Token += c;
                                break;
                            }
                            // Ends one member: in an object it is stored, in an array it becomes
                            // CurrentValue and is returned at once.
                            if (!string.IsNullOrEmpty(this.Token))
                            {
                                // Peek assumes a container is open; a comma before any opening
                                // brace or bracket has no stack entry to read.
                                JsonContainerType containerType = (JsonContainerType)this.Containers.Peek();
                                if (containerType == JsonContainerType.Object)
                                {
                                    this.AddProperty(this.CurrentKey, this.Token);
                                }
                                else if (containerType == JsonContainerType.Array)
                                {
                                    this.CurrentValue = this.Token;
                                    this.Token = string.Empty;
                                    // The return comes before BufferIndex advances, so the next
                                    // call sees this comma again with an empty Token and only
                                    // resets the fields.
                                    return true;
                                }
                            }
                            // An empty Token, such as after a nested container or a repeated
                            // comma, stores nothing and only resets the fields.
                            this.CurrentValue = string.Empty;
                            this.CurrentKey = string.Empty;
                            this.Token = string.Empty;
                            this.TokenQuoted = false;
                            break;
                        case '{':
                            if (this.InQuotes)
                            {
                                this.Token += c;
                                break;
                            }
                            // A second container boundary in one call stops before it is consumed,
                            // so the next call starts on that character.
                            if (this.IsContainerOpen)
                            {
                                // A pending token inside an object is kept as CurrentKey before
                                // stopping, so a key written without a colon still names the new
                                // container.
                                if (this.Containers.Count > 0 && (JsonContainerType)this.Containers.Peek() == JsonContainerType.Object && !string.IsNullOrEmpty(this.Token))
                                {
                                    this.CurrentKey = this.Token;
                                }
                                return true;
                            }
                            this.IsContainerOpen = true;
                            // Container types are stored as bytes, and GetContainerType casts them
                            // back.
                            this.Containers.Push((byte)JsonContainerType.Object);
                            // Opening an object clears the previous object's members, so callers
                            // must read Properties before the next ReadNext.
                            this.Properties.Clear();
                            this.CurrentKey = string.Empty;
                            this.Token = string.Empty;
                            break;
                        case '[':
                            if (this.InQuotes)
                            {
                                this.Token += c;
                                break;
                            }
                            if (this.IsContainerOpen)
                            {
                                // As with objects, a bracket reached after another boundary in the
                                // same call is left unread for the next call.
                                return true;
                            }
                            this.IsContainerOpen = true;
                            this.Containers.Push((byte)JsonContainerType.Array);
                            this.CurrentKey = string.Empty;
                            this.Token = string.Empty;
                            break;
                        case '}':
                            if (this.InQuotes)
                            {
                                this.Token += c;
                                break;
                            }
                            if (this.Containers.Count == 0)
                            {
                                // A closing brace with nothing open is treated as malformed input.
                                throw new Exception("OnDictEnd(stack is empty).");
                            }
                            if (!string.IsNullOrEmpty(this.Token))
                            {
                                this.TokenQuoted = false;
                                // The last member of an object has no trailing comma, so the
                                // closing brace stores it, trimmed.
                                this.AddProperty(this.CurrentKey, this.Token.Trim());
                            }
                            this.CurrentKey = string.Empty;
                            this.Token = string.Empty;
                            if (this.IsContainerOpen)
                            {
                                // When this brace is the second boundary in one call, the members
                                // just stored stay visible and the brace is read again next call.
                                return true;
                            }
                            this.Containers.Pop();
                            // When the outermost object closes, Properties is not cleared, so its
                            // members stay readable after ReadNext returns false.
                            if (this.Containers.Count > 0)
                            {
                                this.Properties.Clear();
                            }
                            // Marks that this call has now crossed a boundary, so scanning
                            // continues only until the next one.
                            this.IsContainerOpen = true;
                            break;
                        case ']':
                            if (this.InQuotes)
                            {
                                this.Token += c;
                                break;
                            }
                            if (this.Containers.Count == 0)
                            {
                                throw new Exception("OnArrayEnd(stack is empty).");
                            }
                            if (!string.IsNullOrEmpty(this.Token))
                            {
                                this.CurrentValue = this.Token.Trim();
                                this.Token = string.Empty;
                                // The last array item is returned on its own call without
                                // consuming the bracket; the next call sees the bracket with an
                                // empty Token and closes the array.
                                return true;
                            }
                            this.CurrentKey = string.Empty;
                            this.Token = string.Empty;
                            if (this.IsContainerOpen)
                            {
                                return true;
                            }
                            this.CurrentValue = string.Empty;
                            this.Containers.Pop();
                            this.IsContainerOpen = true;
                            break;
                        case ':':
                            if (this.InQuotes)
                            {
                                this.Token += c;
                            }
                            else
                            {
                                // The text before a colon becomes the key; whitespace outside
                                // quotes has already been dropped from it.
                                this.CurrentKey = this.Token;
                                this.Token = string.Empty;
                                this.TokenQuoted = false;
                            }
                            break;
                        case '\\':
                            // The escaped character is read from the buffer, refilling it when the
                            // escape is split across two buffer fills.
                            this.BufferIndex++;
                            // Outside quotes the backslash and the character after it are both
                            // skipped, because the index also advances after the switch.
                            if (this.InQuotes && this.EnsureBuffer())
                            {
                                char escaped = this.Buffer[this.BufferIndex];
                                switch (escaped)
                                {
                                    case 'b':
                                        this.Token += '\b';
                                        break;
                                    case 'f':
                                        this.Token += '\f';
                                        break;
                                    case 'n':
                                        this.Token += '\n';
                                        break;
                                    case 'r':
                                        this.Token += '\r';
                                        break;
                                    case 't':
                                        this.Token += '\t';
                                        break;
                                    case 'u':
                                        string text = string.Empty;
                                        for (int i = 0; i < 4; i++)
                                        {
                                            this.BufferIndex++;
                                            if (!this.EnsureBuffer())
                                            {
                                                break;
                                            }
                                            text += this.Buffer[this.BufferIndex];
                                        }
                                        this.Token += (char)int.Parse(text, NumberStyles.AllowHexSpecifier);
                                        break;
                                    default:
                                        // Any other escaped character is kept as is, e.g. \" gives
                                        // a quote and \\ a backslash.
                                        this.Token += escaped;
                                        break;
                                }
                            }
                            break;
                        default:
                            this.Token += c;
                            break;
                    }
                    // Reached only when the character was fully consumed; the early returns above
                    // leave the index on the same character.
                    this.BufferIndex++;
                }
            }
            // Running out of input inside an unclosed string throws.
            if (this.InQuotes)
            {
                throw new Exception("ReadNext(Next char is End).");
            }
            // False also comes back with containers still open, and a final Token not ended by a
            // separator is never reported.
            return false;
        }

        public void Close()
        {
            bool flag = this.Reader != null;
            if (flag)
            {
                // Disposing the StreamReader also closes the stream passed to the constructor.
                this.Reader.Dispose();
            }
            this.Containers.Clear();
            this.Properties.Clear();
        }

        private const int BufferSize = 1024;

        /// <summary>
        /// Null only when the constructor failed.
        /// </summary>
        protected StreamReader Reader;

        protected Dictionary<string, string> Properties;

        protected char[] Buffer;

        /// <summary>
        /// Count of valid characters in Buffer from the last fill; -1 before the first.
        /// </summary>
        protected int CharsRead;

        /// <summary>
        /// Position of the next character to scan in Buffer.
        /// </summary>
        protected int BufferIndex;

        /// <summary>
        /// Characters collected since the last separator, forming the current key or value.
        /// </summary>
        protected string Token;

        protected string CurrentKey;

        /// <summary>
        /// Holds the array item reported by the last true return, and empty after a separator
        /// resets it.
        /// </summary>
        protected string CurrentValue;

        protected bool InQuotes;

        protected bool TokenQuoted;

        /// <summary>
        /// Set once the current ReadNext has crossed a container boundary.
        /// </summary>
        protected bool IsContainerOpen;

        /// <summary>
        /// Each entry is a JsonContainerType stored as a byte, and the top entry is the innermost
        /// open container.
        /// </summary>
        protected Stack<byte> Containers;
    }
}
