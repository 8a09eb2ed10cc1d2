/*
 * Parses the binding's path once, reads the live binding through native HTTP calls, and turns the
 * source object's attributes back into a binding when added. A path with two parts is an IP
 * binding; a third part makes it a host-name binding, which reports and commits fewer fields.
 */
using System;
using System.Globalization;
using Deployment.Resources;
using Deployment.Session;
using Microsoft.Web.Deployment.AxNative;
using Phases2;
using Providers4;

namespace cl
{
    /// <summary>
    /// An SSL binding of HTTP.sys as a synced object (httpCert), its path ip:port, or
    /// ip:port:host for a host name binding: its certificate's hash and store and its checks.
    /// Adding it commits the binding (SslConfiguration.SslConfigCommitter), which leaves a binding
    /// that exists as it is; deleting it removes the binding.
    /// </summary>
    internal class HttpCertObject : acp.ProviderBase
    {
        private readonly string _path;
        /// <summary>
        /// Always "ip:port", the first two parts rejoined.
        /// </summary>
        private readonly string _ipPort;
        /// <summary>
        /// Null for IP bindings; that null is what tells the two kinds apart everywhere else.
        /// </summary>
        private readonly string _hostName;

        public HttpCertObject(ProviderInfo info, DeploymentContext context, string path)
            : base(info, context)
        {
            // A null path becomes empty, which splits into one part and so is rejected.
            _path = path ?? string.Empty;
            string[] parts = _path.Split(':');
            if (parts.Length < 2 || parts.Length > 3)
            {
                throw new Microsoft.Web.Deployment.DeploymentException(StringResources.HttpCertProviderUsageError, _path);
            }
            _ipPort = parts[0] + ":" + parts[1];
            _hostName = parts.Length == 3 ? parts[2] : null;
        }

        public override string ProviderName
        {
            get { return HttpCertificates.HttpCertProvider.ProviderName; }
        }

        public override nb.AttributeData CreateKeyAttributeData()
        {
            return new nb.AttributeData("path", _path);
        }

        public override void GetAttributes(aab.AttributeWriter writer)
        {
            // A null result means no such binding, reported with the path.
            NativeMethods.SslBinding binding = NativeMethods.HttpQuerySslConfiguration(_ipPort, _hostName);
            if (binding == null)
            {
                throw new Microsoft.Web.Deployment.DeploymentException(StringResources.HttpCertBindingCouldNotBeFound, _path);
            }
            writer.Add(new nb.AttributeData("certificateHash", binding.CertificateHash));
            // A missing store name is reported as empty so the attribute is always present.
            writer.Add(new nb.AttributeData("certificateStoreName", binding.CertificateStoreName ?? string.Empty));
            // Host-name bindings stop after hash and store; only IP bindings report the rest.
            if (_hostName == null)
            {
                writer.Add(new nb.AttributeData("appId", binding.AppId));
                // Numeric fields are written as invariant-culture text, so Number can parse them
                // back.
                writer.Add(new nb.AttributeData("certCheckMode", Text(binding.CertCheckMode)));
                writer.Add(new nb.AttributeData("revocationFreshnessTime", Text(binding.RevocationFreshnessTime)));
                writer.Add(new nb.AttributeData("urlRetrievalTimeout", Text(binding.UrlRetrievalTimeout)));
                writer.Add(new nb.AttributeData("sslCtlIdentifier", binding.SslCtlIdentifier ?? string.Empty));
                writer.Add(new nb.AttributeData("sslCtlStoreName", binding.SslCtlStoreName ?? string.Empty));
                writer.Add(new nb.AttributeData("flags", Text(binding.Flags)));
            }
        }

        public override void Add(fy.SyncItem source, bool whatIf)
        {
            // A what-if run commits nothing.
            if (whatIf)
            {
                return;
            }
            // The phase follows the binding kind: IPOnly without a host name, SNIPort with one;
            // attributes missing from the source arrive as null strings or zero.
            using (SslConfiguration.SslConfigCommitter committer = new SslConfiguration.SslConfigCommitter(
                _ipPort, _hostName, _hostName == null ? Phase.IPOnly : Phase.SNIPort,
                Value(source, "certificateHash"), Value(source, "appId"), Value(source, "certificateStoreName"),
                Number(source, "revocationFreshnessTime"), Number(source, "urlRetrievalTimeout"), Number(source, "flags"),
                Value(source, "sslCtlIdentifier"), Value(source, "certCheckMode"), Number(source, "urlRetrievalTimeout"), Value(source, "sslCtlStoreName")))
            {
                // Disposing the committer once the commit is done ends its use.
                committer.CommitChanges(Context.ConnectionState);
            }
        }

        public override void Delete(bool whatIf)
        {
            // The binding is removed only outside a what-if run.
            if (!whatIf)
            {
                NativeMethods.HttpDeleteSslConfiguration(_ipPort, _hostName);
            }
        }

        private static string Text(int value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        private static string Value(fy.SyncItem item, string name)
        {
            ml.ConfigAttribute attribute;
            // A missing attribute gives null, not an error.
            return item.Attributes.TryGetValue(name, out attribute) ? attribute.GetValue<string>() : null;
        }

        private static int Number(fy.SyncItem item, string name)
        {
            string value = Value(item, name);
            // Missing or empty gives 0; text that is not an integer makes int.Parse throw.
            return string.IsNullOrEmpty(value) ? 0 : int.Parse(value, CultureInfo.InvariantCulture);
        }
    }
}
