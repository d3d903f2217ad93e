using System;
using System.IO;
using System.Text;
using App.Logging2;

namespace Logging2
{
	/// <summary>
	/// The file stream trace.
	/// </summary>
	public class LogWriter : ILogWriter, System.IDisposable
	{
        /// <summary>
        /// the file name.
        /// </summary>
        protected string logFileName;

        /// <summary>
        /// The file stream writer.
        /// </summary>
        protected StreamWriter writer;

        /// <summary>
        /// Ensure not recursive.
        /// </summary>
        protected bool isWriting;

        /// <summary>
        /// The data path.
        /// </summary>
        protected string logDirectory;

        /// <summary>
        /// Initializes a new instance of the <see cref="LogWriter"/> class.
        /// </summary>
        public LogWriter()
        {
            logFileName = "TRACE.txt";
            logDirectory = string.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LogWriter"/> class.
        /// </summary>
        public LogWriter(string thePath)
        {
            logFileName = "TRACE.txt";
            logDirectory = string.Empty;
            logDirectory = thePath;
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="LogWriter"/> class.
        /// </summary>
        ~LogWriter()
        {
        }

        /// <summary>
        /// Gets the path.
        /// </summary>
        /// 
        /// <returns>
        /// The path.
        /// </returns>
        public string GetLogDirectory()
        {
            return logDirectory;
        }

        /// <summary>
        /// Sets the path.
        /// </summary>
        /// 
        /// <param name="thePath">The path.</param>
        public void SetLogDirectory(string thePath)
        {
            logDirectory = thePath;
        }

        /// <summary>
        /// Write the object.
        /// </summary>
        /// 
        /// <param name="theObject">The object.</param>
        public void Write(object theObject)
        {
            // The flag stops a write that is triggered while this one is still running from
            // re-entering and writing twice.
            if (isWriting)
                return;

            isWriting = true;
            try
            {
            if (writer == null)
            {
                // The file is opened lazily on the first write and kept open; with an empty
                // directory the name resolves against the current working directory. If the open
                // throws, the flag is still cleared so later writes try again.
                Stream f = File.Open(Path.Combine(logDirectory, logFileName), FileMode.Append, FileAccess.Write, FileShare.Read);
                if (f != null)
                    writer = new StreamWriter(f, Encoding.UTF8, 1024) { AutoFlush = true };
            }

            if(writer!=null)
               writer.WriteLine("[{0}] {1}", DateTime.Now, theObject);
            }
            finally
            {
                isWriting = false;
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        public void Dispose()
        {
            if (writer != null)
            {
                writer.Dispose();
                // Clearing the writer means the next write reopens the file in append mode rather
                // than using a disposed writer.
                writer = null;
            }
        }

        #endregion
    }
}
