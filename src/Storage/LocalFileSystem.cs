using System;
using System.IO;
using App.FileSystem;
using App.Logging2;

namespace Storage
{
    /// <summary>
    /// The file system on the local disk.
    /// </summary>
    public class LocalFileSystem : IFileSystem, IDisposable
    {
        /// <summary>
        /// Opens the read stream.
        /// </summary>
        /// 
        /// <param name="thePath">The file path.</param>
        /// 
        /// <returns>
        /// The opened stream or null.
        /// </returns>
        public Stream OpenRead(string thePath)
        {
            // Every member of this class catches all exceptions, logs message and stack trace, and
            // returns null or false, so callers must check the result instead of expecting an
            // exception.
            try
            {
                return File.Open(thePath, FileMode.Open, FileAccess.Read);
            }
            catch (Exception e)
            {
                LogSinkRegistry.WriteFormatToDefault(db.StringTable.pae(132), new object[] { e.Message, e.StackTrace });
            }
            return null;
        }

        /// <summary>
        /// Opens the write stream.
        /// </summary>
        /// 
        /// <param name="thePath">The file path.</param>
        /// 
        /// <returns>
        /// The opened stream or null.
        /// </returns>
        public Stream OpenWrite(string thePath)
        {
            try
            {
                // Create truncates an existing file to zero length before writing.
                return File.Open(thePath, FileMode.Create, FileAccess.Write);
            }
            catch (Exception e)
            {
                LogSinkRegistry.WriteFormatToDefault(db.StringTable.pae(168), new object[] { e.Message, e.StackTrace });
            }
            return null;
        }

        /// <summary>
        /// Opens the append stream.
        /// </summary>
        /// 
        /// <param name="thePath">The file path.</param>
        /// 
        /// <returns>
        /// The opened stream or null.
        /// </returns>
        public Stream OpenAppend(string thePath)
        {
            try
            {
                // Append opens or creates the file and positions at the end; read sharing lets
                // other readers open the file while it is being written.
                return File.Open(thePath, FileMode.Append, FileAccess.Write, FileShare.Read);
            }
            catch (Exception e)
            {
                LogSinkRegistry.WriteFormatToDefault(db.StringTable.pae(204), new object[] { e.Message, e.StackTrace });
            }
            return null;
        }

        /// <summary>
        /// Deletes the file.
        /// </summary>
        /// 
        /// <param name="thePath">The file path.</param>
        /// 
        /// <returns>
        /// true if it succeeds, false if it fails.
        /// </returns>
        public bool DeleteFile(string thePath)
        {
            try
            {
                // Deleting a file that does not exist does not throw, so this returns true in that
                // case too.
                File.Delete(thePath);
                return true;
            }
            catch (Exception e)
            {
                LogSinkRegistry.WriteFormatToDefault(db.StringTable.pae(240), new object[] { e.Message, e.StackTrace });
            }
            return false;
        }

        /// <summary>
        /// Query if the file exists.
        /// </summary>
        /// 
        /// <param name="thePath">The file path.</param>
        /// 
        /// <returns>
        /// true if it exists, false if not.
        /// </returns>
        public bool FileExists(string thePath)
        {
            try
            {
                return File.Exists(thePath);
            }
            catch (Exception e)
            {
                LogSinkRegistry.WriteFormatToDefault(db.StringTable.pae(276), new object[] { e.Message, e.StackTrace });
            }
            return false;
        }

        /// <summary>
        /// Copies the file.
        /// </summary>
        /// 
        /// <param name="theSource">The source path.</param>
        /// <param name="theTarget">The target path.</param>
        /// 
        /// <returns>
        /// true if it succeeds, false if it fails.
        /// </returns>
        public bool CopyFile(string theSource, string theTarget)
        {
            try
            {
                // The copy does not overwrite; an existing target throws and the method returns
                // false.
                File.Copy(theSource, theTarget);
                return true;
            }
            catch (Exception e)
            {
                LogSinkRegistry.WriteFormatToDefault(db.StringTable.pae(312), new object[] { e.Message, e.StackTrace });
            }
            return false;
        }

        /// <summary>
        /// Gets the files in the directory.
        /// </summary>
        /// 
        /// <param name="thePath">The directory path.</param>
        /// 
        /// <returns>
        /// The files or null.
        /// </returns>
        public string[] GetFiles(string thePath)
        {
            try
            {
                // Only the top level is listed; files in sub-directories are not included.
                return Directory.GetFiles(thePath);
            }
            catch (Exception e)
            {
                LogSinkRegistry.WriteFormatToDefault(db.StringTable.pae(348), new object[] { e.Message, e.StackTrace });
            }
            return null;
        }

        /// <summary>
        /// Gets the sub directories of the directory.
        /// </summary>
        /// 
        /// <param name="thePath">The directory path.</param>
        /// 
        /// <returns>
        /// The directories or null.
        /// </returns>
        public string[] GetDirectories(string thePath)
        {
            try
            {
                return Directory.GetDirectories(thePath);
            }
            catch (Exception e)
            {
                LogSinkRegistry.WriteFormatToDefault(db.StringTable.pae(384), new object[] { e.Message, e.StackTrace });
            }
            return null;
        }

        /// <summary>
        /// Creates the directory.
        /// </summary>
        /// 
        /// <param name="thePath">The directory path.</param>
        /// 
        /// <returns>
        /// true if it succeeds, false if it fails.
        /// </returns>
        public bool CreateDirectory(string thePath)
        {
            try
            {
                // Creating a directory that already exists succeeds, and missing parent folders
                // are created as well.
                Directory.CreateDirectory(thePath);
                return true;
            }
            catch (Exception e)
            {
                LogSinkRegistry.WriteFormatToDefault(db.StringTable.pae(420), new object[] { e.Message, e.StackTrace });
            }
            return false;
        }

        /// <summary>
        /// Deletes the directory and all its content.
        /// </summary>
        /// 
        /// <param name="thePath">The directory path.</param>
        /// 
        /// <returns>
        /// true if it succeeds, false if it fails.
        /// </returns>
        public bool DeleteDirectory(string thePath)
        {
            try
            {
                // The recursive flag removes all files and sub-directories; without it a non-empty
                // directory would throw.
                Directory.Delete(thePath, true);
                return true;
            }
            catch (Exception e)
            {
                LogSinkRegistry.WriteFormatToDefault(db.StringTable.pae(456), new object[] { e.Message, e.StackTrace });
            }
            return false;
        }

        /// <summary>
        /// Query if the directory exists.
        /// </summary>
        /// 
        /// <param name="thePath">The directory path.</param>
        /// 
        /// <returns>
        /// true if it exists, false if not.
        /// </returns>
        public bool DirectoryExists(string thePath)
        {
            try
            {
                return Directory.Exists(thePath);
            }
            catch (Exception e)
            {
                LogSinkRegistry.WriteFormatToDefault(db.StringTable.pae(492), new object[] { e.Message, e.StackTrace });
            }
            return false;
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        public void Dispose()
        {
        }
    }
}
