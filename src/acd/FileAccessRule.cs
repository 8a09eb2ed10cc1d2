using System.Security.AccessControl;
using System.Security.Principal;

namespace acd
{
    /// <summary>
    /// An access rule of a file or folder: who is allowed or denied which file rights.
    /// </summary>
    internal sealed class FileAccessRule : AccessRule
    {
        public FileAccessRule(IdentityReference identity, FileSystemRights rights, InheritanceFlags inheritanceFlags, PropagationFlags propagationFlags, AccessControlType type)
            : this(identity, (int)rights, false, inheritanceFlags, propagationFlags, type)
        {
        }

        public FileAccessRule(IdentityReference identity, int accessMask, bool isInherited, InheritanceFlags inheritanceFlags, PropagationFlags propagationFlags, AccessControlType type)
            : base(identity, accessMask, isInherited, inheritanceFlags, propagationFlags, type)
        {
        }
    }
}
