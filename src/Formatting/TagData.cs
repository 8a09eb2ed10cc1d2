using System;
using Options.Flags;

namespace Formatting
{
    /// <summary>
    /// A parameter's tags: the text as written (names separated by commas, such as "Hidden,
    /// NoStore") and the flags of the names OptionFlags knows. Names it does not know stay in the
    /// text only.
    /// </summary>
    internal class TagData
    {
        private readonly string _tags;
        private OptionFlags _tag;

        internal TagData(string tags)
        {
            _tags = tags ?? string.Empty;
            foreach (string name in _tags.Split(','))
            {
                OptionFlags flag;
                if (name.Trim().Length > 0 && Enum.TryParse(name.Trim(), true, out flag))
                {
                    _tag |= flag;
                }
            }
        }

        internal string Tags
        {
            get { return _tags; }
        }

        internal OptionFlags Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        /// <summary>
        /// The friendly name the tags give a parameter that has none; tags carry no texts, so
        /// null.
        /// </summary>
        internal string FriendlyName
        {
            get { return null; }
        }

        /// <summary>
        /// The description the tags give a parameter that has none; tags carry no texts, so null.
        /// </summary>
        internal string Description
        {
            get { return null; }
        }

        /// <summary>
        /// Tags are equal when their texts are, without regard to case.
        /// </summary>
        public override bool Equals(object obj)
        {
            TagData other = obj as TagData;
            return other != null && string.Equals(_tags, other._tags, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(_tags);
        }
    }
}
