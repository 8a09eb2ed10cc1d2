using System;
using System.Collections.Generic;
using App.Paths;
using vr;

namespace Deployment.Connections2
{
    /// <summary>
    /// The files connection-string discovery read, each with the part of the discovery it feeds,
    /// so that a change to one of them says what to discover again.
    /// </summary>
    internal class TaskQueue
    {
        private readonly List<PathEntry> _entries = new List<PathEntry>();

        internal void Add(PathEntry entry)
        {
            lock (_entries)
            {
                _entries.Add(entry);
            }
        }

        internal bool TryMatchFile(string path, out DeployOptions flags)
        {
            lock (_entries)
            {
                foreach (PathEntry entry in _entries)
                {
                    if (!string.IsNullOrEmpty(entry.Path) && Paths2.PathHelper.PathsEqual(entry.Path, path))
                    {
                        flags = entry.PathReference;
                        return true;
                    }
                }
            }
            flags = DeployOptions.None;
            return false;
        }

        /// <summary>
        /// True when the path is a folder that holds one of the files.
        /// </summary>
        internal bool IsTrackedDirectory(string path)
        {
            string folder = path.Replace('\\', '/').TrimEnd('/') + "/";
            lock (_entries)
            {
                foreach (PathEntry entry in _entries)
                {
                    if (!string.IsNullOrEmpty(entry.Path) && entry.Path.Replace('\\', '/').StartsWith(folder, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
