namespace App.IisVersions
{
    /// <summary>
    /// Temporary: the one member of IisVersionChecks (App/IisVersions/IisVersionChecks.cs, not yet
    /// in the build) that the remote agent calls, copied from it. This file is deleted when that
    /// file comes into the build.
    /// </summary>
    internal static class IisVersionChecks
    {
        internal static bool IsSecondaryMode()
        {
            return ip.DeploymentProviderRegistry.OperationMode == Visibility.Visibility2.Secondary;
        }
    }
}
