/*
 * Implements Handler by passing directory listing and existence checks straight to
 * System.IO.Directory, with nothing added.
 */
using System.IO;
using IO.DirectoryQuery;

namespace FileSystem3
{
    internal class FileSystemAdapter : Handler
    {
        public string[] GetDirectories(string path)
        {
            return Directory.GetDirectories(path);
        }
        public bool Exists(string path)
        {
            return Directory.Exists(path);
        }
    }
}
