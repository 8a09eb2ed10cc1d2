/*
 * Exposes the application host configuration document as a sync provider, scoped to the whole
 * document, to one site, or to one application under a site. The constructor splits the provider
 * name into site and application parts. GetAttributes then opens the document and finds the
 * matching site and application elements, so it must run before GetChildProviders, AddChild or
 * Add, which read what it sets. PreSync records the source's matching item, and GetChildProviders
 * pairs it with the local element and lists the location sections in scope. Add creates a missing
 * site and application and commits unless in what-if mode.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using aab;
using aag;
using acp;
using ComMetadata;
using Delimiters;
using Deployment.Resources;
using Deployment.Session;
using Deployment.Tracing2;
using Deployment2;
using Elements2;
using fy;
using fz;
using Interop.MetadataAccess;
using Interop.ConfigManagement;
using Keys;
using xj;
using ml;
using nb;
using pe;
using Providers4;
using Sequences;
using an;

namespace Deployment.AppHost
{
    internal class AppHostConfigProvider : ProviderBase
    {
        /// <summary>
        /// Provider name returned by ProviderName; ValidateSite also requires the source object's
        /// element name to equal it, ignoring case.
        /// </summary>
        internal const string ProviderTag = "appHostConfig";
        /// <summary>
        /// Name of the key attribute that carries the full provider path.
        /// </summary>
        internal const string PathAttributeName = "path";

        /// <summary>
        /// Provider path as given, e.g. "Site1/app"; empty means the whole configuration.
        /// </summary>
        private string _path = null;
        /// <summary>
        /// _sitePath is the part before the first slash, _vdirPath the rest with a leading slash
        /// (null for a site-only path), and _appPath the whole path without trailing slashes; the
        /// constructor sets all three.
        /// </summary>
        private string _sitePath = null;
        private string _appPath = null;
        private string _vdirPath = null;
        /// <summary>
        /// Opened configuration document and the manager it came from, both set by GetAttributes.
        /// </summary>
        private ConfigurationDocument _serverManager = null;
        private ConfigurationHost _appHostAdminManager = null;
        /// <summary>
        /// The sites section, kept only when a site or application is requested; Add appends new
        /// sites to its collection.
        /// </summary>
        private ConfigurationElement2 _appHostSitesElement = null;
        /// <summary>
        /// Wrappers for the matched or newly created site and application elements; null until
        /// found or added.
        /// </summary>
        private ElementProvider _appHostSiteElement = null;
        private ElementProvider _appHostAppElement = null;
        /// <summary>
        /// Source-side site or application item captured by PreSync and handed to the local element
        /// as its counterpart.
        /// </summary>
        private SyncItem _sourceElement = null;

        internal AppHostConfigProvider(ProviderInfo providerSettings, DeploymentContext baseOptions)
            : base(providerSettings, baseOptions)
        {
            // Fails at once when the web server configuration directory is not available through
            // the credentials.
            if (!baseOptions.Credentials.IsWebServerDirectoryAvailable)
            {
                throw new Microsoft.Web.Deployment.DeploymentException(StringResources.AppHostNotExist);
            }

            _path = providerSettings.Name;
            if (!String.IsNullOrEmpty(_path))
            {
                // Splits at the first slash only, so deeper segments stay together:
                // "Site1/app/sub" gives "Site1" and "app/sub".
                string[] parts = _path.Split(PathSeparators.ForwardSlashChars, 2);
                _sitePath = parts[0];

                if (parts.Length > 1)
                {
                    // E.g. "app/sub" becomes "/app/sub", the form compared with an application's
                    // "path" property.
                    _vdirPath = "/" + parts[1];
                }
                // Trailing slashes are dropped: "Site1/" gives _appPath "Site1" while _vdirPath
                // becomes "/".
                _appPath = _path.TrimEnd(PathSeparators.ForwardSlashChars);
            }
            else
            {
                // An empty name selects the whole configuration; _sitePath and _vdirPath stay
                // null.
                _appPath = String.Empty;
            }
        }

        /// <summary>
        /// Releases the COM wrappers for the document and the sites section, and disposes the site
        /// and application element providers; base cleanup runs in finally even if one of these
        /// throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (_serverManager != null)
                    {
                        ComObjects.Release(_serverManager);
                        _serverManager = null;
                    }

                    if (_appHostSitesElement != null)
                    {
                        ComObjects.Release(_appHostSitesElement);
                        _appHostSitesElement = null;
                    }

                    if (_appHostSiteElement != null)
                    {
                        _appHostSiteElement.Dispose();
                        _appHostSiteElement = null;
                    }

                    if (_appHostAppElement != null)
                    {
                        _appHostAppElement.Dispose();
                        _appHostAppElement = null;
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public override void GetAttributes(AttributeWriter context)
        {
            // The document is opened on each call; the lookups below need it, and every later
            // method reads _serverManager.
            _appHostAdminManager = ConfigurationHost.GetInstance(Context);
            _serverManager = _appHostAdminManager.OpenDocument("MACHINE/WEBROOT/APPHOST");

            // Whole-configuration scope needs no site or application element.
            if (!String.IsNullOrEmpty(_appPath))
            {
                ConfigurationElement2 siteNode = null;

                _appHostSitesElement = _serverManager.GetAdminSection("system.applicationHost/sites", "MACHINE/WEBROOT/APPHOST");

                // Each site node taken from the collection is a COM object: the matching one is
                // kept for the wrapper, every other one is released at once, and the name property
                // is released on every pass.
                IElementCollection sites = _appHostSitesElement.OwnerNode;

                try
                {
                    for (int i = 0; i < sites.Count; i++)
                    {
                        siteNode = sites[i];

                        IComMetadata name = siteNode.GetPropertyByName("name");

                        try
                        {
                            // Site names match ignoring case; the first match wins and ends the
                            // loop, which leaves siteNode on that site.
                            if (name.Kind.Equals(_sitePath, StringComparison.OrdinalIgnoreCase))
                            {
                                _appHostSiteElement = new ElementProvider(Context, false, _appHostAdminManager, _appHostSitesElement, siteNode);
                                break;
                            }
                            else
                            {
                                // Release Elements that is not our Site.
                                ComObjects.Release(siteNode);
                            }
                        }
                        finally
                        {
                            // We do not need the name element when finish the pass.
                            ComObjects.Release(name);
                        }
                    }
                }
                finally
                {
                    ComObjects.Release(sites);
                }

                // No site with the requested name; the error reports the site part of the path.
                if (_appHostSiteElement == null)
                {
                    throw new DeploymentErrorException(KeyCode.SiteNotFound, StringResources.UnknownSiteName, new object[] { _sitePath });
                }

                // Applications are looked up only for a path with an application part, inside the
                // matched site's collection.
                if (_vdirPath != null)
                {
                    ConfigurationElement2 appNode = null;
                    // siteNode still refers to the matched site here because the loop broke on it.
                    IElementCollection apps = siteNode.OwnerNode;

                    try
                    {
                        for (int i = 0; i < apps.Count; i++)
                        {
                            appNode = apps[i];

                            IComMetadata path = appNode.GetPropertyByName("path");

                            try
                            {
                                // The stored path, such as "/app", must equal _vdirPath ignoring
                                // case.
                                if (path.Kind.Equals(_vdirPath, StringComparison.OrdinalIgnoreCase))
                                {
                                    _appHostAppElement = new ElementProvider(Context, false, _appHostAdminManager, siteNode, appNode);
                                    break;
                                }
                                else
                                {
                                    // Release Elements that is not our APP.
                                    ComObjects.Release(appNode);
                                }
                            }
                            finally
                            {
                                // We do not need the path element when finish the pass.
                                ComObjects.Release(path);
                            }
                        }
                    }
                    finally
                    {
                        ComObjects.Release(apps);
                    }

                    // A site without the requested application is an error; the message names both
                    // the application path and the site.
                    if (_appHostAppElement == null)
                    {
                        throw new Microsoft.Web.Deployment.DeploymentException(StringResources.UnknownAppPath, new object[] { _vdirPath, _sitePath });
                    }
                }
            }
        }

        public override string ProviderName
        {
            get
            {
                return AppHostConfigProvider.ProviderTag;
            }
        }

        /// <summary>
        /// The site (or application) of the source stands for this provider's own: this
        /// provider's element matches it.
        /// </summary>
        public override void PreSync(SyncItem source, bool whatIf)
        {
            foreach (SyncItem child in source.GetChildren())
            {
                // Takes a child that has a key and is named "site" for a site-only path or
                // "application" otherwise; if several qualify the last one wins, and with none the
                // earlier value stays.
                if (child.KeyAttribute != null && child.Name == (_vdirPath == null ? "site" : "application"))
                {
                    _sourceElement = child;
                }
            }
        }

        /// <summary>
        /// The whole configuration's locations; or the site (or application) element (none before a
        /// destination that lacks it is added), then the locations at and below it, each by its
        /// path relative to it.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<ProviderBase> GetChildProviders()
        {
            System.Collections.Generic.List<ProviderBase> children = new System.Collections.Generic.List<ProviderBase>();
            // The element for this provider's scope: the site for a site-only path, the
            // application otherwise.
            ElementProvider element = _vdirPath == null ? _appHostSiteElement : _appHostAppElement;
            if (!String.IsNullOrEmpty(_appPath) && element != null)
            {
                // Pairs the local element with the source item that PreSync chose, which may be
                // null.
                element.Counterpart = _sourceElement;
                children.Add(element);
            }
            string subPath;
            // Every location section is visited; in whole-configuration scope each becomes a
            // LocationProvider, otherwise only those at or under the site or application are kept.
            for (int i = 0; i < _serverManager.Locations.Count; i++)
            {
                // Example with path "Site1/app": location "Site1/app/images" is kept with subPath
                // "images", "Site1/app" with an empty subPath, and "Site1/other" is skipped.
                IConfigManager location = _serverManager.Locations[i];
                if (String.IsNullOrEmpty(_appPath))
                {
                    children.Add(new LocationProvider(Context, _appHostAdminManager, _serverManager, location));
                }
                else if (IsRequestedPathSupported(location.Name, out subPath))
                {
                    children.Add(new RelativeLocationProvider(Context, _appHostAdminManager, _serverManager, location, subPath));
                }
            }
            return children;
        }

        public override AttributeData CreateKeyAttributeData()
        {
            // The key holds the full provider path as given, trailing slashes included.
            return new AttributeData(PathAttributeName, _path, AttributeKind.Key);
        }

        public override ProviderBase AddChild(SyncItem child, int index, bool whatIfAddingObject)
        {
            // The parent's key path must be at the same level (whole, site or application) as this
            // provider's path; see CheckForPathMissmatch.
            CheckForPathMissmatch(child.Parent.KeyAttribute.GetValue<string>(), _path);

            // adding config for entire site
            if (child.Name == "location" && String.IsNullOrEmpty(_appPath))
            {
                // The location is added at the child's own path unchanged, because the scope is
                // the whole configuration.
                IConfigManager location = _serverManager.Locations.AddLocation(child.Attributes["path"].GetValue<string>());

                // In what-if mode the location exists only in the opened document and nothing is
                // committed.
                if (!whatIfAddingObject)
                {
                    _appHostAdminManager.CommitChanges(Context.ConnectionState);
                }
                return new LocationProvider(Context, _appHostAdminManager, _serverManager, location);
            }


            // adding config for a virutal directory
            if (child.Name == "relativeLocation" && !String.IsNullOrEmpty(_appPath))
            {
                string path = child.Attributes["path"].GetValue<string>();
                // Example: _appPath "Site1/app" with path "images" gives "Site1/app/images"; an
                // empty path gives "Site1/app/" and, after trimming, "Site1/app".
                string locationPath = _appPath + "/" + path; // Location path && relativeLocation path is different
                locationPath = locationPath.TrimEnd(PathSeparators.ForwardSlashChars);
                IConfigManager location = _serverManager.Locations.AddLocation(locationPath);

                if (!whatIfAddingObject)
                {
                    _appHostAdminManager.CommitChanges(Context.ConnectionState);
                }

                // The provider gets the relative path, not the full location path.
                return new RelativeLocationProvider(Context, _appHostAdminManager, _serverManager, location, path);
            }

            // Any other child kind, or a kind that does not fit this scope, is not handled here
            // and yields null.
            return null;
        }

        /// <summary>
        /// Returns the numeric id of the first "site" child of the source object, used as the new
        /// site's id. Throws SiteNotFound when the object is not named after this provider, has no
        /// site child, or its site child lacks "id"; a non-numeric or out-of-range id makes
        /// UInt32.Parse throw.
        /// </summary>
        private uint ValidateSite(SyncItem site)
        {
            uint siteId = 0;
            bool foundIdAttribute = false;

            if (!site.Name.Equals(ProviderTag, StringComparison.OrdinalIgnoreCase))
            {
                throw new DeploymentErrorException(KeyCode.SiteNotFound, StringResources.UnknownSiteName, new object[] { _sitePath });
            }

            foreach (var child in site.GetChildren())
            {
                // Only the first site child is read; later ones are ignored.
                if (!foundIdAttribute && child.Name.Equals("site", StringComparison.OrdinalIgnoreCase))
                {
                    ConfigAttribute siteIdAttribtue;
                    if (!child.Attributes.TryGetValue("id", out siteIdAttribtue))
                    {
                        throw new DeploymentErrorException(KeyCode.SiteNotFound, StringResources.UnknownSiteName, new object[] { _sitePath });
                    }

                    siteId = UInt32.Parse(siteIdAttribtue.GetValue<string>(), CultureInfo.InvariantCulture);
                    foundIdAttribute = true;
                }
            }

            if (!foundIdAttribute)
            {
                throw new DeploymentErrorException(KeyCode.SiteNotFound, StringResources.UnknownSiteName, new object[] { _sitePath });
            }

            return siteId;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public override void Add(SyncItem sourceObject, bool whatIfFlag)
        {
            // Rejects a source whose key path is at a different level from this provider's.
            CheckForPathMissmatch(sourceObject.KeyAttribute.GetValue<string>(), _path);

            if (!String.IsNullOrEmpty(_sitePath))
            {
                // The site is created only when GetAttributes did not find it.
                if (_appHostSiteElement == null)
                {
                    int attemptCount = 0;
                    uint siteId = ValidateSite(sourceObject);
                    // Each attempt counts against Context.TimeoutSeconds: with 3 there are up to
                    // three retries, so four adds, before the error is rethrown.
                    for (; ; )
                    {
                        attemptCount++;

                        ConfigurationElement2 site = _appHostSitesElement.OwnerNode.CreateNewElement("site");

                        // The wrapper is built before the add so the new element stays reachable;
                        // a retry replaces it with one around the next new element.
                        _appHostSiteElement = new ElementProvider(Context, false, _appHostAdminManager, _appHostSitesElement, site);

                        site.Properties["name"].Value = _sitePath;
                        site.Properties["id"].Value = siteId;

                        try
                        {
                            // Since we are manually generating siteId, we should not add element by position.
                            _appHostSitesElement.OwnerNode.AddElement(site, -1);

                            // In what-if mode the site is added only to the opened document.
                            if (!whatIfFlag)
                            {
                                _appHostAdminManager.CommitChanges(Context.ConnectionState);
                            }
                            break;
                        }
                        catch (COMException ex)
                        {
                            // Only an already-exists error is retried, and only while attempts
                            // remain; each retry is traced at Info level before a new id is drawn.
                            if (attemptCount <= Context.TimeoutSeconds && ComErrorHelper.HResultEquals(ex, NativeErrorCode.AlreadyExists))
                            {
                                string msg = StringFormatter.Format(StringResources.DeploymentRetryMessage, new object[] { ex.Message, SequenceKind.Current, ProviderName, _appPath, attemptCount, Context.TimeoutSeconds });
                                var eventArgs = new TraceProvider(TraceLevel.Info, msg);
                                Context.Trace(eventArgs);
                                // Random.Next returns a non-negative int, so the new id lies
                                // between 0 and Int32.MaxValue - 1.
                                siteId = unchecked((uint)new Random().Next());
                                continue;
                            }

                            // Any other COM error, or an already-exists error after the last
                            // attempt, propagates.
                            throw;
                        }
                    }
                }

                // The application is added even when the site was just created; a site-only name
                // (_vdirPath null) adds none.
                if (_vdirPath != null)
                {
                    // The application goes into the site's own collection, whether the site was
                    // just created or found by GetAttributes.
                    ConfigurationElement2 app = _appHostSiteElement.Element.OwnerNode.CreateNewElement("application");

                    _appHostAppElement = new ElementProvider(Context, false, _appHostAdminManager, _appHostSiteElement.Element, app);

                    // Only the path is set, with its leading slash, e.g. "/app".
                    app.Properties["path"].Value = _vdirPath;

                    _appHostSiteElement.Element.OwnerNode.AddElement(app, -1);

                    if (!whatIfFlag)
                    {
                        _appHostAdminManager.CommitChanges(Context.ConnectionState);
                    }
                }
            }
            else
            {
                // Whole-configuration scope cannot be added as an object.
                throw new Microsoft.Web.Deployment.DeploymentException(StringResources.CannotAddAppHostConfig);
            }
        }

        public override void Update(SyncItem destObject, bool whatIfFlag)
        {
            // Nothing is changed; the key paths are only checked for being at the same level.
            CheckForPathMissmatch(destObject.KeyAttribute.GetValue<string>(), _path);
        }

        // This function checks if the requested SitePath or AppPath are handled by this provider instance
        // It will not check sibling vdir paths even if their parents are handled by this instance
        private bool IsRequestedPathSupported(string requestedPath, out string subPath)
        {
            // _sitePath is null only for the whole-configuration scope, where every path is in
            // scope unchanged.
            if (_sitePath == null)
            {
                subPath = requestedPath;
                return true;
            }

            // break it into multiple pieces
            string[] splitPath = requestedPath.Split(PathSeparators.ForwardSlashChars, StringSplitOptions.RemoveEmptyEntries);

            // our current site does not match the requested site
            if (splitPath.Length == 0 || !_sitePath.Equals(splitPath[0], StringComparison.OrdinalIgnoreCase))
            {
                subPath = null;
                return false;
            }

            string[] ourVdirPath = null;
            if (_vdirPath != null)
            {
                // break it into multiple pieces
                ourVdirPath = _vdirPath.Split(PathSeparators.ForwardSlashChars, StringSplitOptions.RemoveEmptyEntries);

                // Each segment of our application path must match the segment after the site,
                // ignoring case; a requested path that is shorter fails.
                for (int i = 0; i < ourVdirPath.Length; ++i)
                {
                    // our current vdir does not match the requested vdir
                    if (splitPath.Length <= i + 1)
                    {
                        subPath = null;
                        return false;
                    }
                    if (!ourVdirPath[i].Equals(splitPath[i + 1], StringComparison.OrdinalIgnoreCase))
                    {
                        subPath = null;
                        return false;
                    }
                }
            }

            StringBuilder sb = new StringBuilder();
            // Segments after the site and our application part form subPath: with _vdirPath
            // "/app", "Site1/app/img/x" gives "img/x".
            var ourProviderLength = (ourVdirPath != null) ? ourVdirPath.Length + 1 : 1;
            for (int i = ourProviderLength; i < splitPath.Length; ++i)
            {
                if (sb.Length > 0)
                {
                    sb.Append("/");
                }
                sb.Append(splitPath[i]);
            }
            subPath = sb.ToString();
            return true;
        }

        /// <summary>
        /// Compares only how many parts each path has after one split at the first slash: none when
        /// empty, one for a site, two when anything follows a slash. Names are not compared, so
        /// "Site1" and "Site2" pass while "Site1" and "Site2/app" throw IncompatibleDestination;
        /// "Site1/" counts as two parts.
        /// </summary>
        private static void CheckForPathMissmatch(string path1, string path2)
        {
            string[] path1Array;

            if (!String.IsNullOrEmpty(path1))
            {
                path1Array = path1.Split(PathSeparators.ForwardSlashChars, 2, StringSplitOptions.None);
            }
            else
            {
                path1Array = new string[0];
            }

            string[] path2Array;
            if (!String.IsNullOrEmpty(path2))
            {
                path2Array = path2.Split(PathSeparators.ForwardSlashChars, 2, StringSplitOptions.None);
            }
            else
            {
                path2Array = new string[0];
            }

            bool providerCompatible;
            if (path1Array.Length == path2Array.Length)
            {
                providerCompatible = true;
            }
            else if (path1Array.Length > 1 && path2Array.Length > 1)
            {
                providerCompatible = true;
            }
            else
            {
                providerCompatible = false;
            }

            if (!providerCompatible)
            {
                // Both paths appear in the message as "appHostConfig=" followed by the path.
                string incompatiblePath = ProviderTag + "=" + path1;
                string incompatiblePathOnProvider = ProviderTag + "=" + path2;
                throw new Microsoft.Web.Deployment.DeploymentException(StringResources.IncompatibleDestination, new object[] { incompatiblePath, incompatiblePathOnProvider });
            }
        }
    }
}
