/*
 * Blocks syncing a metaKey item onto an older operating system. Before the sync it checks the
 * context's source object, and during the sync it checks each source item. When the OS major
 * version is 5 or less and the item is named "metaKey", it loads cached system info and throws a
 * deployment exception if the reported IIS major version is above 5. The rule always reports
 * itself as enabled.
 */
namespace MetakeyRules
{
  using System;
  using App.SystemInfoCache;
  using Deployment.Resources;
  using fy;
  using gv;
  using kc;
  using States;
  using SyncEngine;
  using TargetAttributes;

  [EnumTarget]
  internal class MetakeyRule : SyncRule
  {
    public override bool IsEnabled 
    {
      get { return true; }
    }

    public override void PreSync(SyncContext syncContext)
    {
      CommandArgumentsFixDestination(syncContext, syncContext.SourceObject);
    }

    public override void SyncSource(SyncContext syncContext, SyncItem sourceObject, ref bool changeFound)
    {
      CommandArgumentsFixDestination(syncContext, sourceObject);
    }

    private static void CommandArgumentsFixDestination(SyncContext syncContext, SyncItem sourceObject)
    {
      // Example: OS major version 5 with an IIS major version of 6 throws, and both numbers go
      // into the message; OS major version 6 skips the check entirely.
      int osMajorVersion = Environment.OSVersion.Version.Major;
      // On an operating system of version 5 or less, a metakey from a newer IIS version cannot be synced.
      if (osMajorVersion <= 5 && sourceObject.Name == "metaKey")
      {
        // A null result means no system info was available, and the item passes without error.
        OperatingSystemInfo configMetaKey = SystemInfoCache2.GetOrLoadSystemInfo(syncContext, ToggleState.Off);

        if (configMetaKey != null)
        {
          if (configMetaKey.IisMajorVersion > 5)
          {
            // throw an Exception
            throw new Microsoft.Web.Deployment.DeploymentException(StringResources.DependencyCheckVersionsIncompat, new object[] { configMetaKey.IisMajorVersion, osMajorVersion });
          }
        }
      }
    }

    public override string DisplayName
    {
      get { return StringResources.FriendlyNameMetakeyToIIS6; }
    }

    public override string Description2
    {
      get { return StringResources.DescriptionMetakeyToIIS6; }
    }

    public override string ProviderName
    {
      get { return "MetakeyToIIS6"; }
    }
  }
}
