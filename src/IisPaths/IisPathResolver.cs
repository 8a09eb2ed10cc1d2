/*
 * Reads IIS applicationHost configuration through admin COM elements. Sites and application pools
 * are found by name in their sections under MACHINE/WEBROOT/APPHOST. A URL path is mapped by
 * choosing the longest-matching child under a site and then under that child, ending at a
 * physicalPath value. Every COM element the helpers obtain for their own use is released in a
 * finally block, so release still happens when a lookup throws. GetSiteElement and
 * GetAppPoolElement return elements that the caller must release.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using aag;
using ComMetadata;
using Delimiters;
using Deployment.Resources;
using Deployment2;
using Elements2;
using Keys;
using Microsoft.Web.Deployment;
using Interop.MetadataAccess;
using Paths2;

namespace IisPaths
{
    static class IisPathResolver
    {
        /// <summary>
        /// The property's Kind is returned as its string value, and the property holder is released
        /// even if reading Kind throws.
        /// </summary>
        internal static string GetPropertyValue(ConfigurationElement2 element, string attributeName)
        {
            IComMetadata propertyHolder = element.GetPropertyByName(attributeName);
            try
            {
                return propertyHolder.Kind;
            }
            finally
            {
                ComObjects.Release(propertyHolder);
            }
        }

        /// <summary>
        /// Reads the "isPresent" metadata first. When it is false, value is null and the method
        /// returns false. The cast throws if the metadata is not a boolean.
        /// </summary>
        internal static bool TryGetPropertyValue(ConfigurationElement2 element, string attributeName, out string value)
        {
            IComMetadata propertyHolder = element.GetPropertyByName(attributeName);
            try
            {
                bool isPresent = (bool)propertyHolder.GetMetadata("isPresent");
                value = isPresent ? propertyHolder.Kind : null;
                return isPresent;
            }
            finally
            {
                ComObjects.Release(propertyHolder);
            }
        }
        
        /// <summary>
        /// Walks three levels: the site, then its best-matching child for the full path, then that
        /// child's best-matching child for the rest. Whatever is left is appended to the last
        /// element's physicalPath. For a request "/app/img/a.png" where "/app" matches and then "/"
        /// matches, the leftover is "img/a.png". It becomes "img\a.png" and is appended after
        /// PathHelper.EnsureBackslash is applied to the physical path.
        /// </summary>
        internal static string ResolvePhysicalPath(aac.IAdminManager appHost, string siteName, string requestedFileAbsolutePath)
        {
            ConfigurationElement2 site = GetSiteElement(appHost, siteName);
            try
            {
                ConfigurationElement2 matchedApp = FindBestMatchingChild(site, requestedFileAbsolutePath);
                try
                {
                    // This works because FindBestMatchingChild only returns a child whose path, or
                    // its prefix form, starts the request. Cutting by the matched path's length
                    // removes exactly that leading part.
                    string inheritedPath = requestedFileAbsolutePath.Substring(GetPath(matchedApp).Length);
                    // Restores a leading slash so the next match sees a rooted path. A request
                    // equal to the application path leaves "", which becomes "/".
                    if (!inheritedPath.StartsWith("/", StringComparison.OrdinalIgnoreCase))
                    {
                        inheritedPath = "/" + inheritedPath;
                    }

                    ConfigurationElement2 matchedDir = FindBestMatchingChild(matchedApp, inheritedPath);
                    try
                    {
                        string remainingPath = inheritedPath.Substring(GetPath(matchedDir).Length);
                        string appRelativePath;

                        if (String.IsNullOrEmpty(remainingPath))
                        {
                            appRelativePath = string.Empty;
                        }
                        else
                        {
                            // Trim removes slashes at both ends before forward slashes are turned
                            // into backslashes, so "/img/a.png" and "img/a.png/" both give
                            // "img\a.png".
                            appRelativePath = remainingPath.Trim('/').Replace('/', '\\');
                        }

                        string matchedAppPhysicalPath = GetPropertyValue(matchedDir, "physicalPath");
                        string result;

                        // When nothing remains, the directory's physicalPath is returned exactly
                        // as configured, with no separator added.
                        if (String.IsNullOrEmpty(appRelativePath))
                        {
                            result = matchedAppPhysicalPath;
                        }
                        else
                        {
                            result = PathHelper.EnsureBackslash(matchedAppPhysicalPath) + appRelativePath;
                        }

                        return result;
                    }
                    finally
                    {
                        ComObjects.Release(matchedDir);
                    }
                }
                finally
                {
                    ComObjects.Release(matchedApp);
                }
            }
            finally
            {
                ComObjects.Release(site);
            }
        }

        /// <summary>
        /// Does the same two-step match as ResolvePhysicalPath and outputs the paths of both
        /// matched elements. It returns the physicalPath of the second match without appending the
        /// rest of the request.
        /// </summary>
        internal static string ResolveSiteAndPath(aac.IAdminManager appHost, string siteName, string requestedFileAbsolutePath, out string matchedSitePath, out string matchedAppPath)
        {
            ConfigurationElement2 site = GetSiteElement(appHost, siteName);
            try
            {
                ConfigurationElement2 matchedSite = FindBestMatchingChild(site, requestedFileAbsolutePath);
                try
                {
                    matchedSitePath = GetPath(matchedSite);
                    string inheritedPath = requestedFileAbsolutePath.Substring(matchedSitePath.Length);
                    if (!inheritedPath.StartsWith("/", StringComparison.OrdinalIgnoreCase))
                    {
                        inheritedPath = "/" + inheritedPath;
                    }

                    ConfigurationElement2 matchedApp = FindBestMatchingChild(matchedSite, inheritedPath);
                    try
                    {
                        matchedAppPath = GetPath(matchedApp);

                        string matchedAppPhysicalPath = GetPropertyValue(matchedApp, "physicalPath");

                        return matchedAppPhysicalPath;
                    }
                    finally
                    {
                        ComObjects.Release(matchedApp);
                    }
                }
                finally
                {
                    ComObjects.Release(matchedSite);
                }
            }
            finally
            {
                ComObjects.Release(site);
            }
        }

        /// <summary>
        /// Splits on SlashChars and drops empty segments. The first segment is the location, and
        /// the remaining segments are rejoined with '/' after a leading '/'. Splitting on '/',
        /// "Default Web Site/app/sub" gives "Default Web Site" and "/app/sub", "site" gives "site"
        /// and "/", and "/site//a/" gives "site" and "/a". Input with no non-empty segment throws
        /// UnknownSiteName.
        /// </summary>
        internal static void SplitSiteAndPath(string fullyQualifiedPath, out string location, out string vDirPath)
        {
            string[] parts = fullyQualifiedPath.Split(PathSeparators.SlashChars, StringSplitOptions.RemoveEmptyEntries);

            if (parts.Length < 1 || String.IsNullOrEmpty(parts[0]))
            {
                throw new DeploymentErrorException(KeyCode.UnknownSiteName, StringResources.UnknownSiteName, new object[] { fullyQualifiedPath });
            }

            string childVirtualPath;
            if (parts.Length > 1)
            {
                childVirtualPath = "/" + string.Join("/", parts, 1, parts.Length - 1);
            }
            else
            {
                childVirtualPath = "/";
            }

            location = parts[0];
            vDirPath = childVirtualPath;
        }

        /// <summary>
        /// Lists the site's "application" children, matched case-insensitively, as full paths. The
        /// root application "/" is reported as the site name alone, and any other is combined with
        /// the site name.
        /// </summary>
        internal static List<string> GetApplicationPaths(aac.IAdminManager appHost, string siteName)
        {
            ConfigurationElement2 site = null;
            IElementCollection nChildElems = null;
            List<string> appPaths = new List<string>();

            try
            {
                site = GetSiteElement(appHost, siteName);
                nChildElems = site.OwnerNode;

                for (int j = 0; j < nChildElems.Count; j++)
                {
                    if (string.Equals(nChildElems[j].NodeName, "application", StringComparison.OrdinalIgnoreCase))
                    {
                        string relpath = nChildElems[j].GetPropertyByName("path").Kind;
                        if (relpath == "/")
                        {
                            appPaths.Add(siteName);
                        }
                        else
                        {
                            appPaths.Add(PathHelper.CombineUrlPath(siteName, relpath));
                        }
                    }
                }
            }
            finally
            {
                // Both are checked for null because GetSiteElement or OwnerNode may throw before
                // the variables are assigned.
                if (site != null)
                {
                    ComObjects.Release(site);
                }

                if (nChildElems != null)
                {
                    ComObjects.Release(nChildElems);
                }
            }

            return appPaths;
        }

        /// <summary>
        /// Returns the applicationPool value of the applicationDefaults element in the sites
        /// section at MACHINE/WEBROOT/APPHOST.
        /// </summary>
        internal static string GetApplicationPoolName(aac.IAdminManager appHost)
        {
            ConfigurationElement2 sitesCollection = appHost.GetAdminSection("system.applicationHost/sites", "MACHINE/WEBROOT/APPHOST");
            try
            {
                ConfigurationElement2 defaults = sitesCollection.GetElementByName("applicationDefaults");
                try
                {
                    return GetPropertyValue(defaults, "applicationPool");
                }
                finally
                {
                    ComObjects.Release(defaults);
                }
            }
            finally
            {
                ComObjects.Release(sitesCollection);
            }
        }

        /// <summary>
        /// A missing site raises DeploymentErrorException with UnknownSiteName. The returned
        /// element belongs to the caller, who must release it.
        /// </summary>
        internal static ConfigurationElement2 GetSiteElement(aac.IAdminManager appHost, string siteName)
        {
            ConfigurationElement2 result;
            if (GetElementNoThrow(appHost, "system.applicationHost/sites", siteName, out result))
            {
                return result;
            }
            else
            {
                throw new DeploymentErrorException(KeyCode.UnknownSiteName, StringResources.UnknownSiteName, new object[] { siteName });
            }
        }

        /// <summary>
        /// Same lookup in the applicationPools section, but a missing pool raises
        /// DeploymentException with UnknownAppPool. The caller must release the returned element.
        /// </summary>
        internal static ConfigurationElement2 GetAppPoolElement(aac.IAdminManager appHost, string poolName)
        {
            ConfigurationElement2 result;
            if (GetElementNoThrow(appHost, "system.applicationHost/applicationPools", poolName, out result))
            {
                return result;
            }
            else
            {
                throw new DeploymentException(StringResources.UnknownAppPool, poolName);
            }
        }

        /// <summary>
        /// A child whose path equals the request, ignoring case, is returned at once. Otherwise the
        /// longest child path whose GetPathPrefix form starts the request wins, and a tie keeps the
        /// earlier child. If the prefix forms of "/" and "/app" both start "/app/x", "/app" is
        /// chosen because it is longer. If no child matches, CannotMapPath is thrown with the path
        /// and the element's node name.
        /// </summary>
        internal static ConfigurationElement2 FindBestMatchingChild(ConfigurationElement2 element, string childRelativePath)
        {
            ConfigurationElement2 matched = null;
            for (int i = 0; i < element.OwnerNode.Count; i++)
            {
                ConfigurationElement2 currentChild = element.OwnerNode[i];
                string siteRelativePath = GetPath(currentChild);
                if (childRelativePath.Equals(siteRelativePath, StringComparison.OrdinalIgnoreCase))
                {
                    return currentChild;
                }

                if (childRelativePath.StartsWith(GetPathPrefix(siteRelativePath), StringComparison.OrdinalIgnoreCase))
                {
                    if (matched == null)
                    {
                        matched = currentChild;
                    }
                    else if (siteRelativePath.Length > GetPath(matched).Length)
                    {
                        matched = currentChild;
                    }
                }
            }

            if (matched == null)
            {
                throw new DeploymentException(StringResources.CannotMapPath, childRelativePath, element.NodeName);
            }

            return matched;
        }

        internal static string GetPath(ConfigurationElement2 adminElement)
        {
            return GetPropertyValue(adminElement, "path");
        }

        /// <summary>
        /// Compares each element's "name" value with elementName, ignoring case. Every element that
        /// does not match is released in the inner finally block.
        /// </summary>
        private static bool GetElementNoThrow(aac.IAdminManager appHost, string sectionPath, string elementName, out ConfigurationElement2 element)
        {
            ConfigurationElement2 section = appHost.GetAdminSection(sectionPath, "MACHINE/WEBROOT/APPHOST");
            try
            {
                for (int i = 0; i < section.OwnerNode.Count; i++)
                {
                    ConfigurationElement2 currentElement = section.OwnerNode[i];

                    try
                    {
                        string curName = GetPropertyValue(currentElement, "name");
                        if (elementName.Equals(curName, StringComparison.OrdinalIgnoreCase))
                        {
                            element = currentElement;
                            // Clearing the local keeps the finally block from releasing the
                            // element handed to the caller.
                            currentElement = null;
                            return true;
                        }
                    }
                    finally
                    {
                        if (currentElement != null)
                        {
                            ComObjects.Release(currentElement);
                        }
                    }
                }
            }
            finally
            {
                ComObjects.Release(section);
            }

            // Not found: element is null and the result is false, so the public wrappers decide
            // which exception to throw.
            element = null;
            return false;
        }

        /// <summary>
        /// FindBestMatchingChild tests requests against this form of a child path, not the raw
        /// path.
        /// </summary>
        public static string GetPathPrefix(string path)
        {
            return PathHelper.EnsureForwardSlash(path);
        }
    }
}
