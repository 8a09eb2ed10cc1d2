/*
 * Declares a single test of whether a path exists, returning true or false.
 */
namespace Files {
    internal interface IFileChecker {
        bool Exists(string path);
    }
}
