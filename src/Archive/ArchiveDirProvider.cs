/*
 * Exposes a provider registered under the key "archiveDir": Create builds a wf.ArchiveObject from
 * the settings and context, handing it the provider name with surrounding whitespace trimmed. The
 * other properties return fixed text from string resources, a fixed example path as SiteName, and
 * the ExistingDirectory permission kind.
 */
using System;
using Deployment.Resources;
using Deployment.Session;
using mr;
using Permissions;
using Providers4;

namespace Archive
{
    [Provider]
    internal class ArchiveDirProvider : yb.ProviderBase
    {
        public const string ArchiveDirKey = "archiveDir";

        public override string Name
        {
            get
            {
                return ArchiveDirKey;
            }
        }

        protected override acp.ProviderBase Create(ProviderInfo providerSettings, DeploymentContext options)
        {
            // Trim drops leading and trailing whitespace, so " archive " and "archive" reach
            // ArchiveObject alike; a null Name throws here.
            return new wf.ArchiveObject(providerSettings, options, providerSettings.Name.Trim());
        }

        public override string DisplayName
        {
            get
            {
                return StringResources.ArchiveProviderDescription;
            }
        }

        public override string SiteName
        {
            get
            {
                return @"c:\myArchiveDir";
            }
        }

        public override string Description
        {
            get
            {
                return StringResources.ProviderFriendlyNameArchive;
            }
        }

        public override PermissionFlags ProviderKind
        {
            get 
            { 
                return PermissionFlags.ExistingDirectory; 
            }
        } 
    }
}
