namespace uu
{
    /// <summary>
    /// waitInterval: the milliseconds of each wait for a command to exit, a non-negative number.
    /// </summary>
    internal class CommandSetting : uz.ConfigurationSection
    {
        internal const string WaitIntervalName = "waitInterval";

        public CommandSetting(string providerName)
            : base(WaitIntervalName, true, providerName)
        {
        }
    }
}
