/*
 * A child provider for a folder whose "packages" subfolder is handled specially. When it lists its
 * children, it replaces the generic child whose path equals mdh combined with "packages" with a
 * ProjectRootChildProvider. When it adds a child, it passes cof a flag telling whether the source
 * key names that folder.
 */
using System;
using System.Collections.Generic;
using acp;
using ax;
using Deployment.Session;
using fy;
using hf;
using nn;
using PathUtilities;
using Providers4;
using xq;

namespace Providers2
{
    internal class PackagesProvider : ChildProviderBase
    {
        internal const string PackagesFolderName = "packages";
        internal PackagesProvider(
            ProviderInfo providerInfo,
            DeploymentContext context,
            string path) : base(providerInfo, context, (ProviderFilter)null, path, (ProviderFolder)null, false)
        {
        }

        public override IEnumerable<ProviderBase> GetChildProviders()
        {
            string packagesPath = PathHelper.CombinePaths(mdh, PackagesProvider.PackagesFolderName);

            // The children are copied into a list so one entry can be replaced in place.
            List<ProviderBase> children = new List<ProviderBase>(base.GetChildProviders());
            for (int i = 0; i < children.Count; i++)
            {
                ChildProviderBase provider = children[i] as ChildProviderBase;
                // Paths are compared ignoring case, and only the first match is replaced.
                if (provider != null && String.Equals(packagesPath, provider.mdh, StringComparison.OrdinalIgnoreCase))
                {
                    // The replacement takes this provider as its parent and reuses the matched
                    // child's mnv and mnu values.
                    children[i] = new ProjectRootChildProvider(
                        provider.mnv,
                        provider.mnu,
                        this,
                        PackagesProvider.PackagesFolderName);
                    break;
                }
            }

            return children;
        }

        public override ProviderBase AddChild(SyncItem source, int pathDepth, bool simulate)
        {
            // The key is compared ignoring case, so "Packages" also counts as the packages folder.
            var isPackagesFolder = String.Equals(source.KeyAttribute.GetValue<string>(), PackagesFolderName, StringComparison.OrdinalIgnoreCase);
            return cof(source, pathDepth, simulate, isPackagesFolder);
        }
    }
}
