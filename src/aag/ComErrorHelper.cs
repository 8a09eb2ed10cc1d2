using System;
using System.Runtime.InteropServices;

namespace aag
{
    /// <summary>
    /// Matches an exception against a Windows error code.
    /// </summary>
    internal static class ComErrorHelper
    {
        /// <summary>
        /// True when the exception's HRESULT is the code.
        /// </summary>
        public static bool HResultEquals(Exception exception, xj.NativeErrorCode code)
        {
            return (uint)Marshal.GetHRForException(exception) == (uint)code;
        }
    }
}
