using System.Xml.XPath;

namespace rn
{
    /// <summary>
    /// An ad-hoc skip rule of a rule set, wrapped under its own name.
    /// </summary>
    internal class SkipRule : WebDeployment.HandlerProvider
    {
        internal SkipRule(string name, XPathNavigator navigator)
            : base(name, new me.ReplaceRuleWriter(navigator))
        {
        }

        internal SkipRule(me.ReplaceRuleWriter rule)
            : base(rule.ProviderName, rule)
        {
        }
    }
}
