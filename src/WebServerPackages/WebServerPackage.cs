/*
 * The "webServer" XML provider. XmlText lists its child provider elements under a dummy root
 * element, and a 64-bit runtime adds the 64-bit root web config and machine config entries. It
 * needs only Server permission and reports an empty site name.
 */
using System;
using App.XmlProviders;
using Deployment.Resources;
using Permissions;

namespace WebServerPackages
{
    [mr.Provider]
    class WebServerPackage : XmlProviderBase
    {
        public const string WebServerName = "webServer";

        public override string Name
        {
            get { return WebServerName; }
        }

        protected override string XmlText
        {
            get
            {
                // The choice follows abs.RuntimeEnvironment.Is64Bit. Both branches start with the
                // same six entries.
                if (abs.RuntimeEnvironment.Is64Bit)
                {
                    // certStoreSettings and appHostConfig carry an empty path, appHostSchema and
                    // serverRegSettings carry none, and each config entry uses the path '/'.
                    return "<dummyRoot>\r\n" +
                        "    <certStoreSettings path='' />\r\n" +
                        "    <appHostSchema />\r\n" +
                        "    <appHostConfig path='' />\r\n" +
                        "    <serverRegSettings />\r\n" +
                        "    <rootWebConfig32 path='/' />\r\n" +
                        "    <machineConfig32 path='/' />\r\n" +
                        "    <rootWebConfig64 path='/' />\r\n" +
                        "    <machineConfig64 path='/' />\r\n" +
                        "</dummyRoot>";
                }
                else
                {
                    // This is the 64-bit list without rootWebConfig64 and machineConfig64. A
                    // change to a shared entry has to be made in both strings.
                    return "<dummyRoot>\r\n" +
                        "    <certStoreSettings path='' />\r\n" +
                        "    <appHostSchema />\r\n" +
                        "    <appHostConfig path='' />\r\n" +
                        "    <serverRegSettings />\r\n" +
                        "    <rootWebConfig32 path='/' />\r\n" +
                        "    <machineConfig32 path='/' />\r\n" +
                        "</dummyRoot>";
                }
            }
        }

        protected override string ResourceKey
        {
            get
            {
                return StringResources.IIS7ProviderDescription;
            }
        }

        public override string SiteName
        {
            get { return String.Empty; }
        }

        public override PermissionFlags ProviderKind
        {
            get { return PermissionFlags.Server; }
        }
    }
}
