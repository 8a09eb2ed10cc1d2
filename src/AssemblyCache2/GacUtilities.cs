using System;
using System.Collections.Generic;
using aag;
using abs;
using AssemblyLoading2;
using Deployment.Assemblies;
using Deployment.Resources;
using Deployment.Session;
using Fusion;
using xj;
using Interop.AssemblyInstaller;

namespace AssemblyCache2
{
    /// <summary>
    /// Helpers for verifying, installing and listing assemblies in the global assembly cache.
    /// </summary>
    internal static class GacUtilities
    {
        /// <summary>
        /// Verifies the strong name signature of an assembly file.
        /// </summary>
        /// <param name="assemblyFileName">The physical path of the file to verify.</param>
        /// <returns>Returns true if the strong name signature is verified correctly, and false if the signature is not verifiable.</returns>
        public static bool VerifyStrongName(string assemblyFileName)
        {
            bool forceVerification = false;
            AssemblyLoader.ValidateAssemblyName(assemblyFileName);
            // Verification is forced on. A false result means the signature did not verify.
            if (!Microsoft.Web.Deployment.GACHelper.NativeMethods.StrongNameSignatureVerificationEx(assemblyFileName, true, ref forceVerification))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Installs the file containing an assembly in the global assembly cache.
        /// </summary>
        /// <param name="assemblyPath">Path to the file to install to the global assembly cache.</param>
        /// <param name="context">The deployment context.</param>
        public static void InstallToGac(string assemblyPath, DeploymentContext context)
        {
            IAssemblyCache asm_cache = null;
            int TOP_HALF_COMMIT = 1;
            int hr = FusionNativeMethods.CreateAssemblyCache(out asm_cache, 0);
            // Installs with flag value 1. When the cache cannot be created, its failure code is
            // handled the same way as an install failure.
            if (hr >= 0)
            {
                hr = asm_cache.InstallAssembly(TOP_HALF_COMMIT, assemblyPath, IntPtr.Zero);
            }

            if (hr < 0)
            {
                Exception e = System.Runtime.InteropServices.Marshal.GetExceptionForHR(hr);
                // A bad-format failure in a 64-bit process names the assembly; every other
                // failure is thrown as it is.
                if (ComErrorHelper.HResultEquals(e, NativeErrorCode.BadFormat)
                    && RuntimeEnvironment.Is64Bit)
                {
                    throw new Microsoft.Web.Deployment.DeploymentException(e, StringResources.GacAssemblyProviderFailedToGacAssembly, new object[] { assemblyPath });
                }
                throw e;
            }
        }

        /// <summary>
        /// Lists the assemblies matching the filter.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <returns></returns>
        public static List<string> ListAssemblies(string filter)
        {
            // Always lists assemblies using the 64-bit view. Any failure is rethrown as a
            // deployment exception naming the filter.
            return ListAssembliesInternal(filter, true);
        }

        public static List<string> ListAssembliesInternal(string filter, bool x64)
        {
            List<string> ret;
            try
            {
                ret = AssemblyTypeLister.GetTypeNames(filter, x64);
            }
            catch (Exception e)
            {
                throw new Microsoft.Web.Deployment.DeploymentException(e, StringResources.FailedToLoadLibrary, new object[] { filter });
            }
            return ret;
        }
    }
}
