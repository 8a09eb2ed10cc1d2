namespace WaitSettings
{
    /// <summary>
    /// Setting for the number of wait attempts.
    /// </summary>
    internal class WaitAttemptsSetting : uz.ConfigurationSection
    {
        internal const string WaitAttemptsKey = "waitAttempts";

        /// <summary>
        /// The second argument is passed as true to the base setting.
        /// </summary>
        public WaitAttemptsSetting(string errorDescription)
            : base(WaitAttemptsSetting.WaitAttemptsKey, true, errorDescription)
        {
        }
    }
}
