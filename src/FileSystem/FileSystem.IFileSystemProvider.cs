/*
 * Returns the FileEntry that an implementation builds for a given path.
 */
namespace FileSystem {
    internal interface IFileSystemProvider {
        FileMetadata.FileEntry GetFileSystemContext(string path);
    }
}
