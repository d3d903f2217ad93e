/*
 * Routes file and directory operations for a path to the handlers that ResourceRegistry returns
 * for it, trying them in list order until one gives a result. Each query or action method logs
 * through the default sink and returns null or false when no handler list comes back, and it skips
 * null entries in the list. CopyDirectory and ClearDirectory build on GetFiles and GetDirectories:
 * they normalize the path first, recurse into subdirectories, and leave single files to
 * FileOperations.
 */
using System.Collections.Generic;
using App.Logging2;

namespace App.FileSystem
{
    public static class FileSystemHelper
    {
        /// <summary>
        /// Returns the first non-null array in handler order, so an empty array from an earlier
        /// handler wins over files a later one could list. Null means there was no handler list or
        /// every handler returned null.
        /// </summary>
        public static string[] GetFiles(string path)
        {
            List<IFileSystem> list = ResourceRegistry.Instance.FindHandlersForUri(path);
            bool flag = list == null;
            if (flag)
            {
                LogSinkRegistry.WriteFormatToDefault("GetFiles: Could not get provider(path:{0}).", new object[]
                {
                    path
                });
                return null;
            }
            for (int i = 0; i < list.Count; i++)
            {
                IFileSystem fileSystem = list[i];
                bool flag2 = fileSystem != null;
                if (flag2)
                {
                    string[] files = fileSystem.GetFiles(path);
                    bool flag3 = files != null;
                    if (flag3)
                    {
                        return files;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the same first-non-null rule as GetFiles, applied to directory listings.
        /// </summary>
        public static string[] GetDirectories(string path)
        {
            List<IFileSystem> list = ResourceRegistry.Instance.FindHandlersForUri(path);
            bool flag = list == null;
            if (flag)
            {
                LogSinkRegistry.WriteFormatToDefault("GetDirectories: Could not get provider(path:{0}).", new object[]
                {
                    path
                });
                return null;
            }
            for (int i = 0; i < list.Count; i++)
            {
                IFileSystem fileSystem = list[i];
                bool flag2 = fileSystem != null;
                if (flag2)
                {
                    string[] directories = fileSystem.GetDirectories(path);
                    bool flag3 = directories != null;
                    if (flag3)
                    {
                        return directories;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns true as soon as one handler reports success, and no later handler is called
        /// after that. False covers both a missing handler list and every handler refusing.
        /// </summary>
        public static bool CreateDirectory(string path)
        {
            List<IFileSystem> list = ResourceRegistry.Instance.FindHandlersForUri(path);
            bool flag = list == null;
            bool result;
            if (flag)
            {
                LogSinkRegistry.WriteFormatToDefault("CreateDirectory: Could not get provider(path:{0}).", new object[]
                {
                    path
                });
                result = false;
            }
            else
            {
                for (int i = 0; i < list.Count; i++)
                {
                    IFileSystem fileSystem = list[i];
                    bool flag2 = fileSystem != null;
                    if (flag2)
                    {
                        bool flag3 = fileSystem.CreateDirectory(path);
                        if (flag3)
                        {
                            return true;
                        }
                    }
                }
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Stops at the first handler that returns true, so at most one handler reports deleting
        /// the directory.
        /// </summary>
        public static bool DeleteDirectory(string path)
        {
            List<IFileSystem> list = ResourceRegistry.Instance.FindHandlersForUri(path);
            bool flag = list == null;
            bool result;
            if (flag)
            {
                LogSinkRegistry.WriteFormatToDefault("DeleteDirectory: Could not get provider(path:{0}).", new object[]
                {
                    path
                });
                result = false;
            }
            else
            {
                for (int i = 0; i < list.Count; i++)
                {
                    IFileSystem fileSystem = list[i];
                    bool flag2 = fileSystem != null;
                    if (flag2)
                    {
                        bool flag3 = fileSystem.DeleteDirectory(path);
                        if (flag3)
                        {
                            return true;
                        }
                    }
                }
                result = false;
            }
            return result;
        }

        /// <summary>
        /// True if any handler in the list sees the directory. An empty list gives false without
        /// logging, unlike a null list.
        /// </summary>
        public static bool DirectoryExists(string path)
        {
            List<IFileSystem> list = ResourceRegistry.Instance.FindHandlersForUri(path);
            bool flag = list == null;
            bool result;
            if (flag)
            {
                LogSinkRegistry.WriteFormatToDefault("DirectoryExists: Could not get provider(path:{0}).", new object[]
                {
                    path
                });
                result = false;
            }
            else
            {
                for (int i = 0; i < list.Count; i++)
                {
                    IFileSystem fileSystem = list[i];
                    bool flag2 = fileSystem != null;
                    if (flag2)
                    {
                        bool flag3 = fileSystem.DirectoryExists(path);
                        if (flag3)
                        {
                            return true;
                        }
                    }
                }
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Files listed under dest_path go to the same relative location under src_path. Each
        /// subdirectory is created under src_path when missing and is then copied by a recursive
        /// call. The method returns true whatever the copy and create calls report.
        /// </summary>
        public static bool CopyDirectory(string dest_path, string src_path)
        {
            dest_path = PathUtil.NormalizeForward(dest_path);
            src_path = PathUtil.NormalizeForward(src_path);
            string[] array = FileSystemHelper.GetFiles(dest_path);
            bool flag = array != null && array.Length > 0;
            if (flag)
            {
                foreach (string src_path2 in array)
                {
                    // Keeps the part after dest_path and one separator. For dest_path "a/b" and
                    // entry "a/b/c.txt" this gives "c.txt". It relies on each listed entry
                    // starting with the normalized dest_path.
                    string file_name = src_path2.Substring(dest_path.Length + 1);
                    string dest_path2 = PathUtil.CombineNormalized(src_path, file_name);
                    FileOperations.CopyFile(src_path2, dest_path2);
                }
            }
            string[] array3 = FileSystemHelper.GetDirectories(dest_path);
            bool flag3 = array3 != null && array3.Length > 0;
            if (flag3)
            {
                foreach (string directory in array3)
                {
                    // Same relative-name step as for files. The recursive call gets the full
                    // listed directory as its new dest_path, which it normalizes again at its
                    // start.
                    string src_path3 = directory.Substring(dest_path.Length + 1);
                    string src_path4 = PathUtil.CombineNormalized(src_path, src_path3);
                    // Creating the target first gives the recursive call a directory to copy files
                    // into. The CreateDirectory result is ignored.
                    bool flag4 = !FileSystemHelper.DirectoryExists(src_path4);
                    if (flag4)
                    {
                        FileSystemHelper.CreateDirectory(src_path4);
                    }
                    FileSystemHelper.CopyDirectory(directory, src_path4);
                }
            }
            return true;
        }

        /// <summary>
        /// Deletes the files directly under path. With isReserveFolder true it also recurses into
        /// every subdirectory and deletes their files; with false, subdirectories and their
        /// contents are left untouched. No directory is ever removed, and the result is always
        /// true.
        /// </summary>
        public static bool ClearDirectory(string path, bool isReserveFolder)
        {
            path = PathUtil.NormalizeForward(path);
            string[] array = FileSystemHelper.GetFiles(path);
            bool flag = array != null && array.Length > 0;
            if (flag)
            {
                foreach (string path2 in array)
                {
                    FileOperations.DeleteFile(path2);
                }
            }
            bool flag3 = isReserveFolder;
            if (flag3)
            {
                string[] array3 = FileSystemHelper.GetDirectories(path);
                bool flag4 = array3 != null && array3.Length > 0;
                if (flag4)
                {
                    foreach (string path3 in array3)
                    {
                        FileSystemHelper.ClearDirectory(path3, true);
                    }
                }
            }
            return true;
        }
    }
}
