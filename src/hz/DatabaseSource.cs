using System;
using System.Xml.XPath;
using Model.KindCodes;

namespace hz
{
    /// <summary>
    /// Where one part of a database's connection string comes from: the parameter it names, read
    /// from the files that FilePattern matches through Match (an XPath or a regular expression,
    /// as Kind says), with the template it fills; Value is the value found.
    /// </summary>
    internal class DatabaseSource
    {
        private readonly string _name;
        private readonly string _match;
        private readonly string _template;
        private readonly ValueKind _kind;
        private readonly string _filePattern;
        private string _value;

        /// <summary>
        /// A &lt;source&gt; element of discovery.xml: name, match, template, kind (XPath or Regex),
        /// scope (the file pattern) and defaultValue.
        /// </summary>
        internal DatabaseSource(XPathNavigator source)
            : this(source.GetAttribute("name", string.Empty), source.GetAttribute("match", string.Empty),
                   source.GetAttribute("template", string.Empty),
                   string.Equals(source.GetAttribute("kind", string.Empty), "Regex", StringComparison.OrdinalIgnoreCase) ? ValueKind.Regex : ValueKind.XPath,
                   true, source.GetAttribute("scope", string.Empty))
        {
            _value = source.GetAttribute("defaultValue", string.Empty);
        }

        internal DatabaseSource(string name, string match, string template, ValueKind kind, bool unresolved, string filePattern)
        {
            _name = name;
            _match = match;
            _template = template;
            _kind = kind;
            _filePattern = filePattern;
        }

        internal string Name
        {
            get { return _name; }
        }

        internal string Match
        {
            get { return _match; }
        }

        internal string Template
        {
            get { return _template; }
        }

        internal ValueKind Kind
        {
            get { return _kind; }
        }

        internal string FilePattern
        {
            get { return _filePattern; }
        }

        internal string Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }
}
