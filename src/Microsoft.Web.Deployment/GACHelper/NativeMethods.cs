using System.Runtime.InteropServices;

namespace Microsoft.Web.Deployment.GACHelper
{
    /// <summary>
    /// The mscoree.dll strong name call AssemblyCache2.GacUtilities verifies an assembly file with.
    /// </summary>
    internal static class NativeMethods
    {
        [DllImport("mscoree.dll", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool StrongNameSignatureVerificationEx(string filePath, [MarshalAs(UnmanagedType.U1)] bool forceVerification, [MarshalAs(UnmanagedType.U1)] ref bool wasVerified);
    }
}
