/*
 * Provider named "aspNetVersion" that carries one version string as its only key.
 */
using System;
using System.IO;
using Deployment.Resources;
using Deployment.Session;
using Keys;
using PathUtilities;
using Providers4;
using an;
using acp;
using nb;

namespace Deployment.AspNet
{
    internal class AspNetVersionProvider : ProviderBase
    {
        private string _version;

        internal AspNetVersionProvider(DeploymentContext baseOptions, string version)
            : base(baseOptions)
        {
            _version = version;
        }

        public override string ProviderName
        {
            get { return "aspNetVersion"; }
        }

        /// <summary>
        /// The key is "version" with the given text; a null version gives no key attribute.
        /// </summary>
        public override AttributeData CreateKeyAttributeData()
        {
            if (_version != null)
            {
                return new AttributeData("version", _version);
            }
            return null;
        }
    }
}
