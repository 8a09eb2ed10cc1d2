/*
 * Keeps five help and release-notes addresses as constants. All use the same redirect host and
 * differ only in the numeric identifier in their query string.
 */
namespace Constants.HelpLinks
{
    internal static class HelpLinkUrls
    {
        internal const string SetupHelpUrl = "https://go.microsoft.com/fwlink/?LinkId=178034";
        internal const string ConfigHelpUrl = "https://go.microsoft.com/fwlink/?LinkId=178035";
        internal const string ErrorHelpUrl = "https://go.microsoft.com/fwlink/?LinkId=178036";
        internal const string UpgradeHelpUrl = "https://go.microsoft.com/fwlink/?LinkId=178587";
        internal const string ReleaseNotesUrl = "https://go.microsoft.com/fwlink/?LinkId=221672";
    }
}
