/*
 * Holds translated texts for one language at a time, read from the text files in a folder under
 * directory named after that language. Each file becomes a TreeContainer keyed by its base name,
 * and each entry becomes a TreeItem in entries keyed by its name, with names unique across all
 * files. The editing methods keep both dictionaries in step and set isModified, which loading and
 * saving clear. ExpandTokens and TranslateText resolve [name] references to other entries or to
 * passed arguments, and {name} references through a FormatSpec, recursively, with a stack of the
 * names being expanded to stop cycles.
 */
using db;
namespace Hierarchy
{
	using System.IO;
	using System;
	using System.Collections.Generic;
	using System.Text;

	/// <summary>Language manager.</summary>
	[System.Reflection.DefaultMemberAttribute("Item")]
	public class LocalizationCatalog
	{
		// Attributes
		protected string  currentLanguage; // langs
		protected string  directory; // rootpath
		protected Dictionary<string, TreeItem> entries; // items collection
		protected Dictionary<string, TreeContainer> files; // files collection
		protected bool  isModified; // dirty flag

		#region 语言管理器定义
		/// <summary>
		/// The one shared catalog; the constructor is protected, so code outside the class and its
		/// subclasses reaches the catalog through this field.
		/// </summary>
		public static readonly LocalizationCatalog Instance= new LocalizationCatalog();

		protected LocalizationCatalog()
		{
			currentLanguage= string.Empty;
			directory= string.Empty;
			entries= new Dictionary<string, TreeItem>();
			files= new Dictionary<string, TreeContainer>();
		}
		#endregion

		#region Property Functions

		public string GetDirectory()
		{
			 return  directory;
		}
		public void SetDirectory(string value)
		{
			 directory = value;
		}
		public string GetText(string key)
		{
			return LookupText(key);
		}
		public void SetText(string key, string text)
		{
			UpdateText(key, text);
		}
		public string Language
		{
			 get { return  currentLanguage; }
			 set
			{
				// Null, empty, or a case-insensitive match with the current language leaves
				// everything unchanged; any other value reloads the whole catalog.
				if (!string.IsNullOrEmpty(value) && !string.Equals(value, currentLanguage, StringComparison.InvariantCultureIgnoreCase))
				{
					LoadLanguage(value);
				}
			}
		}
		public Dictionary<string, TreeItem> Items
		{
			 get { return  entries; }
		}
		public Dictionary<string, TreeContainer> GetFiles()
	 {
			 return  files; }
		public bool HasChanges()
	 {
			 return  isModified; }
		#endregion
		// handler functions

		/// <summary>Reload languages.</summary>
		public void ReloadLanguage()
	 {
			LoadLanguage(currentLanguage); }
		
		/// <summary>Load languages.</summary>
		public bool LoadLanguage(string language)
		{
			string text= App.FileSystem.PathUtil.CombineNormalized(directory, language);
			// Clearing happens before the folder is checked, so a missing language leaves the
			// catalog empty with no language set.
			Clear();
			string[] array= App.FileSystem.FileSystemHelper.GetFiles(text);
			if (array == null)
			{
				currentLanguage= string.Empty;
				App.Logging2.LogSinkRegistry.WriteFormatToDefault("语言 {0} 没有找到！", new object[]{text});
				return false;
			}
			string[] array2 = array;
			for (int i=0; i < array2.Length; i++)
			{
				string path = array2[i];
				// LoadFile's result is not checked here; a file that cannot be opened is logged
				// and skipped.
				LoadFile(path);
			}
			isModified= false;
			// The language is stored lower-cased, so Language returns the lower-case form of what
			// was passed.
			currentLanguage= language.ToLowerInvariant();
			return true;
		}
		/// <summary>Save languages.</summary>
		public bool SaveLanguage(string language)
		{
			if (string.IsNullOrEmpty(language) || string.IsNullOrEmpty(directory))
			{
				return false;
			}
			string text= App.FileSystem.PathUtil.CombineNormalized(directory, language);
			string[] existing= App.FileSystem.FileSystemHelper.GetFiles(text);
			if (existing != null)
			{
				// Every file in the language folder is deleted first, so files whose containers
				// were removed or renamed do not remain on disk.
				foreach (string file in existing)
				{
					App.FileSystem.FileOperations.DeleteFile(file);
				}
			}

			foreach(KeyValuePair<string, TreeContainer> pair in files)
			{
				// Each container is written to one file, named by its key plus a fixed suffix from
				// the string table.
				string path= App.FileSystem.PathUtil.CombineNormalized(text, pair.Key + db.StringTable.Get(45218));
				SaveFile(path, pair.Value);
			}
			isModified= false;
			return true;
		}
		public void Clear()
		{
			entries.Clear();
			files.Clear();
			isModified= false;
		}

