using System;
using System.Collections.Generic;

namespace tv
{
    /// <summary>
    /// The settings of the database providers that set a library's options of the same name,
    /// filled from those options' types as the providers' settings are listed
    /// (DorvoDexExecutor.CollectProperties): SMO's ScriptingOptions (SmoScriptingOptions, which the
    /// script planner takes too), SQL CE's ScriptOptions (SqlCeScriptOptions) and DacFx's deploy
    /// options.
    /// </summary>
    internal static class ScriptingOptionSets
    {
        internal static readonly Dictionary<string, string> SmoScriptingOptions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        internal static readonly Dictionary<string, string> SqlCeScriptOptions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        internal static readonly Dictionary<string, string> PublishMethodParameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    }
}
