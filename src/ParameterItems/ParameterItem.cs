using System;
using System.Collections.Generic;

namespace ParameterItems
{
    internal class ParameterItem : Deployment.Providers.ProviderInfo
    {
        private string itemValue;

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
