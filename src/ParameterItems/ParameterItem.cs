using System;
using System.Collections.Generic;

namespace ParameterItems
{
    internal class ParameterItem : Deployment.Providers.ProviderInfo
    {
        private string itemValue;

        /// <summary>
        /// A parameter that stands for itself (tagged ParameterOnly), by its name.
        /// </summary>
        internal ParameterItem(string parameterName)
            : base(parameterName, zs.ResourceType.File)
        {
            itemValue = parameterName;
        }

        /// <summary>
        /// A File resource of discovery.xml: its id and the parameter it names.
        /// </summary>
        internal ParameterItem(System.Xml.XPath.XPathNavigator resource)
            : this(resource.GetAttribute("parameterName", string.Empty))
        {
            Name = resource.GetAttribute("id", string.Empty);
        }

        internal override List<string> GetParamList()
        {
            List<string> list = new List<string>();
            // The parameter list always holds exactly one entry, the value.
            list.Add(Value);
            return list;
        }

        internal override bool IsEqual(Deployment.Providers.ProviderInfo other)
        {
            ParameterItem item = other as ParameterItem;
            // Two items match when both are parameter items and their values are equal ignoring
            // case; any other provider type never matches.
            if (item != null && string.Equals(item.Value, Value, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return false;
        }

        internal string Value
        {
            get
            {
                return itemValue;
            }
        }
    }
}
