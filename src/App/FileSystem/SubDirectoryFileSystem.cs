/*
 * Implements IFileSystem by forwarding each call to BaseFileSystem after passing its paths through
 * MapPath. A missing base system, or a path that maps outside RootPath, makes the call return null
 * or false without reaching the base. GetFiles and GetDirectories also turn the base system's
 * answers back into paths in this system's form. Dispose does nothing, so the base system's
 * lifetime stays with whoever created it.
 */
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
            // With an empty RootPath, paths map straight onto the base system's root.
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
            path = this.MapPath(path);
            // A null mapped path means the request pointed outside RootPath.
            return (this.BaseFileSystem == null || path == null) ? null : this.BaseFileSystem.OpenRead(path);
        }

        public Stream OpenWrite(string path)
        {
            path = this.MapPath(path);
            return (this.BaseFileSystem == null || path == null) ? null : this.BaseFileSystem.OpenWrite(path);
        }

        public Stream OpenAppend(string path)
        {
            path = this.MapPath(path);
            return (this.BaseFileSystem == null || path == null) ? null : this.BaseFileSystem.OpenAppend(path);
        }

        public bool DeleteFile(string path)
        {
            path = this.MapPath(path);
            return this.BaseFileSystem != null && path != null && this.BaseFileSystem.DeleteFile(path);
        }

        public bool FileExists(string path)
        {
            path = this.MapPath(path);
            return this.BaseFileSystem != null && path != null && this.BaseFileSystem.FileExists(path);
        }

        public bool CopyFile(string src_path, string dest_path)
        {
            src_path = this.MapPath(src_path);
            dest_path = this.MapPath(dest_path);
            // Both paths must stay inside RootPath; if either maps to null, nothing is copied.
            return this.BaseFileSystem != null && src_path != null && dest_path != null && this.BaseFileSystem.CopyFile(src_path, dest_path);
        }

        /// <summary>
        /// Results from the base system are turned back into this system's paths by cutting
        /// RootPath plus one separator and restoring the caller's root prefix.
        /// </summary>
        public string[] GetFiles(string path)
        {
            string path2 = this.MapPath(path);
            var array = (this.BaseFileSystem != null && path2 != null) ? this.BaseFileSystem.GetFiles(path2) : null;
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
                    // With RootPath "data", a result "data/a.txt" loses five characters and
                    // becomes "a.txt" before the caller's root prefix is put back.
                    array[i] = PathUtil.CombineNormalized(text, array[i].Substring(string.IsNullOrEmpty(this.RootPath) ? 0 : this.RootPath.Length + 1));
                }
                result = array;
            }
            return result;
        }

        public string[] GetDirectories(string path)
        {
            string path2 = this.MapPath(path);
            var array = (this.BaseFileSystem != null && path2 != null) ? this.BaseFileSystem.GetDirectories(path2) : null;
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
                    // The same cut and prefix as in GetFiles is applied to directory names.
                    array[i] = PathUtil.CombineNormalized(text, array[i].Substring(string.IsNullOrEmpty(this.RootPath) ? 0 : this.RootPath.Length + 1));
                }
                result = array;
            }
            return result;
        }

        public bool CreateDirectory(string path)
        {
            path = this.MapPath(path);
            return this.BaseFileSystem != null && path != null && this.BaseFileSystem.CreateDirectory(path);
        }

        public bool DeleteDirectory(string path)
        {
            path = this.MapPath(path);
            return this.BaseFileSystem != null && path != null && this.BaseFileSystem.DeleteDirectory(path);
        }

        public bool DirectoryExists(string path)
        {
            path = this.MapPath(path);
            return this.BaseFileSystem != null && path != null && this.BaseFileSystem.DirectoryExists(path);
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// The path in the base system: the root prefix and any leading slashes are dropped and
        /// RootPath is put in front. A path that ".." leads out of RootPath gives null.
        /// </summary>
        private string MapPath(string path)
        {
            path = PathUtil.CombineNormalized(this.RootPath, PathUtil.StripRootPrefix(path).TrimStart('/', '\\'));
            // GetFullPath resolves a relative RootPath against the process's current directory, so
            // the check compares absolute paths.
            string root = Path.GetFullPath(PathUtil.CombineNormalized(this.RootPath, ".")).TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
            // The separator appended to both sides lets the root itself pass while keeping a
            // sibling such as data2 from matching root data. The comparison is ordinal and
            // therefore case-sensitive.
            return (Path.GetFullPath(path) + Path.DirectorySeparatorChar).StartsWith(root, StringComparison.Ordinal) ? path : null;
        }

        public string GetRootPath()
        {
            return this.RootPath;
        }

        public void SetRootPath(string value)
        {
            // Unlike the two-argument constructor, this setter normalizes the value before storing
            // it.
            this.RootPath = PathUtil.NormalizeForward(value);
        }

        /// <summary>
        /// May be null, in which case every operation returns null or false.
        /// </summary>
        protected IFileSystem BaseFileSystem;

        /// <summary>
        /// Folder in the base system that all mapped paths start with; empty means the base root.
        /// </summary>
        protected string RootPath;
    }
}
