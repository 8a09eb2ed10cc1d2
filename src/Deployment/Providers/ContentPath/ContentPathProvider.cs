using System;
using aab;
using acp;
using an;
using Delimiters;
using Deployment.Directory;
using Deployment.Resources;
using Deployment.Session;
using Deployment.Settings;
using fy;
using ip;
using Keys;
using mf;
using nb;
using pe;
using ri;
using RuleContexts;
using xe;
using xq;
using zl;

namespace Deployment.Providers.ContentPath
{
    /// <summary>
    /// Object path to a contentPath/approot directory.
    /// </summary>
    class ContentPathProvider : DirectoryProvider
    {

        internal const string ContentPathLibName = "contentPathLib";
        internal const string AppRootFolderName = "approot";
        /// <summary>
        /// Read from the target settings on first use and cached, so later changes to the setting
        /// are not seen by this instance.
        /// </summary>
        bool? _syncPackageTimeStamps = null;
        bool _isContentPath = false;
        internal ContentPathProvider(Providers4.ProviderInfo providerInfo, DeploymentContext context)
            : base(providerInfo, context)
        { }

        public override string ProviderName
        {
            get { return ContentPathProvider.ContentPathLibName; }
        }

        /// <summary>
        /// Returns the path of the object as the user provided it.
        /// </summary>
        public string PhysicalPath
        {
            get { return Info.Name; }
        }

        private bool SyncPackageTimeStamps
        {
            get
            {
                if (!_syncPackageTimeStamps.HasValue)
                {
                    _syncPackageTimeStamps = Info.Target.GetSettingValue<bool>("syncPackageTimeStamps", false);
                }
                return _syncPackageTimeStamps.Value;
            }
        }

        /// <summary>
        /// Turns a site-relative path into the physical path under the approot folder that sits
        /// beside the closest application's folder; a fully qualified path is returned unchanged
        /// after slot resolution.
        /// </summary>
        internal static string ResolvePhysicalPath(string path, DeploymentContext context)
        {
            bool applySlotOnRoot;
            path = DeploymentProviderRegistry.ActiveHost.GetPathFromSiteSlotId(path, context.Credentials, out applySlotOnRoot);

            string physicalPath = path; 

            if (!Paths2.PathHelper.IsFullyQualified(path))
            {
                // Get the physical path of the closest application
                string closestAppPhysicalPath = null;
                string closestAppPath = null;
                string relativePath = null;
                // normalize the path
                path = path.Replace('\\', '/').Trim().Trim(PathSeparators.ForwardSlashChars);

                try
                {
                    using (AppPoolManager srcAdminManager = AppPoolManager.OpenForPath(path, context, true))
                    {
                        closestAppPhysicalPath = srcAdminManager.GetClosestApplicationPhysicalPath(out closestAppPath, out relativePath);

                        // Publishing to a virtual directory is not supported
                        if (relativePath != "/")
                        {
                            throw new EncryptionException(KeyCode.ContentPathLibVirtualDirectory,
                                StringResources.ContentPathLibProviderCannotPublishToVirtualDirectory,
                                StringResources.ContentPathLibProviderCannotPublishToVirtualDirectory);
                        }

                        // The application path is made absolute against the manager root with no
                        // trailing slash, so the prefix test below matches the normalized input
                        // path.
                        closestAppPath = Paths2.PathHelper.CombineUrlPath(srcAdminManager.RootPath, closestAppPath).TrimEnd(PathSeparators.ForwardSlashChars);
                    }

                    // The approot folder sits beside the application's physical folder.
                    physicalPath = PathUtilities.PathHelper.CombinePaths(PathUtilities.PathHelper.GetParentDirectory(closestAppPhysicalPath.TrimEnd(PathSeparators.BackSlashChars)), ContentPathProvider.AppRootFolderName);

                    // The application path must be a prefix of the requested path; any other
                    // position means the mapping cannot be trusted to give the approot location.
                    int indexMatch = path.IndexOf(closestAppPath, StringComparison.OrdinalIgnoreCase);
                    if (indexMatch != 0)
                    {
                        string msg = StringFormatter.Format(StringResources.ContentPathLibProviderCouldNotFindApprootFolderClient, new object[] { path });
                        throw new EncryptionException(KeyCode.ContentPathLibApprootNotFound, msg,
                            StringFormatter.Format(StringResources.ContentPathLibProviderCouldNotFindApprootFolderServer, new object[] { path, closestAppPath, closestAppPhysicalPath }));
                    }

                    // Replaces the App Path portion with "" to get a path relative to the approot folder
                    string restOfPath = path.Remove(indexMatch, closestAppPath.Length);
                    restOfPath = restOfPath.Trim(PathSeparators.SlashChars);

                    physicalPath = PathUtilities.PathHelper.CombinePaths(physicalPath, restOfPath).Replace('/', '\\');
                }
                catch (Exception ex)
                {
                    // Errors already in deployment form pass through untouched; anything else is
                    // reported as an approot lookup failure with the original as inner exception.
                    if (ex is DeploymentBaseException || ex is EncryptionException)
                    {
                        throw;
                    }
                    string message = StringFormatter.Format(StringResources.ContentPathLibProviderCouldNotFindApprootFolderClient, new object[] { path });
                    throw new EncryptionException(ex, KeyCode.ContentPathLibApprootNotFound, message, message);
                }
            }

            return physicalPath;
        }
        
