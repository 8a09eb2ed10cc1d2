using System.Security.Principal;
using va;

namespace df
{
    /// <summary>
    /// The account an application pool runs as, from its identity type.
    /// </summary>
    internal static class IdentityResolver
    {
        /// <summary>
        /// A specific user is the pool's user name (WAMUserName); ApplicationPoolIdentity is the
        /// pool's own virtual account; the others are the built-in service accounts.
        /// </summary>
        internal static IdentityReference GetAppPoolIdentity(AppPoolIdentityType identityType, string userName, string appPoolPath)
        {
            switch (identityType)
            {
                case AppPoolIdentityType.SpecificUser:
                    return mp.IdentityProvider.ResolveAccount(userName, appPoolPath + "/@WAMUserName");
                case AppPoolIdentityType.ApplicationPoolIdentity:
                    return SecurityIds.SidGenerator.CreateFromName(appPoolPath.Substring(appPoolPath.LastIndexOf('/') + 1));
                case AppPoolIdentityType.LocalSystem:
                    return new NTAccount(@"NT AUTHORITY\SYSTEM");
                case AppPoolIdentityType.LocalService:
                    return new NTAccount(@"NT AUTHORITY\LOCAL SERVICE");
                default:
                    return new NTAccount(@"NT AUTHORITY\NETWORK SERVICE");
            }
        }
    }
}
