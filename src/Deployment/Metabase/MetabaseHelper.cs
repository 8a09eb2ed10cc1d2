/*
 * Reads one property from a metabase key and recognizes three shapes of metabase path. GetValue
 * loads the key through a MetaKeyProvider, scans its attributes for a case-insensitive name match
 * and returns the raw value, which the typed getters cast. The path checks upper-case the path,
 * split it on forward slashes with empty segments dropped, and compare the segments.
 */
using System;
using System.Globalization;
using App.Attributes;
using Delimiters;
using Deployment.Resources;
using Deployment.Session;
using Deployment.Settings;
using uj;

namespace Deployment.Metabase
{
    /// <summary>
    /// Reads values from metabase keys and classifies metabase paths.
    /// </summary>
    internal static class MetabaseHelper
    {
        internal static string GetStringValue(string keyPath, string propertyName, DeploymentContext context, bool inherited)
        {
            // A null value comes back as null; a value of another type throws
            // InvalidCastException.
            return (string)GetValue(keyPath, propertyName, context, inherited);
        }

        internal static uint GetUintValue(string keyPath, string propertyName, DeploymentContext context, bool inherited)
        {
            // Unboxing needs a boxed uint, so a null or differently typed value throws.
            return (uint)GetValue(keyPath, propertyName, context, inherited);
        }

        private static object GetValue(string keyPath, string propertyName, DeploymentContext context, bool inherited)
        {
            Providers4.ProviderInfo providerInfo = new Providers4.ProviderInfo(new ProviderSettings("metaKey"));
            using (MetaKeyProvider provider = new MetaKeyProvider(context, providerInfo, keyPath, true))
            {
                provider.Load();
                foreach (SyncAttribute attribute in provider.GetAttributes(inherited))
                {
                    if (attribute.Name.Equals(propertyName, StringComparison.OrdinalIgnoreCase))
                    {
                        return attribute.Value;
                    }
                }
            }

            throw new Microsoft.Web.Deployment.DeploymentException(StringResources.MetabaseKeyNotFound, new object[] { keyPath + "/@" + propertyName });
        }

        internal static bool IsW3SvcRootPath(string path)
        {
            uint siteId = 0u;
            // Leading, trailing and doubled slashes vanish, so /lm/w3svc/1/root/ and
            // LM/W3SVC/1/ROOT both give LM, W3SVC, 1, ROOT and match.
            string[] segments = path.ToUpper(CultureInfo.InvariantCulture).Split(PathSeparators.ForwardSlashChars, StringSplitOptions.RemoveEmptyEntries);
            // The site segment must parse as a uint, so LM/W3SVC/abc/ROOT fails.
            if (segments.Length == 4 && segments[0] == "LM" && segments[1] == "W3SVC" && uint.TryParse(segments[2], out siteId) && segments[3] == "ROOT")
            {
                return true;
            }
            return false;
        }

        internal static bool IsW3SvcSitePath(string path)
        {
            uint siteId = 0u;
            string[] segments = path.ToUpper(CultureInfo.InvariantCulture).Split(PathSeparators.ForwardSlashChars, StringSplitOptions.RemoveEmptyEntries);
            // Exactly three segments are required, so LM/W3SVC/1 matches but its ROOT child does
            // not.
            if (segments.Length == 3 && segments[0] == "LM" && segments[1] == "W3SVC" && uint.TryParse(segments[2], out siteId))
            {
                return true;
            }
            return false;
        }

        internal static bool IsAppPoolsPath(string path)
        {
            string[] segments = path.ToUpper(CultureInfo.InvariantCulture).Split(PathSeparators.ForwardSlashChars, StringSplitOptions.RemoveEmptyEntries);
            // The fourth segment may be any name, as in LM/W3SVC/AppPools/MyPool; deeper or
            // shallower paths fail.
            if (segments.Length == 4 && segments[0] == "LM" && segments[1] == "W3SVC" && segments[2] == "APPPOOLS")
            {
                return true;
            }
            return false;
        }
    }
}