        public override AttributeData CreateKeyAttributeData() {
            return new AttributeData("path", PhysicalPath, AttributeKind.Key);
        }

        public override void GetAttributes(AttributeWriter objNode)
        {
            string contentPathLibAppRootPath = ResolvePhysicalPath(PhysicalPath, Context);
            // Sets the content-path flag as a side effect of checking that the approot node
            // exists.
            EnsureNodeExists(contentPathLibAppRootPath, out _isContentPath);
        }

        /// <summary>
        /// The approot folder the path maps to (a fully qualified path: that folder) is the
        /// object's child.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<ProviderBase> GetChildProviders()
        {
            yield return AddAppRootNode();
        }

        /// <summary>
        /// Only records whether the incoming item has a dirPath child; no content is written here.
        /// </summary>
        public override void Add(SyncItem listNode, bool continueOnError)
        {
            foreach (var child in listNode.GetChildren())
            {
                if (child.Name == "dirPath")
                {
                    _isContentPath = true;
                }
            }
        }

        /// <summary>
        /// Only dirPath children are handled, mapped to the approot folder; any other child kind
        /// yields null.
        /// </summary>
        public override ProviderBase AddChild(SyncItem childNode, int childActionMode, bool continueOnError)
        {
            if (childNode.Name == "dirPath")
                return AddAppRootNode();
            else
                return null;
        }

        private ProviderBase AddAppRootNode()
        {
            var appRootNode = new ProviderSettings("dirPath") { Path = ResolvePhysicalPath(PhysicalPath, Context) };
            
            // When package timestamps are not synced, the approot folder is marked as an app root.
            if (!SyncPackageTimeStamps)
            {
                ComponentSetting isAppRoot = null;
                if (appRootNode.Components.TryGetItem("isAppRoot", out isAppRoot))
                {
                    isAppRoot.Value = true;
                }
            }

            // Traversal is switched on so the children of the approot folder are synced, not only
            // the folder itself.
            ProviderBase subNode = AddNode(appRootNode, "contentPathLibapproot", new RuleContext(PhysicalPath));
            ((ProviderFilter)(object)subNode).Traverse = true;
            return subNode;
        }

        /// <summary>
        /// The following message will be shown to the user to indicate
        /// an Add operation.  Users may rewrite to ensure a consistent message.
        /// </summary>
        /// <param name="path">The fully-qualified target name about to be Added.</param>
        /// <returns>The rewritten message for the user.</returns>
        public override string GetAddChildMessage(string providerName, string path)
        {
            return GetAddMessage(path);
        }

        public override string GetAddMessage(string path)
        {
            // A null path is shown as empty text instead of failing the format.
            if (path == null) path = String.Empty;

            return StringFormatter.Format(StringResources.ContentPathLibProviderAddMessage, new object[] { path });
        }

        /// <summary>
        /// The following message will be shown to the user to indicate
        /// a Delete operation.  Users may rewrite to ensure a consistent message.
        /// </summary>
        /// <param name="path">The full path of the target name about to be deleted.</param>
        /// <returns>The rewritten message for the user.</returns>
        public override string GetDeleteMessage(string path)
        {
            if (path == null) path = String.Empty;

            return StringFormatter.Format(StringResources.ContentPathLibProviderDeleteMessage, new object[] { path });
        }

        /// <summary>
        /// The following message will be shown to the user to indicate
        /// an Update operation.  Users may rewrite to ensure a consistent message.
        /// </summary>
        /// <param name="path">The fully-qualified target name about to be Updated.</param>
        /// <returns>The rewritten message for the user.</returns>
        public override string GetUpdateMessage(string path)
        {
            if (path == null) path = String.Empty;
            return StringFormatter.Format(StringResources.ContentPathLibProviderUpdateMessage, new object[] { path });
        }

        /// <summary>
        /// Returns the error category of this provider.
        /// </summary>
        protected override KeyCode ErrorCategory
        {
            // Errors raised through this provider are classed as object-not-found.
            get { return KeyCode.ObjectNotFound; }
        }
    }
}
