/*
 * Holds property-name strings for paths, application pools, application root and isolation, and
 * the name and password pairs for the WAM and anonymous accounts. The stored strings can differ in
 * case from the constant names: WamUserNameKey holds WAMUserName.
 */
namespace AppPools2 {
    internal static class AppPoolConfigKeys {
        internal const string PathKey = "Path";
        internal const string AppPoolIdKey = "AppPoolId";
        internal const string AppPoolIdentityTypeKey = "AppPoolIdentityType";
        internal const string WamUserNameKey = "WAMUserName";
        internal const string WamUserPassKey = "WAMUserPass";
        internal const string AppRootKey = "AppRoot";
        internal const string AppIsolatedKey = "AppIsolated";
        internal const string AnonymousUserNameKey = "AnonymousUserName";
        internal const string AnonymousUserPassKey = "AnonymousUserPass";
    }
}
