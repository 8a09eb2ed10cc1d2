using System;

namespace mp
{
    /// <summary>
    /// Runs the caller's work under the process's own identity.
    /// </summary>
    internal static class IdentityProvider
    {
        /// <summary>
        /// A thread that impersonates a user reverts to the process identity until the result is
        /// disposed. Off Windows a thread never impersonates, so there is nothing to revert.
        /// </summary>
        internal static IDisposable Impersonate()
        {
            if (jc.RuntimeContext.IsNonWindowsPlatform)
            {
                return System.IO.Stream.Null;
            }
            return System.Security.Principal.WindowsIdentity.Impersonate(IntPtr.Zero);
        }

        /// <summary>
        /// The identity the caller runs as, to run work under later; off Windows none (a thread
        /// runs as the process).
        /// </summary>
        internal static System.Security.Principal.WindowsIdentity GetCurrentIdentity()
        {
            return jc.RuntimeContext.IsNonWindowsPlatform ? null : System.Security.Principal.WindowsIdentity.GetCurrent();
        }

        /// <summary>
        /// The account of the name a setting gives. On Windows an account that does not exist is
        /// refused (NTAccountIsNotValid, naming the setting); off Windows the name is taken as it
        /// is, and the tool that uses it refuses an unknown user.
        /// </summary>
        internal static System.Security.Principal.NTAccount ResolveAccount(string accountName, string settingName)
        {
            System.Security.Principal.NTAccount account = new System.Security.Principal.NTAccount(accountName);
            if (!jc.RuntimeContext.IsNonWindowsPlatform)
            {
                try
                {
                    account.Translate(typeof(System.Security.Principal.SecurityIdentifier));
                }
                catch (System.Security.Principal.IdentityNotMappedException e)
                {
                    throw new Microsoft.Web.Deployment.DeploymentException(e, Deployment.Resources.StringResources.NTAccountIsNotValid, accountName, settingName);
                }
            }
            return account;
        }
    }
}
