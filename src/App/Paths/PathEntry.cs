/*
 * Pairs a path string with its DeployOptions reference; both are set once in the constructor and
 * only read afterwards.
 */
using vr;

namespace App.Paths
{
    internal class PathEntry
    {
        private DeployOptions _pathReference;
        private string _path;

        internal PathEntry(string path, DeployOptions pathReference)
        {
            _pathReference = pathReference;
            _path = path;
        }

        internal string Path
        {
            get { return _path; }
        }

        internal DeployOptions PathReference
        {
            get { return _pathReference; }
        }
    }
}
