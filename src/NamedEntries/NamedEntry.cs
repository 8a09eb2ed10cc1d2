/*
 * An immutable pairing of an IOrdered value with a text label. Both are set once by the
 * constructor and only read afterwards.
 */
using System.Globalization;
using Ordering;

namespace NamedEntries
{
    internal class NamedEntry
    {
        private IOrdered _value;
        private string _label;

        public NamedEntry(IOrdered value, string label)
        {
            Value = value;
            Label = label;
        }

        public IOrdered Value
        {
            get { return _value; }
            private set { _value = value; }
        }

        public string Label
        {
            get { return _label; }
            private set { _label = value; }
        }

        public override string ToString()
        {
            // Renders as [label: value], using the value's own ToString. A null label or value
            // prints as empty text.
            return string.Format(CultureInfo.CurrentCulture, "[{0}: {1}]", Label, Value);
        }
    }
}
