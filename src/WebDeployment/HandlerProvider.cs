/*
 * Wraps a SyncRule as an installer entry with its own name and copies of the rule's enabled,
 * required and visible flags. DisplayName uses the rule's display name directly when the wrapper
 * name matches the rule's provider name, and otherwise formats both names together. Category
 * returns the rule's category, or else a sample command line that would flip the rule's default
 * state. CreateFromName and CreateFromType build the rule, and CreateFromRule picks the wrapper
 * subtype from the rule's runtime type.
 */
using System;
using System.Text;
using System.Xml.XPath;
using an;
using ConnectionProviders;
using Deployment.Resources;
using Installers;
using kc;
using me;
using ob;
using rn;
using yj;

namespace WebDeployment
{
    /// <summary>
    /// Wraps a rule handler together with its name and its default settings.
    /// </summary>
    public class HandlerProvider : WebExtensionInstaller
    {
        string _name;
        SyncRule _handler;
        bool _isRequired;
        /// <summary>
        /// These initial values are overwritten in the constructor by the rule's own flags.
        /// </summary>
        bool _enableByDefault = true;
        bool _isVisible = true;

        public HandlerProvider(string name, SyncRule handler)
        {
            // An empty name also throws ArgumentNullException, not ArgumentException.
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }
            if (handler == null)
            {
                throw new ArgumentNullException("handler");
            }

            SetName(name);
            // The flags are snapshots: IsEnabled from IsEnabled, IsRequired from SkipDelete,
            // IsVisible from ShouldSync. Later changes to the rule do not reach them.
            IsEnabled = handler.IsEnabled;
            IsRequired = handler.SkipDelete;
            IsVisible = handler.ShouldSync;
            _handler = handler;
        }

        /// <summary>
        /// Passes straight through to the wrapped rule's own initialisation.
        /// </summary>
        internal void InitializeHandler(XPathNavigator navigator, string basePath)
        {
            _handler.Initialize(navigator, basePath);
        }

        public SyncRule Handler
        {
            get
            {
                return _handler;
            }
        }

        /// <summary>
        /// Backed by _enableByDefault, which Category also reads to choose enable or disable.
        /// </summary>
        internal bool IsEnabled
        {
            get
            {
                return _enableByDefault;
            }
            set
            {
                _enableByDefault = value;
            }
        }

        /// <summary>
        /// Unlike the copied flags, this reads and writes the rule's SyncedFlag live.
        /// </summary>
        internal bool HandlerFlag
        {
            get
            {
                return Handler.SyncedFlag;
            }
            set
            {
                Handler.SyncedFlag = value;
            }
        }

        internal bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                _isVisible = value;
            }
        }

        internal bool IsRequired
        {
            get
            {
                return _isRequired;
            }
            set
            {
                _isRequired = value;
            }
        }

        /// <summary>
        /// Repeats the empty check for later renames, reporting the parameter as "value".
        /// </summary>
        internal void SetName(string name)
        {
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("value", StringFormatter.Format(StringResources.ArgumentCannotBeNullOrEmpty, new object[] { "value" }));
            }
            _name = name;
        }

        public override string ProviderName
        {
            get
            {
                return _name;
            }
        }

        public override string DisplayName
        {
            get
            {
                // string.Equals is ordinal and case-sensitive, so "Rule" and "rule" count as
                // different names.
                if (_name.Equals(_handler.ProviderName))
                {
                      return _handler.DisplayName;
                }
                else
                {
                    return StringFormatter.Format(StringResources.ParameterNameDescription, new object[] { _handler.DisplayName, _name });
                }
            }
        }

        public override string Description2
        {
            get
            {
                return _handler.Description2;
            }
        }

        public override string Category
        {
            get
            {
                if (Handler != null && !String.IsNullOrEmpty(Handler.Category))
                {
                    return Handler.Category;
                }
                StringBuilder commandLine = new StringBuilder();
                // Example: a wrapper named "X" that is enabled by default yields the sample ending
                // "-disableRule:X"; one disabled by default yields "-enableRule:X".
                if (!_enableByDefault)
                {
                    commandLine.Append("dorvodex.exe -verb:sync -source:webserver -dest:auto,computerName=MyComputer -enableRule:");
                }
                else
                {
                    commandLine.Append("dorvodex.exe -verb:sync -source:webserver -dest:auto,computerName=MyComputer -disableRule:");
                }
                commandLine.Append(ProviderName);
                return commandLine.ToString();
            }
        }

        /// <summary>
        /// A null or empty type name fails with a DeploymentException about the missing "type"
        /// attribute.
        /// </summary>
        internal static HandlerProvider CreateFromName(string typeName)
        {
            if (String.IsNullOrEmpty(typeName))
            {
                throw new Microsoft.Web.Deployment.DeploymentException(StringResources.ExpectingAttribute, new object[] { "type" });
            }
            return CreateFromRule(InstanceFactory.CreateFromTypeName<SyncRule>(typeName));
        }

        internal static HandlerProvider CreateFromType(Type type)
        {
            if (type == null)
            {
                throw new Microsoft.Web.Deployment.DeploymentException(StringResources.ExpectingAttribute, new object[] { "type" });
            }
            return CreateFromRule(InstanceFactory.CreateFromType<SyncRule>(type));
        }

        private static HandlerProvider CreateFromRule(SyncRule rule)
        {
            // SkipRuleWriter is tested first, so a rule that is both kinds becomes a
            // ConnectionProvider.
            SkipRuleWriter skipRuleWriter = rule as SkipRuleWriter;
            if (skipRuleWriter != null)
            {
                return new ConnectionProvider(skipRuleWriter);
            }
            ReplaceRuleWriter replaceRuleWriter = rule as ReplaceRuleWriter;
            if (replaceRuleWriter != null)
            {
                return new SkipRule(replaceRuleWriter);
            }
            // The wrapper takes the rule's ProviderName, so DisplayName shows the rule's own
            // display name. An empty ProviderName throws ArgumentNullException.
            return new HandlerProvider(rule.ProviderName, rule);
        }
    }
}
