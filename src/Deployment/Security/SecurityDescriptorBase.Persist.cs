using System.Collections.Generic;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Deployment.Security
{
    /// <summary>
    /// The constructors of the file security descriptor, and the rules a save dropped.
    /// </summary>
    internal abstract partial class SecurityDescriptorBase
    {
        protected SecurityDescriptorBase(bool isContainer)
            : base(isContainer, ResourceType.FileObject)
        {
        }

        /// <summary>
        /// Reads the given sections of the descriptor of a file or folder (directory true).
        /// </summary>
        protected SecurityDescriptorBase(bool isContainer, string path, System.Security.AccessControl.AccessControlSections sections, bool directory)
            : base(isContainer, ResourceType.FileObject, path, sections, CreateException, directory)
        {
        }

        /// <summary>
        /// The access rules of intended that stored lacks, compared by identity, rights and type.
        /// </summary>
        private static IEnumerable<AccessRule> GetMissingRules(AuthorizationRuleCollection intended, AuthorizationRuleCollection stored)
        {
            foreach (AccessRule rule in intended)
            {
                bool found = false;
                foreach (AccessRule storedRule in stored)
                {
                    if (storedRule.IdentityReference == rule.IdentityReference && storedRule.AccessControlType == rule.AccessControlType
                        && storedRule.InheritanceFlags == rule.InheritanceFlags && storedRule.PropagationFlags == rule.PropagationFlags)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    yield return rule;
                }
            }
        }
    }
}
