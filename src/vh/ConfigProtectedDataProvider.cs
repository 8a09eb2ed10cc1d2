/*
 * Skip directive set named "ConfigProtectedData" whose one rule matches objects named exactly
 * configProtectedData.
 */
using Markers;
using SkipRules;

namespace vh
{
    [ObsoleteMarker]
    internal class ConfigProtectedDataProvider : SkipDirectiveSet
    {
        public ConfigProtectedDataProvider()
            : base("ConfigProtectedData")
        {
            AddRule(new la.ObjectAttribute("objectName", "^configProtectedData$"));
        }
    }
}
