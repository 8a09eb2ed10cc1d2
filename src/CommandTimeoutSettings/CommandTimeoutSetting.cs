/*
 * Declares the commandTimeout configuration section, handing its name, true and the given path to
 * the ConfigurationSection base.
 */
using System;
using uz;

namespace CommandTimeoutSettings
{
    [Serializable]
    internal class CommandTimeoutSetting : ConfigurationSection
    {
        internal const string CommandTimeoutName = "commandTimeout";

        public CommandTimeoutSetting(string path)
            : base(CommandTimeoutSetting.CommandTimeoutName, true, path)
        {
        }
    }
}
