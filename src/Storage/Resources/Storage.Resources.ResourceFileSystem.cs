/*
 * Read-only file system backed by Unity's Resources folder. Only OpenRead and GetFiles do any
 * work; every write, delete, copy, existence or directory call returns null or false without
 * touching anything.
 */
using System.Collections.Generic;
using UnityEngine;
using App.FileSystem;
using db;
namespace Storage.Resources {
	public class ResourceFileSystem : IFileSystem, System.IDisposable
	{		
		public ResourceFileSystem() {
		}
		
		public System.IO.Stream OpenRead(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				return null;
			}
			path = PathUtil.StripRootPrefix(path);
			string extension = PathUtil.GetExtension(path);
			// Only three extensions named in the string table, or no extension, are read.
			// Resources.Load takes the path without its extension, and the asset bytes come back
			// in a non-writable MemoryStream.
			if (extension == StringTable.Get(50656) || extension == StringTable.Get(50668) || extension == StringTable.Get(50680) || extension == string.Empty)
			{
				string assetPath = PathUtil.GetPathWithoutExtension(path);
				TextAsset asset = UnityEngine.Resources.Load(assetPath, typeof(TextAsset)) as TextAsset;
				if (asset != null)
				{
					return new System.IO.MemoryStream(asset.bytes, false);
				}
			}
			return null;
		}
		
		public System.IO.Stream OpenWrite(string path)
		{
			return null;
		}
		
		public System.IO.Stream OpenAppend(string path)
		{
			return null;
		}
		
		public bool DeleteFile(string path)
		{
			return false;
		}
		
		public bool FileExists(string path)
		{
			// Reports false even for paths that OpenRead can open.
			return false;
		}
		
		public bool CopyFile(string source, string destination)
		{
			return false;
		}
		
		public string[] GetFiles(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				return null;
			}
			string resourcePath = PathUtil.StripRootPrefix(path);
			// Text assets are loaded from the stripped path, but the returned names are joined to
			// the path as passed in. No matching assets yields null rather than an empty array.
			UnityEngine.Object[] assets = UnityEngine.Resources.LoadAll(resourcePath, typeof(TextAsset));
			if (assets == null || assets.Length == 0)
			{
				return null;
			}
			List<string> files = new List<string>();
			TextAsset textAsset;
			foreach (UnityEngine.Object item in assets)
			{
				textAsset = (TextAsset) item;
				if (textAsset == null)
				{
					continue;
				}
				files.Add(PathUtil.CombineNormalized(path, textAsset.name));
			}
			return files.ToArray();
		}
		
		public string[] GetDirectories(string path)
		{
			return null;
		}
		
		public bool CreateDirectory(string path)
		{
			return false;
		}
		
		public bool DeleteDirectory(string path)
		{
			return false;
		}
		
		public bool DirectoryExists(string path)
		{
			return false;
		}
		
		public void Dispose()
		{
		}
	}
}
