using System.Security.AccessControl;
using System.Security.Principal;

namespace adt
{
    /// <summary>
    /// An audit rule of a file or folder: whose use of which file rights is audited.
    /// </summary>
    internal sealed class FileAuditRule : AuditRule
    {
        public FileAuditRule(IdentityReference identity, int accessMask, bool isInherited, InheritanceFlags inheritanceFlags, PropagationFlags propagationFlags, AuditFlags flags)
            : base(identity, accessMask, isInherited, inheritanceFlags, propagationFlags, flags)
        {
        }
    }
}
