/*
 * Routes file operations to the handlers that ResourceRegistry.Instance.FindHandlersForUri returns
 * for a path, and tries them in list order until one succeeds. Each method logs and fails when no
 * handler list comes back. It skips null entries and returns the first stream or true result. It
 * returns null or false when every handler fails or the list is empty. CopyFile builds on OpenRead
 * and OpenWrite and copies the data in chunks of at most BufferSize bytes.
 */
using System;
using System.IO;
using App.Logging2;

namespace App.FileSystem
{
    /// <summary>
    /// Holds no state; every method looks up the handlers again on each call.
    /// </summary>
    public static class FileOperations
    {
        /// <summary>
        /// Returns the first stream any handler opens; the caller owns and must dispose it.
        /// </summary>
        public static Stream OpenRead(string path)
        {
            // Only a null list is logged; an empty list skips the loop and ends in the null result
            // without a log line.
            var list = ResourceRegistry.Instance.FindHandlersForUri(path);
            bool flag = list == null;
            Stream result;
            if (flag)
            {
                LogSinkRegistry.WriteFormatToDefault("OpenRead: Could not get provider(path:{0}).", new object[]
                {
                    path
                });
                result = null;
            }
            else
            {
                // Order matters: the first handler whose OpenRead gives a non-null stream wins,
                // and later handlers are not asked.
                for (int i = 0; i < list.Count; i++)
                {
                    IFileSystem fileSystem = list[i];
                    bool flag2 = fileSystem != null;
                    if (flag2)
                    {
                        // A null stream from one handler only moves on to the next; exceptions a
                        // handler throws are not caught here.
                        var stream = fileSystem.OpenRead(path);
                        bool flag3 = stream != null;
                        if (flag3)
                        {
                            return stream;
                        }
                    }
                }
                // Reached when the list is empty or every handler returned null.
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Uses the same lookup and first-success order as OpenRead; the returned stream belongs to
        /// the caller, who must dispose it.
        /// </summary>
        public static Stream OpenWrite(string path)
        {
            var list = ResourceRegistry.Instance.FindHandlersForUri(path);
            bool flag = list == null;
            Stream result;
            if (flag)
            {
                LogSinkRegistry.WriteFormatToDefault("OpenWrite: Could not get provider(path:{0}).", new object[]
                {
                    path
                });
                result = null;
            }
            else
            {
                for (int i = 0; i < list.Count; i++)
                {
                    IFileSystem fileSystem = list[i];
                    bool flag2 = fileSystem != null;
                    if (flag2)
                    {
                        Stream stream = fileSystem.OpenWrite(path);
                        bool flag3 = stream != null;
                        if (flag3)
                        {
                            return stream;
                        }
                    }
                }
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Works like OpenRead but calls each handler's OpenAppend; the caller owns and disposes
        /// the returned stream.
        /// </summary>
        public static Stream OpenAppend(string path)
        {
            var list = ResourceRegistry.Instance.FindHandlersForUri(path);
            bool flag = list == null;
            Stream result;
            if (flag)
            {
                LogSinkRegistry.WriteFormatToDefault("OpenAppend: Could not get provider(path:{0}).", new object[]
                {
                    path
                });
                result = null;
            }
            else
            {
                for (int i = 0; i < list.Count; i++)
                {
                    IFileSystem fileSystem = list[i];
                    bool flag2 = fileSystem != null;
                    if (flag2)
                    {
                        var stream = fileSystem.OpenAppend(path);
                        bool flag3 = stream != null;
                        if (flag3)
                        {
                            return stream;
                        }
                    }
                }
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Reports true when any one handler deletes the file.
        /// </summary>
        public static bool DeleteFile(string path)
        {
            var list = ResourceRegistry.Instance.FindHandlersForUri(path);
            bool flag = list == null;
            bool result;
            if (flag)
            {
                LogSinkRegistry.WriteFormatToDefault("DeleteFile: Could not get provider(path:{0}).", new object[]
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
                        // A false result only moves on to the next handler, so at most the first
                        // handler that succeeds deletes the file.
                        bool flag3 = fileSystem.DeleteFile(path);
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
        /// Returns true as soon as one handler reports the file, and false when no handler does or
        /// no handler list is found.
        /// </summary>
        public static bool FileExists(string path)
        {
            var list = ResourceRegistry.Instance.FindHandlersForUri(path);
            bool flag = list == null;
            bool result;
            if (flag)
            {
                LogSinkRegistry.WriteFormatToDefault("FileExists: Could not get provider(path:{0}).", new object[]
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
                        bool flag3 = fileSystem.FileExists(path);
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
        /// Opens the source before the destination, so a missing source leaves the destination
        /// untouched.
        /// </summary>
        public static bool CopyFile(string src_path, string dest_path)
        {
            // Source and destination are looked up separately, so different handlers may serve
            // them.
            var stream2 = FileOperations.OpenRead(src_path);
            bool flag = stream2 == null;
            bool result;
            if (flag)
            {
                LogSinkRegistry.WriteFormatToDefault("CopyFile: Could not copy source path(path:{0}).", new object[]
                {
                    src_path
                });
                result = false;
            }
            else
            {
                var stream = FileOperations.OpenWrite(dest_path);
                bool flag2 = stream == null;
                if (flag2)
                {
                    // The source must be closed here because this branch returns without reaching
                    // the disposes after the copy loop.
                    stream2.Dispose();
                    LogSinkRegistry.WriteFormatToDefault("CopyFile: Could not copy dest path(path:{0}).", new object[]
                    {
                        dest_path
                    });
                    result = false;
                }
                else
                {
                    // The buffer is the smaller of the file length and 512 KiB, e.g. a 1000-byte
                    // file gets a 1000-byte buffer.
                    long length = stream2.Length;
                    // The cast cannot overflow because the minimum never exceeds BufferSize. An
                    // empty source gives a zero-length buffer, the loop does not run, and the
                    // result is still true.
                    int num = (int)Math.Min(length, (long)BufferSize);
                    byte[] array = new byte[num];
                    long num2 = 0L;
                    // A read of zero or less ends the loop early so a stream shorter than its
                    // reported length cannot loop forever.
                    while (num2 < length)
                    {
                        int count = stream2.Read(array, 0, num);
                        if (count <= 0)
                        {
                            break;
                        }
                        stream.Write(array, 0, count);
                        // Progress counts the bytes actually read, so short reads just take more
                        // passes. For example, 1,200,000 bytes need at least three reads of up to
                        // 524288 bytes.
                        num2 += (long)count;
                    }
                    stream2.Dispose();
                    stream.Dispose();
                    // True only means the loop ended, either after length bytes or at the first
                    // empty read, so a source that delivers less than its reported length still
                    // gives true.
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Used only by CopyFile as the upper bound of its buffer.
        /// </summary>
        private const int BufferSize = 524288;
    }
}
