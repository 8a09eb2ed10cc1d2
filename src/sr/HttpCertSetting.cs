using System;
using Deployment.Resources;

namespace sr
{
    /// <summary>
    /// The sslFlags setting of httpCert: 0 binds the address and port alone, 1 a host name on
    /// them (the third part of the path).
    /// </summary>
    internal class HttpCertSetting : ach.DeploymentSetting
    {
        internal const string SettingName = "sslFlags";

        public HttpCertSetting()
            : base(SettingName, HttpCertificates.HttpCertProvider.ProviderName)
        {
        }

        public override Type ValueType
        {
            get { return typeof(int); }
        }

        public override string DisplayName
        {
            get { return StringResources.SSLFlagsProviderSettingFriendlyName; }
        }

        public override string Description
        {
            get { return StringResources.SSLFlagsProviderSettingDescription; }
        }

        public override object Validate(object value)
        {
            object flags = base.Validate(value);
            if (flags != null && ((int)flags < 0 || (int)flags > 1))
            {
                throw new Microsoft.Web.Deployment.DeploymentException(StringResources.InvalidSSLFlagSpecified, value);
            }
            return flags;
        }
    }
}
