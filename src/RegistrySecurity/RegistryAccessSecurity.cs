using System.Security.AccessControl;

namespace RegistrySecurity
{
    /// <summary>
    /// Security descriptor for a registry key; the path is normalized for long paths first.
    /// </summary>
    internal sealed class RegistryAccessSecurity : Deployment.Security.SecurityDescriptorBase
    {
        public RegistryAccessSecurity() : base(true)
        {
        }

        /// <summary>
        /// Constructor to instantiate this class, setting the path to the physical file/folder
        /// </summary>
        /// <param name="path">Path of the physical file/folder for which the security object is to be created.</param>
        /// <param name="sections">AccessControlSections object specifying the type of access control to be retrieved.</param>
        public RegistryAccessSecurity(string path, AccessControlSections sections) : base(true, PathUtilities.PathHelper.NormalizeLongPath(path), sections, true)
        {
        }
    }
}
