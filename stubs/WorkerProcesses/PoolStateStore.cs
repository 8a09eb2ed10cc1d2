// Stand-in for the web server's worker processes (the running application pools): each pool's
// state, started or stopped, and how often it was recycled, kept in appPoolState.xml beside
// applicationHost.config:
//   <appPools><pool name="DefaultAppPool" state="Started" recycles="2"/></appPools>
// A pool the file does not name is started and was never recycled.
using System;
using System.IO;
using System.Xml;

namespace WorkerProcesses
{
    public class PoolStateStore
    {
        public const string FileName = "appPoolState.xml";

        private readonly string _file;
        private readonly XmlDocument _document = new XmlDocument();

        /// <summary>
        /// The store of the pools whose configuration is the given applicationHost.config.
        /// </summary>
        public PoolStateStore(string applicationHostConfigPath)
        {
            _file = Path.Combine(Path.GetDirectoryName(applicationHostConfigPath.Replace('\\', Path.DirectorySeparatorChar)), FileName);
            if (File.Exists(_file))
            {
                _document.Load(_file);
            }
            else
            {
                _document.AppendChild(_document.CreateElement("appPools"));
            }
        }

        public bool IsStarted(string poolName)
        {
            XmlElement pool = Find(poolName);
            return pool == null || !string.Equals(pool.GetAttribute("state"), "Stopped", StringComparison.OrdinalIgnoreCase);
        }

        public int GetRecycleCount(string poolName)
        {
            XmlElement pool = Find(poolName);
            return pool == null || !pool.HasAttribute("recycles") ? 0 : int.Parse(pool.GetAttribute("recycles"));
        }

        /// <summary>
        /// Recycles a started pool: its worker process is replaced, which the count records. A
        /// stopped pool has no worker process to replace.
        /// </summary>
        public void Recycle(string poolName)
        {
            if (!IsStarted(poolName))
            {
                throw new InvalidOperationException(poolName);
            }
            int count = GetRecycleCount(poolName) + 1;
            Ensure(poolName).SetAttribute("recycles", count.ToString());
            _document.Save(_file);
        }

        private XmlElement Find(string poolName)
        {
            foreach (XmlElement pool in _document.DocumentElement.GetElementsByTagName("pool"))
            {
                if (string.Equals(pool.GetAttribute("name"), poolName, StringComparison.OrdinalIgnoreCase))
                {
                    return pool;
                }
            }
            return null;
        }

        private XmlElement Ensure(string poolName)
        {
            XmlElement pool = Find(poolName);
            if (pool == null)
            {
                pool = _document.CreateElement("pool");
                pool.SetAttribute("name", poolName);
                pool.SetAttribute("state", "Started");
                _document.DocumentElement.AppendChild(pool);
            }
            return pool;
        }
    }
}
