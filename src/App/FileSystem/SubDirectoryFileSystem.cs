using System;
using System.IO;

namespace App.FileSystem
{
    /// <summary>
    /// Maps paths into a folder of another file system: the root prefix of each path is dropped and
    /// RootPath is put in front.
    /// </summary>
    public class SubDirectoryFileSystem : IFileSystem, IDisposable
    {
        public SubDirectoryFileSystem(IFileSystem provider)
        {
            this.RootPath = string.Empty;
            this.BaseFileSystem = provider;
        }

        /// <summary>
        /// Unlike SetRootPath, this constructor stores the path without normalizing it.
        /// </summary>
        public SubDirectoryFileSystem(IFileSystem provider, string path)
        {
            this.RootPath = string.Empty;
            this.BaseFileSystem = provider;
            this.RootPath = path;
        }

        public Stream OpenRead(string path)
        {
            path = PathUtil.StripRootPrefix(path);
            return (this.BaseFileSystem == null) ? null : this.BaseFileSystem.OpenRead(PathUtil.CombineNormalized(this.RootPath, path));
        }

        public Stream OpenWrite(string path)
        {
            path = PathUtil.StripRootPrefix(path);
            return (this.BaseFileSystem == null) ? null : this.BaseFileSystem.OpenWrite(PathUtil.CombineNormalized(this.RootPath, path));
        }

        public Stream OpenAppend(string path)
        {
            path = PathUtil.StripRootPrefix(path);
            return (this.BaseFileSystem == null) ? null : this.BaseFileSystem.OpenAppend(PathUtil.CombineNormalized(this.RootPath, path));
        }

        public bool DeleteFile(string path)
        {
            path = PathUtil.StripRootPrefix(path);
            return this.BaseFileSystem != null && this.BaseFileSystem.DeleteFile(PathUtil.CombineNormalized(this.RootPath, path));
        }

        public bool FileExists(string path)
        {
            path = PathUtil.StripRootPrefix(path);
            return this.BaseFileSystem != null && this.BaseFileSystem.FileExists(PathUtil.CombineNormalized(this.RootPath, path));
        }

        public bool CopyFile(string src_path, string dest_path)
        {
            src_path = PathUtil.StripRootPrefix(src_path);
            dest_path = PathUtil.StripRootPrefix(dest_path);
            return this.BaseFileSystem != null && this.BaseFileSystem.CopyFile(PathUtil.CombineNormalized(this.RootPath, src_path), PathUtil.CombineNormalized(this.RootPath, dest_path));
        }

        /// <summary>
        /// Results from the base system are turned back into this system's paths by cutting
        /// RootPath plus one separator and restoring the caller's root prefix.
        /// </summary>
        public string[] GetFiles(string path)
        {
            string path2 = PathUtil.StripRootPrefix(path);
            var array = (this.BaseFileSystem != null) ? this.BaseFileSystem.GetFiles(PathUtil.CombineNormalized(this.RootPath, path2)) : null;
            bool flag = array == null;
            string[] result;
            if (flag)
            {
                result = null;
            }
            else
            {
                string text = PathUtil.GetRootPrefix(path);
                for (int i = 0; i < array.Length; i++)
                {
                    array[i] = PathUtil.CombineNormalized(text, array[i].Substring(string.IsNullOrEmpty(this.RootPath) ? 0 : this.RootPath.Length + 1));
                }
                result = array;
            }
            return result;
        }

        public string[] GetDirectories(string path)
        {
            string path2 = PathUtil.StripRootPrefix(path);
            var array = (this.BaseFileSystem != null) ? this.BaseFileSystem.GetDirectories(PathUtil.CombineNormalized(this.RootPath, path2)) : null;
            bool flag = array == null;
            string[] result;
            if (flag)
            {
                result = null;
            }
            else
            {
                string text = PathUtil.GetRootPrefix(path);
                for (int i = 0; i < array.Length; i++)
                {
                    array[i] = PathUtil.CombineNormalized(text, array[i].Substring(string.IsNullOrEmpty(this.RootPath) ? 0 : this.RootPath.Length + 1));
                }
                result = array;
            }
            return result;
        }

        public bool CreateDirectory(string path)
        {
            path = PathUtil.StripRootPrefix(path);
            return this.BaseFileSystem != null && this.BaseFileSystem.CreateDirectory(PathUtil.CombineNormalized(this.RootPath, path));
        }

        public bool DeleteDirectory(string path)
        {
            path = PathUtil.StripRootPrefix(path);
            return this.BaseFileSystem != null && this.BaseFileSystem.DeleteDirectory(PathUtil.CombineNormalized(this.RootPath, path));
        }

        public bool DirectoryExists(string path)
        {
            path = PathUtil.StripRootPrefix(path);
            return this.BaseFileSystem != null && this.BaseFileSystem.DirectoryExists(PathUtil.CombineNormalized(this.RootPath, path));
        }

        public void Dispose()
        {
        }

        public string GetRootPath()
        {
            return this.RootPath;
        }

        public void SetRootPath(string value)
        {
            this.RootPath = PathUtil.NormalizeForward(value);
        }

        protected IFileSystem BaseFileSystem;

        protected string RootPath;
    }
}
