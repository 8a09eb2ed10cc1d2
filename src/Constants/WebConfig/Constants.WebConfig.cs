/*
 * Names used to navigate web.config XML. SystemWebAuthenticationPath joins SystemWebElement and
 * AuthenticationElement with a slash to form a single section path.
 */
namespace Constants.WebConfig
{
    static class WebConfigNames
    {
        internal const string ConfigurationElement = "configuration";
        internal const string LocationElement = "location";
        internal const string SystemWebElement = "system.web";
        internal const string AuthenticationElement = "authentication";
        internal const string SystemWebAuthenticationPath = "system.web/authentication";
        internal const string AspNetAuthenticationName = "aspnetauthentication";
    }
}
