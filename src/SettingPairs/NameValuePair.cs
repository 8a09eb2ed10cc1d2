/*
 * Read-only name/value string pair. Nothing checks the two values, so either may be null.
 */
namespace SettingPairs
{
    internal class NameValuePair
    {
        private string _name;
        private string _value;
 
        internal NameValuePair (string name, string value)
        {
            _name = name;
            _value = value;
        }

        internal string Name
        {
            get
            {
                return _name;
            }
        }

        internal string Value
        {
            get
            {
                return _value;
            }
        }
    }

}