		// private function

		protected bool LoadFile(string path)
		{
			Stream stream = App.FileSystem.FileOperations.OpenRead(path);
			if (stream == null)
			{
				App.Logging2.LogSinkRegistry.WriteFormatToDefault("载入文件 {0} 失败！", new object[]{path});
				return false;
			}
			StreamReader streamReader = new StreamReader(stream, Encoding.UTF8);
			TreeContainer container = null;
			// Entries from this file go into the container named by the file's base name, which is
			// shared with any earlier file that has the same base name.
			string key = App.FileSystem.PathUtil.GetBaseName(path);
			if (!files.TryGetValue(key, out container))
			{
				container = new TreeContainer(key);
				files.Add(key, container);
			}
			string text = streamReader.ReadLine();
			// A byte order mark read as U+FEFF at the start of the first line is removed so it
			// does not become part of the first key.
			if (!string.IsNullOrEmpty(text) && text[0] == '\uFEFF')
			{
				text = text.Remove(0, 1);
			}
			while (text != null)
			{
				if (text.Length != 0)
				{
					// TrimStart with an empty array trims leading white space.
					text = text.TrimStart(new char[0]);
					// Lines starting with this marker are skipped.
					if (!text.StartsWith(db.StringTable.Get(45274)))
					{
						int num= text.IndexOf(db.StringTable.Get(45282));
						// A line needs the separator somewhere other than its last character; the
						// name is what precedes the first separator and the value is what follows
						// it.
						if (num != -1 && num != text.Length - 1)
						{
							string name= text.Substring(0, num);
							string text2= text.Substring(num + 1);
							text2= text2.Replace(db.StringTable.Get(45288), db.StringTable.Get(45300));
							TreeItem item= null;
							// When a name is already known from any file, the first definition is
							// kept and the duplicate is only logged.
							if (!entries.TryGetValue(name, out item))
							{
								item= new TreeItem(container, name, text2);
								entries[name]= item;
							}
							else
							{
								App.Logging2.LogSinkRegistry.WriteFormatToDefault(db.StringTable.Get(45308), new object[]{name, container.GetName()});
							}
						}
					}
				}
				text= streamReader.ReadLine();
			}
			// Disposing the reader also closes the stream it wraps.
			streamReader.Dispose();
			return true;
		}
		protected bool SaveFile(string path, TreeContainer container)
		{
			Stream stream = App.FileSystem.FileOperations.OpenWrite(path);
			if (stream == null)
			{
				App.Logging2.LogSinkRegistry.WriteFormatToDefault("创建文件 {0} 失败！", new object[]{path});
				return false;
			}
			StreamWriter streamWriter = new StreamWriter(stream, Encoding.UTF8);
			List<TreeItem>.Enumerator enumerator = container.GetEnumerator();
			while (enumerator.MoveNext())
			{
				// Each entry's text goes through two fixed replacements and is written as one
				// formatted line together with its name.
				string text= enumerator.Current.Text.Replace(db.StringTable.Get(45436), db.StringTable.Get(45444));
				text= text.Replace(db.StringTable.Get(45456), db.StringTable.Get(45462));
				streamWriter.WriteLine(string.Format(db.StringTable.Get(45474), enumerator.Current.GetName(), text));
			}
			streamWriter.Dispose();
			return true;
		}

		public bool HasFile(string name)
		{
			TreeContainer container;
			return files.TryGetValue(name, out container);
		}
		public TreeContainer GetFile(string name)
		{
			TreeContainer result;
			files.TryGetValue(name, out result);
			return result;
		}
		public bool AddFile(string name)
		{
			if (HasFile(name))
			{
				return false;
			}
			files.Add(name, new TreeContainer(name));
			isModified= true;
			return true;
		}
		public bool RemoveFile(string name)
		{
			TreeContainer container= GetFile(name);
			if (container == null)
			{
				return false;
			}
			// The removed file's entries are dropped from the key map as well, so lookups no
			// longer find them.
			List<TreeItem>.Enumerator enumerator = container.GetEnumerator();
			while (enumerator.MoveNext())
			{
				entries.Remove(enumerator.Current.GetName());
			}
			container.Clear();
			files.Remove(container.GetName());
			isModified= true;
			return true;
		}
		public bool RenameFile(string oldName, string newName)
		{
			if (HasFile(newName))
			{
				return false;
			}
			TreeContainer container= GetFile(oldName);
			if (container == null)
			{
				return false;
			}
			// Items are copied into an array before Clear empties the old container, and are then
			// moved into a new container under newName.
			TreeItem[] array= container.Items.ToArray();
			container.Clear();
			files.Remove(container.GetName());
			TreeContainer container2= new TreeContainer(newName);
			TreeItem[] array2 = array;
			for (int i=0; i < array2.Length; i++)
			{
				TreeItem item = array2[i];
				container2.AddItem(item);
			}
			files.Add(container2.GetName(), container2);
			isModified= true;
			return true;
		}
		public string MakeUniqueFileName(string name)
		{
			string text= name;
			// Each try formats the original name with the next counter, starting at 0, until no
			// file has that name; a name that is already free is returned unchanged.
			for (int num= 0; GetFile(text) != null; num++)
			{
				text= string.Format(db.StringTable.Get(45492), name, num);
			}
			return text;
		}

