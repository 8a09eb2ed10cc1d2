/*
 * Defines names for the DorvoDex request protocol: message keys that begin with "DorvoDex.", HTTP
 * header names, a content type, and version strings sent with requests.
 */
namespace Constants.DorvoDexProtocol
{
    internal static class DorvoDexProtocolNames
    {
        /// <summary>
        /// Prefix is private, and every key below spells "DorvoDex." out in full instead of
        /// building on it, so changing Prefix changes none of those keys.
        /// </summary>
        private const string Prefix = "DorvoDex.";
        internal const string BaseOptionsKey = "DorvoDex.BaseOptions";
        internal const string ExceptionMessageKey = "DorvoDex.ExceptionMessage";
        internal const string ExceptionKey = "DorvoDex.Exception";
        internal const string ExceptionTimeStampKey = "DorvoDex.ExceptionTimeStamp";
        internal const string MethodKey = "DorvoDex.Method";
        internal const string PrefetchPayloadKey = "DorvoDex.PrefetchPayload";
        internal const string ProviderOptionsKey = "DorvoDex.ProviderOptions";
        internal const string SyncOptionsKey = "DorvoDex.SyncOptions";
        internal const string VersionMinKey = "DorvoDex.VersionMin";
        internal const string VersionMaxKey = "DorvoDex.VersionMax";
        internal const string RequestIdKey = "DorvoDex.RequestId";
        internal const string SidKey = "DorvoDex.sid";
        internal const string PassIdKey = "DorvoDex.PassId";
        internal const string ChangeSummaryKey = "DorvoDex.ChangeSummary";
        internal const string ResponseKey = "DorvoDex.Response";
        /// <summary>
        /// ProtocolVersionV1 is a bare value, not a prefixed key, even though it sits among the
        /// keys.
        /// </summary>
        internal const string ProtocolVersionV1 = "v1";
        internal const string RequestCultureKey = "DorvoDex.RequestCulture";
        internal const string RequestUiCultureKey = "DorvoDex.RequestUICulture";

        // Headers
        internal const string AuthorizationHeader = "Authorization";
        internal const string ContentTypeHeader = "Content-Type";
        /// <summary>
        /// This is the value paired with ContentTypeHeader.
        /// </summary>
        internal const string DorvoDexContentType = "application/dorvodex";
        internal const string VersionHeader = "Version";
        /// <summary>
        /// Version71 has three dot-separated parts, while Version9 and Version8 have four, so code
        /// that parses or compares these strings must not assume a fixed number of parts.
        /// </summary>
        internal const string Version9 = "9.0.0.0";
        internal const string Version8 = "8.0.0.0";
        internal const string Version71 = "7.1.1200";
        internal const string ProviderNameKey = "ProviderName";
        internal const string ProviderPathKey = "ProviderPath";
        internal const string SetCookieHeader = "Set-Cookie";
        internal const string SiteDeploymentIdHeader = "x-site-deployment-id";

        // These are required to support websites SWAP claim
        internal const string SwapSlotNameHeader = "X-MS-SWAP-SLOTNAME";
        internal const string SwapOperationIdHeader = "X-MS-SWAP-OPERATIONID";
        internal const string SwapDeploymentIdHeader = "X-MS-SWAP-DEPLOYMENTID";

        /// <summary>
        /// This name differs from SiteDeploymentIdHeader only in case. HTTP treats header names
        /// case-insensitively, so both name the same header on the wire, but an ordinal
        /// case-sensitive string comparison tells them apart.
        /// </summary>
        internal const string SiteDeploymentIdUpperHeader = "X-SITE-DEPLOYMENT-ID";
        internal const string SwapSyncCompleteHeader = "X-MS-WDEPLOY-SYNC-COMPLETE";
    }
}
