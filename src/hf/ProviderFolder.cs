using System.IO;

namespace hf
{
    /// <summary>
    /// A folder on disk: its path, its name and its attributes, read like those of a file.
    /// </summary>
    internal class ProviderFolder : FileSystem2.FileEntry
    {
        public ProviderFolder(string path)
            : base(path)
        {
        }

        /// <summary>
        /// The folder's own name, the last part of its path.
        /// </summary>
        public override string Label
        {
            get
            {
                string path = FilePath.TrimEnd('\\', '/');
                return path.Substring(path.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
            }
        }

        /// <summary>
        /// Checks that the folder is there; a missing folder throws DirectoryNotFoundException.
        /// </summary>
        public void Open()
        {
            if (!kr.DirectoryAccess.Exists(FilePath))
            {
                throw new DirectoryNotFoundException(FilePath);
            }
        }
    }
}
