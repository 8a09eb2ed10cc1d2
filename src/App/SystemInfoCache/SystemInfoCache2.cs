using System.Xml.XPath;
using fy;
using gv;
using States;
using SyncEngine;

namespace App.SystemInfoCache
{
    internal static class SystemInfoCache2
    {
        internal static OperatingSystemInfo GetOrLoadSystemInfo(SyncContext context, ToggleState state)
        {
            // The result is cached per side in the sync context; a null result is also stored, but
            // then read as a miss and fetched again next time.
            OperatingSystemInfo systemInfo = (OperatingSystemInfo)context.GetState(state.ToString());
            if (systemInfo == null)
            {
                SyncItem item;
                if (state == ToggleState.Source)
                {
                    item = context.SourceObject;
                }
                else
                {
                    item = context.DestinationObject;
                }
                XPathNavigator navigator = (XPathNavigator)item.Invoke("GetSystemInfo", new object[0]);
                if (navigator != null)
                {
                    systemInfo = new OperatingSystemInfo(navigator);
                }
                context.SetState(state.ToString(), systemInfo);
            }
            return systemInfo;
        }
    }
}
