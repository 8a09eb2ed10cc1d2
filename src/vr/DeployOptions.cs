using System;

namespace vr
{
    /// <summary>
    /// What a deployment of an application syncs: its web.config, parameter files, App_Data,
    /// parameters, connection strings and files. UseProviderDefault leaves the choice to the
    /// provider.
    /// </summary>
    [Flags]
    public enum DeployOptions
    {
        None = 0,
        WebConfig = 1,
        ParameterFiles = 2,
        AppData = 4,
        Parameters = 8,
        ConnectionStrings = 16,
        Files = 32,
        Reset = 64,
        All = WebConfig | ParameterFiles | AppData | Parameters | ConnectionStrings | Files,
        UseProviderDefault = 128
    }
}
