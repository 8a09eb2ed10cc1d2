using System;
using System.IO;
using aag;
using acp;
using d;
using Deployment.Resources;
using Deployment.Session;
using Keys;
using PathUtilities;
using Providers4;
using an;
using xj;
using zg;

namespace Deployment.Directory
{
    /// <summary>
    /// Base for providers whose name is either a full file system path or a path that is converted
    /// to an app host path.
    /// </summary>
    internal abstract class DirectoryProvider : ProviderBase
    {
        private string _path;

        protected abstract KeyCode ErrorCategory { get; }

        internal DirectoryProvider(ProviderInfo providerSettings, DeploymentContext baseOptions)
            : base(providerSettings, baseOptions)
        {
            string path = providerSettings.Name;
            if (string.IsNullOrEmpty(path))
            {
                _path = string.Empty;
            }
            else
            {
                // Environment variables are expanded before trimming, so "%X%\dir " becomes the
                // expanded directory without the trailing space.
                _path = System.Environment.ExpandEnvironmentVariables(path).Trim();
            }
        }

        protected string ExpandedPath
        {
            get
            {
                return _path;
            }
        }

        internal string ResolvePath()
        {
            string appHostPath;
            if (IsPlainPath)
            {
                appHostPath = ExpandedPath;
            }
            else
            {
                appHostPath = IisUtility.ConvertMetabasePathToAppHostPath(ExpandedPath, Context);
            }
            return appHostPath;
        }

        protected bool IsPlainPath
        {
            get
            {
                return PathHelper.IsFullyQualified(ExpandedPath);
            }
        }

        internal void CheckNodeExists(out bool needEnsureNodeExistsUsingDirOrParentDir)
        {
            needEnsureNodeExistsUsingDirOrParentDir = false;

            string appHostPath = ResolvePath();

            EnsureNodeExists(appHostPath, out needEnsureNodeExistsUsingDirOrParentDir);
        }

        /// <summary>
        /// The object of a node below this one, made from its settings (the name and rule context
        /// label it).
        /// </summary>
        protected ProviderBase AddNode(Deployment.Settings.ProviderSettings settings, string name, RuleContexts.RuleContext ruleContext)
        {
            ProviderInfo info = new ProviderInfo(settings);
            return info.Application.CreateProvider(info, Context);
        }

        protected virtual void EnsureNodeExists(string appHostPath, out bool needEnsureNodeExistsUsingDirOrParentDir)
        {
            needEnsureNodeExistsUsingDirOrParentDir = false;
            try
            {
                FileAttributes attributes = FileOperations.GetAttributes(appHostPath);
                if ((attributes & FileAttributes.Directory) == FileAttributes.Directory)
                {
                    // This is set only for an existing directory. For an existing file it stays
                    // false, and no error is thrown.
                    needEnsureNodeExistsUsingDirOrParentDir = true;
                }
            }
            catch (IOException exception)
            {
                if (ComErrorHelper.HResultEquals(exception, NativeErrorCode.FileNotFound))
                {
                    // For file-not-found, the inner exception is dropped, leaving only the
                    // message. Any other IOException is kept as the inner exception.
                    exception = null;
                }

                string directoryErrorMessage = StringFormatter.Format(StringResources.FileNotFound_FileName, new object[] { appHostPath });
                // The user-facing message names the path as configured, and the detail names the
                // resolved path.
                string errorMessage = StringFormatter.Format(StringResources.FileNotFound_FileName, new object[] { _path });

                throw new DeployException(exception, ErrorCategory,
                    errorMessage,
                    directoryErrorMessage);
            }
        }
    }
}
