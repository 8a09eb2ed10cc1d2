using NativeHandles;

namespace Microsoft.Web.Deployment.ProcessInfoWrapper
{
    /// <summary>
    /// Tells whether the current thread runs as the process itself or impersonates a user.
    /// </summary>
    internal static class ProcessIdentity
    {
        /// <summary>
        /// TOKEN_QUERY: the right to read a token.
        /// </summary>
        private const int TokenQuery = 8;

        /// <summary>
        /// True when the thread holds no token of its own, that is, it impersonates nobody.
        /// </summary>
        internal static bool RunningAsProcess()
        {
            SafeCloseHandle threadToken;
            if (NativeMethods.OpenThreadToken(NativeMethods.GetCurrentThread(), TokenQuery, true, out threadToken))
            {
                threadToken.Dispose();
                return false;
            }
            return true;
        }
    }
}
