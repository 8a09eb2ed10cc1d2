// Stand-in for the IIS 6 metabase, which this machine lacks: its keys and their properties kept in
// one XML file, by default %WINDIR%\system32\inetsrv\MetaBase.xml:
//
//   <metabase>
//     <key path="/LM/W3SVC/1/ROOT">
//       <property id="3001" ut="2" attr="1" dt="2" data="/srv/www"/>
//     </key>
//   </metabase>
//
// A property is in the form the program's metabase property (App.Attributes.SyncAttribute) reads
// and writes: id, user type, attribute flags, data type (1 DWORD, 2 string, 3 binary, 4 expandable
// string, 5 multi-string) and data. Key paths match without regard to case; a key holds the keys
// whose paths lie below it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.XPath;

namespace Metabase
{
    public class MetabaseStore
    {
        private readonly string _path;
        private readonly XmlDocument _document = new XmlDocument();

        public MetabaseStore() : this(Environment.ExpandEnvironmentVariables(@"%WINDIR%\system32\inetsrv\MetaBase.xml"))
        {
        }

        public MetabaseStore(string path)
        {
            _path = path;
            if (File.Exists(path))
            {
                _document.Load(path);
            }
            else
            {
                _document.AppendChild(_document.CreateElement("metabase"));
            }
        }

        /// <summary>
        /// A key path as the file holds it: rooted at /, without a trailing /.
        /// </summary>
        public static string Normalize(string keyPath)
        {
            return "/" + keyPath.Trim('/');
        }

        public bool KeyExists(string keyPath)
        {
            string path = Normalize(keyPath);
            foreach (XmlElement key in Keys())
            {
                string other = key.GetAttribute("path");
                if (Same(other, path) || IsBelow(other, path))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The names of the keys right below the key, in the order the file first names them.
        /// </summary>
        public IList<string> GetSubKeyNames(string keyPath)
        {
            string path = Normalize(keyPath);
            List<string> names = new List<string>();
            foreach (XmlElement key in Keys())
            {
                string other = key.GetAttribute("path");
                if (IsBelow(other, path))
                {
                    string name = other.Substring(path.TrimEnd('/').Length + 1).Split('/')[0];
                    if (!names.Exists(n => Same(n, name)))
                    {
                        names.Add(name);
                    }
                }
            }
            return names;
        }

        /// <summary>
        /// The properties set on the key itself, each as its property element.
        /// </summary>
        public IList<XPathNavigator> GetProperties(string keyPath)
        {
            List<XPathNavigator> properties = new List<XPathNavigator>();
            XmlElement key = FindKey(Normalize(keyPath));
            if (key != null)
            {
                foreach (XmlElement property in key.SelectNodes("property"))
                {
                    properties.Add(property.CreateNavigator());
                }
            }
            return properties;
        }

        public void CreateKey(string keyPath)
        {
            GetOrCreateKey(Normalize(keyPath));
        }

        /// <summary>
        /// Deletes the key with the keys below it.
        /// </summary>
        public void DeleteKey(string keyPath)
        {
            string path = Normalize(keyPath);
            foreach (XmlElement key in Keys())
            {
                string other = key.GetAttribute("path");
                if (Same(other, path) || IsBelow(other, path))
                {
                    key.ParentNode.RemoveChild(key);
                }
            }
        }

        public void SetProperty(string keyPath, uint id, uint userType, uint attributes, uint dataType, string data)
        {
            XmlElement key = GetOrCreateKey(Normalize(keyPath));
            XmlElement property = FindProperty(key, id);
            if (property == null)
            {
                property = _document.CreateElement("property");
                key.AppendChild(property);
            }
            property.SetAttribute("id", id.ToString(CultureInfo.InvariantCulture));
            property.SetAttribute("ut", userType.ToString(CultureInfo.InvariantCulture));
            property.SetAttribute("attr", attributes.ToString(CultureInfo.InvariantCulture));
            property.SetAttribute("dt", dataType.ToString(CultureInfo.InvariantCulture));
            property.SetAttribute("data", data);
        }

        public void DeleteProperty(string keyPath, uint id)
        {
            XmlElement key = FindKey(Normalize(keyPath));
            XmlElement property = key == null ? null : FindProperty(key, id);
            if (property != null)
            {
                key.RemoveChild(property);
            }
        }

        public void Save()
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(_path));
            Directory.CreateDirectory(folder);
            _document.Save(_path);
        }

        private List<XmlElement> Keys()
        {
            List<XmlElement> keys = new List<XmlElement>();
            foreach (XmlElement key in _document.DocumentElement.SelectNodes("key"))
            {
                keys.Add(key);
            }
            return keys;
        }

        private XmlElement FindKey(string path)
        {
            return Keys().Find(key => Same(key.GetAttribute("path"), path));
        }

        private XmlElement GetOrCreateKey(string path)
        {
            XmlElement key = FindKey(path);
            if (key == null)
            {
                key = _document.CreateElement("key");
                key.SetAttribute("path", path);
                _document.DocumentElement.AppendChild(key);
            }
            return key;
        }

        private static XmlElement FindProperty(XmlElement key, uint id)
        {
            return (XmlElement)key.SelectSingleNode("property[@id='" + id.ToString(CultureInfo.InvariantCulture) + "']");
        }

        private static bool Same(string left, string right)
        {
            return string.Equals(left.TrimEnd('/'), right.TrimEnd('/'), StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsBelow(string path, string parent)
        {
            string prefix = parent.TrimEnd('/') + "/";
            return path.Length > prefix.Length && path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
        }
    }
}
