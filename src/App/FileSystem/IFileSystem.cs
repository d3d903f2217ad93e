using System;
using System.IO;

namespace App.FileSystem
{
    /// <summary>
    /// A file-system handler that ResourceRegistry resolves a scheme to; failures give null or false.
    /// </summary>
    public interface IFileSystem : IDisposable
    {
        Stream OpenRead(string path);

        Stream OpenWrite(string path);

        Stream OpenAppend(string path);

        bool DeleteFile(string path);

        bool FileExists(string path);

        bool CopyFile(string src_path, string dest_path);

        string[] GetFiles(string path);

        string[] GetDirectories(string path);

        bool CreateDirectory(string path);

        bool DeleteDirectory(string path);

        bool DirectoryExists(string path);
    }
}
