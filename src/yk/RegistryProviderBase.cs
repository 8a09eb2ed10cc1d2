using Deployment.Session;
using Providers4;

namespace yk
{
    /// <summary>
    /// A registry key found by name under a fixed root (a class registration under CLSID): the
    /// root of the sync is the key RegistryRootPath + the name given, its children the values and
    /// subkeys a regKey has. A subclass names the root and may move a full key path elsewhere (the
    /// 32-bit view under WOW64).
    /// </summary>
    internal abstract class RegistryProviderBase : jw.RegistryHelper
    {
        protected RegistryProviderBase(ProviderInfo info, DeploymentContext context)
            : base(info, context, null, info.Name)
        {
        }

        /// <summary>
        /// The full path of the root under which the name is found, ending in a backslash.
        /// </summary>
        protected abstract string RegistryRootPath { get; }

        /// <summary>
        /// Returns the full key path where this provider keeps the given one.
        /// </summary>
        protected abstract string TranslateKeyPath(string keyPath);

        internal override string KeyPath
        {
            get { return TranslateKeyPath(RegistryRootPath + Info.Name); }
        }

        /// <summary>
        /// True for a 32-bit process on 64-bit Windows, where 32-bit class registrations are kept
        /// under Wow6432Node.
        /// </summary>
        internal static bool IsWow64
        {
            get { return abs.RuntimeEnvironment.IsWow32OnWin64; }
        }
    }
}
