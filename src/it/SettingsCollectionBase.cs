using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using FileTransactions;
using Packages;
using WebDeployment.Store;

namespace it
{
    /// <summary>
    /// A keyed list of an application's stored settings kept in one XML file of its store folder:
    /// read from the file on first use, written back by Commit when it changed, and put back as
    /// it was (file and list) by Rollback.
    /// </summary>
    internal abstract class SettingsCollectionBase<T> : FileTransaction, IEnumerable<T> where T : class
    {
        private readonly ParameterStore _store;
        private readonly string _file;
        private List<T> _items;
        private bool _changed;
        private byte[] _previousContent;
        private bool _written;

        protected SettingsCollectionBase(ParameterStore store, string directory, string fileName)
            : base(directory)
        {
            _store = store;
            _file = Path.Combine(directory, fileName);
        }

        /// <summary>
        /// Reads the items of the file, the navigator on its document.
        /// </summary>
        protected abstract void LoadFromFile(XPathNavigator navigator, string path);

        /// <summary>
        /// Writes the items into the (empty) document.
        /// </summary>
        protected abstract void LoadDocument(XmlDocument document, ParameterStore store);

        protected virtual string GetKey(T item)
        {
            return ((IPackageInfo)item).ProviderName;
        }

        private List<T> Items
        {
            get
            {
                if (_items == null)
                {
                    _items = new List<T>();
                    if (File.Exists(_file))
                    {
                        XmlDocument document = new XmlDocument();
                        document.XmlResolver = null;
                        document.Load(_file);
                        LoadFromFile(document.CreateNavigator(), _file);
                    }
                    _changed = false;
                }
                return _items;
            }
        }

        private int IndexOf(string name)
        {
            List<T> items = Items;
            for (int i = 0; i < items.Count; i++)
            {
                if (string.Equals(GetKey(items[i]), name, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        public void Add(T item)
        {
            Items.Add(item);
            _changed = true;
        }

        /// <summary>
        /// Puts the item in the place of the one with its name (added when there is none).
        /// </summary>
        public void Replace(T item)
        {
            int index = IndexOf(GetKey(item));
            if (index < 0)
            {
                Items.Add(item);
            }
            else
            {
                Items[index] = item;
            }
            _changed = true;
        }

        public bool Remove(T item)
        {
            int index = IndexOf(GetKey(item));
            if (index < 0)
            {
                return false;
            }
            Items.RemoveAt(index);
            _changed = true;
            return true;
        }

        public bool Contains(string name)
        {
            return IndexOf(name) >= 0;
        }

        public bool TryGetValue(string name, ref T value)
        {
            int index = IndexOf(name);
            if (index < 0)
            {
                return false;
            }
            value = Items[index];
            return true;
        }

        public T this[string name]
        {
            get
            {
                T value = null;
                TryGetValue(name, ref value);
                return value;
            }
        }

        /// <summary>
        /// Marks the list changed, for items changed in place.
        /// </summary>
        protected void SetChanged()
        {
            _changed = true;
        }

        internal override void Commit()
        {
            if (_items == null || !_changed)
            {
                return;
            }
            if (!_written)
            {
                _previousContent = File.Exists(_file) ? File.ReadAllBytes(_file) : null;
            }
            XmlDocument document = new XmlDocument();
            LoadDocument(document, _store);
            System.IO.Directory.CreateDirectory(FilePath);
            document.Save(_file);
            _written = true;
            _changed = false;
        }

        internal override void Rollback()
        {
            if (_written)
            {
                if (_previousContent == null)
                {
                    File.Delete(_file);
                }
                else
                {
                    File.WriteAllBytes(_file, _previousContent);
                }
                _written = false;
            }
            _items = null;
            _changed = false;
        }

        /// <summary>
        /// True while the list holds changes that Commit has not written.
        /// </summary>
        public override bool IsCommitted
        {
            get { return _changed; }
            internal set { _changed = value; }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
