/*
 * Holds a rule's match text and its ValueKind. Name reads and writes the match text and Filter
 * reads and writes the kind, and both can be changed after construction. The key constants name
 * the type, source and match entries.
 */
using Model.KindCodes;

namespace Rules
{
    /// <summary>
    /// Root class for rule objects that have a name and a filter value.
    /// </summary>
    internal class MatchRuleBase
    {
        internal const string TypeKey = "type";
        internal const string SourceKey = "source";
        protected const string MatchKey = "match";

        private string  m_match;

        private ValueKind m_source;

        // Create a new rule.
        protected MatchRuleBase(string match, ValueKind source)
        {
            m_match = match;
            m_source = source;
        }

        internal string Name
        {
            get { return m_match; }
            set { m_match = value; }
        }

        internal ValueKind Filter
        {
            get { return m_source; }
            set { m_source = value; }
        }
    }
}
