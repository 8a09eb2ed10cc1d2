using System;
using Deployment.Resources;

namespace dc
{
    /// <summary>
    /// Tells whether the program runs in an Azure web site, whose sandbox has no SQL CE engine.
    /// </summary>
    internal static class AzureDetector
    {
        /// <summary>
        /// True in an Azure web site: the host sets WEBSITE_INSTANCE_ID there.
        /// </summary>
        internal static bool IsAzureWebSite()
        {
            return !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("WEBSITE_INSTANCE_ID"));
        }

        internal static void EnsureNotAzure()
        {
            if (IsAzureWebSite())
            {
                throw new Microsoft.Web.Deployment.DeploymentException(StringResources.SqlCeNotSupportedAsDestination);
            }
        }
    }
}