		public string LookupText(string key)
		{
			if (string.IsNullOrEmpty(key))
			{
				return string.Empty;
			}
			TreeItem item = null;
			if (!entries.TryGetValue(key, out item))
			{
				// A missing key gives a formatted string that contains the key, not null or empty.
				return string.Format(db.StringTable.Get(45510), key);
			}
			return item.Text;
		}
		public bool UpdateText(string key, string text)
		{
			TreeItem item = null;
			// Only existing keys can be changed; an unknown key returns false without adding
			// anything.
			if (!entries.TryGetValue(key, out item))
			{
				return false;
			}
			item.Text= text;
			isModified= true;
			return true;
		}
		public TreeItem GetEntry(string key)
		{
			TreeItem result;
			entries.TryGetValue(key, out result);
			return result;
		}
		public bool HasEntry(string key)
		{
			return entries.ContainsKey(key);
		}
		public bool AddEntry(string fileName, string key, string text)
		{
			// Keys must be unique across all files; the named file is created if it doesn't exist.
			if (entries.ContainsKey(key))
			{
				return false;
			}
			TreeContainer container = null;
			if (!files.TryGetValue(fileName, out container))
			{
				container = new TreeContainer(fileName);
				files.Add(fileName, container);
			}
			TreeItem item= new TreeItem(container, key, text);
			entries.Add(key, item);
			isModified= true;
			return true;
		}
		public bool RemoveEntry(string key)
		{
			TreeItem item = null;
			if (!entries.TryGetValue(key, out item))
			{
				return false;
			}
			entries.Remove(key);
			// The item also leaves its container, so the next save no longer writes it.
			item.GetParent().RemoveItem(item);
			isModified= true;
			return true;
		}
		public string MakeUniqueKey(string key)
		{
			string text= key;
			for (int num= 0; GetEntry(text) != null; num++)
			{
				text= string.Format(db.StringTable.Get(45524), key, num);
			}
			return text;
		}

		// handler functions statics

		protected int ParseBracketToken(string source, int start, char open, char close, ref string content)
		{
			// Returns the length consumed, both brackets included, and sets content to what lies
			// between them, or returns 0 when the character at start is not open or no close
			// follows. For example, "[ab]c" at 0 gives content "ab" and a length of 4.
			char c2= source[start];
			if (c2 != open)
			{
				return 0;
			}
			int num= source.IndexOf(close, start);
			if (num < 0)
			{
				return 0;
			}
			content= source.Substring(start + 1, num - start - 1);
			return num - start + 1;
		}
		protected int ParseToken(string source, int start, ref string result, Stack<string> ignores, FormatSpec spec, ref int argIndex, object[] args)
		{
			string text= string.Empty;
			int num= ParseBracketToken(source, start, '[', ']', ref text);
			if (num != 0)
			{
				string text2= string.Empty;
				// A name that is an entry key expands to that entry's text.
				if (entries.ContainsKey(text))
				{
					text2= LookupText(text);
				}
				else if (text == db.StringTable.Get(45542))
				{
					// This reference takes the next argument as a key to look up; when no argument
					// remains, the token is kept as written.
					if (args == null || argIndex >= args.Length)
					{
						result= source.Substring(start, num);
						return num;
					}
					// argIndex is passed by reference through all nested expansions, so each
					// argument is consumed once, in reading order.
					text= args[argIndex++].ToString();
					text2= LookupText(text);
				}
				else if (text == db.StringTable.Get(45548))
				{
					if (args == null || argIndex >= args.Length)
					{
						result= source.Substring(start, num);
						return num;
					}
					// Here the argument's own text is inserted and then expanded in the same way.
					text= string.Empty;
					text2= args[argIndex++].ToString();
				}
				else
				{
					// Unknown names are copied through unchanged, brackets included.
					result= source.Substring(start, num);
					return num;
				}
				// A name already being expanded further up returns without setting result, which
				// ExpandTokens has left empty, so a text that refers back to itself expands to
				// nothing at that point.
				if (ignores.Contains(text))
				{
					return num;
				}
				// Push and Pop bracket the nested expansion, so the name is blocked only inside
				// its own text.
				ignores.Push(text);
				result= ExpandTokens(text2, ignores, spec, ref argIndex, args);
				ignores.Pop();
				return num;
			}
			num= ParseBracketToken(source, start, '{', '}', ref text);
			if (num == 0)
			{
				return 0;
			}
			string text3= string.Empty;
			// Without a FormatSpec, brace tokens are left as written.
			if (spec == null)
			{
				result= source.Substring(start, num);
			}
			else
			{
				if (spec.TryTranslate(text, ref text3))
				{
					// The translation is expanded in turn, so it may contain further references.
					result= ExpandTokens(text3, ignores, spec, ref argIndex, args);
				}
				else
				{
					result= source.Substring(start, num);
				}
			}
			return num;
		}

