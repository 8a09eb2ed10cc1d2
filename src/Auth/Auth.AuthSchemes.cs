/*
 * Holds the Bearer authentication scheme name, which is written before a token.
 */
namespace Auth {
    internal static class AuthSchemes {
        internal const string BearerScheme = "Bearer";
    }
}
