/*
 * Answers IFileChecker with File.Exists on the local disk, so directories report false.
 */
namespace LocalFileSystem
{
    using Files;
    using System.IO;

    internal class LocalFileChecker : IFileChecker
    {
        public bool Exists(string path)
        {
            if (!File.Exists(path))
            {
                return false;
            }
            return true;
        }
    }
}