		public string ExpandTokens(string source, Stack<string> ignores, FormatSpec spec, ref int argIndex, object[] args)
		{
			if (string.IsNullOrEmpty(source))
			{
				return string.Empty;
			}
			StringBuilder stringBuilder= new StringBuilder(source.Length);
			string text= string.Empty;
			int num= 0;
			while (num < source.Length)
			{
				text= string.Empty;
				// A zero length means no token starts here, so one character is copied and the
				// scan moves on by one; otherwise the expansion is appended and the whole token
				// skipped. With entry x holding "hi", "[x]!" becomes "hi!".
				int num2= ParseToken(source, num, ref text, ignores, spec, ref argIndex, args);
				if (num2 == 0)
				{
					stringBuilder.Append(source[num++]);
				}
				else
				{
					stringBuilder.Append(text);
					num+= num2;
				}
			}
			return stringBuilder.ToString();
		}
		public string ExpandTokens(string source, Stack<string> ignores, FormatSpec spec)
		{
			int argIndex=0;
			// With no arguments, the argument references stay as written.
			return ExpandTokens(source, ignores, spec, ref argIndex, null);
		}
		public string ExpandTokens(string source)
		{
			if (string.IsNullOrEmpty(source))
			{
				return string.Empty;
			}
			Stack<string> stack= new Stack<string>();
			int argIndex=0;
			return ExpandTokens(source, stack, null, ref argIndex, null);
		}
		public string ExpandTokens(string source, FormatSpec spec)
		{
			if (string.IsNullOrEmpty(source))
			{
				return string.Empty;
			}
			Stack<string> stack= new Stack<string>();
			int argIndex=0;
			return ExpandTokens(source, stack, spec, ref argIndex, null);
		}
		public string ExpandTokens(string source, FormatSpec spec, params object[] args)
		{
			if (string.IsNullOrEmpty(source))
			{
				return string.Empty;
			}
			Stack<string> stack= new Stack<string>();
			int argIndex=0;
			return ExpandTokens(source, stack, spec, ref argIndex, args);
		}
		public string TranslateText(string key)
		{
			string text= LookupText(key);
			// LookupText returns empty only for an empty key or an empty stored text; a missing
			// key yields the not-found string, which is then expanded.
			if (string.IsNullOrEmpty(text))
			{
				return string.Empty;
			}
			Stack<string> stack= new Stack<string>();
			// The key itself is pushed so its text cannot expand a reference back to the same key.
			stack.Push(key);
			int argIndex= 0;
			return ExpandTokens(text, stack, null, ref argIndex, null);
		}
		public string TranslateText(string key, FormatSpec spec)
		{
			string text= LookupText(key);
			if (string.IsNullOrEmpty(text))
			{
				return string.Empty;
			}
			Stack<string> stack= new Stack<string>();
			stack.Push(key);
			int argIndex=0;
			return ExpandTokens(text, stack, spec, ref argIndex, null);
		}
		public string TranslateText(string key, params object[] args)
		{
			string text= LookupText(key);
			if (string.IsNullOrEmpty(text))
			{
				return string.Empty;
			}
			Stack<string> stack= new Stack<string>();
			stack.Push(key);
			int argIndex=0;
			return ExpandTokens(text, stack, null, ref argIndex, args);
		}
		public string TranslateText(string key, FormatSpec spec, params object[] args)
		{
			string text= LookupText(key);
			if (string.IsNullOrEmpty(text))
			{
				return string.Empty;
			}
			Stack<string> stack= new Stack<string>();
			stack.Push(key);
			int argIndex=0;
			return ExpandTokens(text, stack, spec, ref argIndex, args);
		}
	}
}
