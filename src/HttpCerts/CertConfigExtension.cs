/*
 * Turns each https site binding into an HTTP certificate child provider, so the SSL binding behind
 * it travels with the site binding. The provider path is computed from bindingInformation and
 * sslFlags, and the same path is also set on the provider settings.
 */
using System;
using System.Collections.Generic;
using App.Markers;
using Deployment.Resources;
using SyncProviders;

namespace HttpCerts
{
    [DeploymentMarker]
    internal class CertConfigExtension : SyncProviderBase
    {
        public CertConfigExtension()
            : base(true)
        {
        }

        /// <summary>
        /// A site's https binding (protocol https, bindingInformation ip:port:host, an address of
        /// * being any) brings its SSL binding along: ip:port, or ip:port:host when its sslFlags
        /// say it is a host name binding.
        /// </summary>
        public override IEnumerable<acp.ProviderBase> GetChildProviders(fy.SyncItem item, up.ProviderOptions options)
        {
            ml.ConfigAttribute protocol, information, sslFlags;
            // An item that is not a binding, lacks protocol or bindingInformation, or uses another
            // protocol yields no children; otherwise exactly one child is yielded.
            if (item.Name == "binding" && item.Attributes.TryGetValue("protocol", out protocol) && item.Attributes.TryGetValue("bindingInformation", out information)
                && protocol.GetValue<string>().Equals("https", StringComparison.OrdinalIgnoreCase))
            {
                string[] parts = information.GetValue<string>().Split(':');
                string path = (parts[0] == "*" || parts[0].Length == 0 ? "0.0.0.0" : parts[0]) + ":" + parts[1];
                if (parts.Length > 2 && item.Attributes.TryGetValue("sslFlags", out sslFlags) && (int.Parse(sslFlags.GetValue<string>()) & 1) == 1)
                {
                    path += ":" + parts[2];
                }
                Deployment.Settings.ProviderSettings settings = new Deployment.Settings.ProviderSettings(HttpCertificates.HttpCertProvider.ProviderName);
                settings.Path = path;
                yield return new cl.HttpCertObject(new Providers4.ProviderInfo(settings), item.Context, path);
            }
        }

        public override string ProviderName
        {
            get { return "HttpCertConfigExtension"; }
        }

        public override string DisplayName
        {
            get { return StringResources.FriendlyNameHttpCertConfigExtension; }
        }

        public override string Description2
        {
            get { return StringResources.DescriptionHttpCertConfigExtension; }
        }
    }
}
