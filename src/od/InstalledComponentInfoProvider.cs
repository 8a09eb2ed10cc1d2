/*
 * A provider named "installedComponentInfo" with no key attribute, plus two registry helpers. A
 * component key counts as installed when it exists and has a "Version" value. A setup-UI flag is
 * set when the named value equals the integer 1.
 */
namespace od
{
  using System;
  using Microsoft.Win32;
  using Deployment.Session;
  using nb;

  internal class InstalledComponentInfoProvider : acp.ProviderBase
  {
    public InstalledComponentInfoProvider(DeploymentContext context) : base(context)
    {
    }

    public override string ProviderName
    {
      get { return "installedComponentInfo"; }
    }

    public override AttributeData CreateKeyAttributeData()
    {
      return null;
    }

    private bool IsInstalled(RegistryKey hRegSubKeyComponent)
    {
      if (hRegSubKeyComponent != null)
      {
        return hRegSubKeyComponent.GetValue("Version") != null;
      }
      return false;
    }

    private static bool IsSetupUI(RegistryKey key, string keyName)
    {
      // A missing value defaults to 0 and reads as false; a value stored as the string "1" also
      // reads false, because Equals compares against a boxed int.
      return key.GetValue(keyName, 0).Equals(1);
    }
  }
}
