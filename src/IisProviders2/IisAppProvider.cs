/*
 * Registers the iisApp provider, which describes a web application at a path. CreateManifestObject
 * builds a manifest keyed by that path with two children. The first is a createApp entry that
 * carries the target's app pool setting values and is resolved by ApplicationProvider. The second
 * is a contentPath entry for the same path, built by the provider context. Create hands operations
 * to qq.AppOperation.
 */
using System.Collections.Generic;
using Applications;
using AppPools;
using Deployment.Resources;
using Deployment.Session;
using Deployment.Settings;
using Manifests;
using Permissions;
using ProviderContexts;
using Providers4;

namespace IisProviders2
{
    [mr.ProviderAttribute]
    internal class IisAppProvider : yb.ProviderBase, IManifestFactory
    {
        public const string IisAppName = "iisApp";

        public override string Name
        {
            get { return IisAppName; }
        }

        protected override acp.ProviderBase Create(ProviderInfo contentSourceBase, DeploymentContext settings)
        {
            return new qq.AppOperation(contentSourceBase, settings, contentSourceBase.Name);
        }

        public dd.IManifestObject CreateManifestObject(ProviderInfo info, ProviderContext context)
        {
            // Both the root and createApp are keyed by a path attribute equal to info.Name.
            dd.IManifestObject manifest = new dd.IManifestObject(info, IisAppName);
            manifest.KeyAttribute = new nb.AttributeData("path", info.Name, pe.AttributeKind.Key);
            dd.IManifestObject createApp = new dd.IManifestObject("createApp");
            createApp.KeyAttribute = new nb.AttributeData("path", info.Name, pe.AttributeKind.Key);
            createApp.TypeName = "createApp";

            // Only settings whose target value is non-null are copied, as strings. A setting with
            // no value adds no attribute to createApp.
            foreach(string keyName in AppPoolSetting.SettingNames)
            {
                mf.ComponentSetting appSettings = info.Target[keyName];
                if(appSettings.Value != null)
                {
                    string value = appSettings.Value.ToString();
                    createApp.Attributes.Add(new nb.AttributeData(keyName, value));
                }
            }

            createApp.Resolver = new ApplicationProvider();
            manifest.Children.Add(createApp);

            // The content child is built through the context from a contentPath settings object
            // that points at the same path, and its TypeName is then set.
            ProviderSettings ap = new ProviderSettings("contentPath");
            ap.Path = info.Name;
            dd.IManifestObject contentPath = context.CreateManifest(ap);
            contentPath.TypeName = "contentPath";
            manifest.Children.Add(contentPath);

            return manifest;
        }

        public override ach.DeploymentSetting[] GetSupportedSettings()
        {
            // 4 is only the initial capacity; GetAllSettings can add any number of settings.
            List<ach.DeploymentSetting> ret = new List<ach.DeploymentSetting>(4);

            ret.Add(new IisProviders.AppCreationSkipProvider());
            ret.AddRange(AppPoolSetting.GetAllSettings());
            ret.Add(new AppOfflineSettings.AppOfflineSetting(IisAppName));
            ret.Add(new App.Security.WebConfigEncryptProvider(IisAppName));
            ret.Add(new PackageTimestamps.SyncTimestampSetting(IisAppName));

            return ret.ToArray();
        }

        public override string DisplayName
        {
            get { return StringResources.WebApplicationProviderDescription; }
        }

        public override string SiteName 
        {
            // A fixed sample site and application path that does not depend on any input.
            get { return "Default Web Site/My Application"; }
        }

        public override string Description
        {
            get { return StringResources.ProviderFriendlyNameApplication; }
        }

        public override PermissionFlags ProviderKind
        {
            get { return PermissionFlags.IisApplication; }
        }
    }
}
