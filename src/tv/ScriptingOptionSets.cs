using System;
using System.Collections.Generic;

namespace tv
{
    /// <summary>
    /// The settings of the database providers that set a library's options of the same name,
    /// filled from those options' types as the providers' settings are listed
    /// (DorvoDexExecutor.CollectProperties): SMO's ScriptingOptions (jle, which the script planner
    /// takes too as jlf), SQL CE's ScriptOptions (jlh) and DacFx's deploy options.
    /// </summary>
    internal static class ScriptingOptionSets
    {
        internal static readonly Dictionary<string, string> jle = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        internal static readonly Dictionary<string, string> jlh = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        internal static readonly Dictionary<string, string> PublishMethodParameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        internal static Dictionary<string, string> jlf
        {
            get { return jle; }
        }
    }
}
