using System;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using acd;
using adt;
using Deployment.Resources;
using PathUtilities;

namespace Deployment.Security
{
    using NativeMethods = Microsoft.Web.Deployment.NativeMethods;
    /// <summary>
    /// SecurityDescriptorBase class represents the security acl for a file or directory.
    /// It provides methods to modify the acl.
    /// </summary>
    internal abstract partial class SecurityDescriptorBase : NativeObjectSecurity
    {

        /// <summary>
        /// Specifies the type of Access Rights used with a file.
        /// </summary>
        public override Type AccessRightType
        {
            get { return typeof(FileSystemRights); }
        }

        /// <summary>
        /// Specifies the type of the AccessRule associated with a file.
        /// </summary>
        public override Type AccessRuleType
        {
            get { return typeof(FileAccessRule); }
        }

        /// <summary>
        /// Specifies the type of the AuditRule associated with a file.
        /// </summary>
        public override Type AuditRuleType
        {
            get { return typeof(FileAuditRule); }
        }

        public void AddRule(FileAccessRule rule)
        {
            // Goes through the base class, so AccessRulesModified is set and the Access section is
            // written by SaveSecurity.
            base.AddAccessRule(rule);
        }


        /// <summary>
        /// Factory method for creating FileAccessRule objects
        /// </summary>
        public sealed override AccessRule AccessRuleFactory(IdentityReference identityReference,
                                                            int accessMask,
                                                            bool isInherited,
                                                            InheritanceFlags inheritanceFlags,
                                                            PropagationFlags propagationFlags,
                                                            AccessControlType type)
        {
            return new FileAccessRule(identityReference,
                                            accessMask,
                                            isInherited,
                                            inheritanceFlags,
                                            propagationFlags,
                                            type);
        }

        public override AuditRule AuditRuleFactory(IdentityReference identityReference,
                                                          int accessMask,
                                                          bool isInherited,
                                                          InheritanceFlags inheritanceFlags,
                                                          PropagationFlags propagationFlags,
                                                          AuditFlags flags)
        {
            return new FileAuditRule(identityReference,
                                            accessMask,
                                            isInherited,
                                            inheritanceFlags,
                                            propagationFlags,
                                            flags);
        }
        #region Methods

        /// <summary>
        /// This method return an exception constructed out of the error code returned by Win32 api.
        /// </summary>
        /// <param name="errorCode">error code from Win32 api e.g. GetSecurityInfo</param>
        /// <param name="name">Name of the object for which we are trying to change the acl.</param>
        /// <param name="handle">Handle to the securable object.</param>
        /// <returns>An object that encapsulates the win32 error code.</returns>
        private static Exception CreateException(int errorCode, string name, SafeHandle handle, object context)
        {
            Exception ex = null;
            switch ((NativeMethods.Win32ErrorCode)errorCode)
            {
                case NativeMethods.Win32ErrorCode.ERROR_FILE_NOT_FOUND:
                    // The context is a flag where true means the object was a directory. Anything
                    // other than a boxed true reports a file.
                    if (context == null || !(context is bool) || !(bool)context)
                    {
                        if ((name != null) && (name.Length != 0))
                        {
                            return new System.IO.FileNotFoundException(name);
                        }
                        else
                        {
                            return new System.IO.FileNotFoundException();
                        }
                    }
                    else 
                    {
                        if ((name != null) && (name.Length != 0))
                        {
                            return new System.IO.DirectoryNotFoundException(name);
                        }
                        else
                        {
                            return new System.IO.DirectoryNotFoundException();
                        }
                    }
                case NativeMethods.Win32ErrorCode.ERROR_INVALID_HANDLE:
                    return new ArgumentException(StringResources.AccessControl_InvalidHandle);
                case NativeMethods.Win32ErrorCode.ERROR_INVALID_NAME:
                    ex = new ArgumentException(StringResources.Argument_InvalidName, "name");
                    break;
                default:
                    break;
            }
            // Error codes not listed here give null, so callers must handle a null exception.
            return ex;
        }


        /// <summary>
        /// Sets the acl.
        /// </summary>
        internal void SaveSecurity(string file, bool directory)
        {
            // The whole save and re-read runs under the write lock, so rules cannot change between
            // capture and persist.
            WriteLock();
            try
            {
                // Captures the explicit and inherited rules before writing, so they can be
                // compared with what is read back from disk.
                AuthorizationRuleCollection accessRules = GetAccessRules(true, true, typeof(SecurityIdentifier));
                // Only the sections changed in memory are written, so owner, group or audit data
                // on disk are left alone unless modified.
                System.Security.AccessControl.AccessControlSections saveSections = GetModifiedSections();
                    
                // Commit the changes to disk
                Persist(PathHelper.NormalizeLongPath(file), saveSections);


                // We want to reset all the modified flags since we just wrote to disk 
                AccessRulesModified = false;
                AuditRulesModified = false;
                GroupModified = false;
                OwnerModified = false;

                SecurityDescriptorBase newAcl;
                if (!directory)
                {
                    newAcl = d.FileOperations.GetAccessControl(file, System.Security.AccessControl.AccessControlSections.Access);
                }
                else
                {
                    newAcl = kr.DirectoryAccess.GetAccessControl(file, System.Security.AccessControl.AccessControlSections.Access);
                }
                AuthorizationRuleCollection storedRules = newAcl.GetAccessRules(true, true, typeof(SecurityIdentifier));

                // Fewer rules on disk than were intended means some were dropped while writing.
                // The missing ones are added and the same sections are written again once. This is
                // a count comparison only, so a rule swapped for another is not detected.
                if (storedRules.Count < accessRules.Count)
                {
                    foreach (var rule in GetMissingRules(accessRules, storedRules))
                    {
                        AddAccessRule(rule);
                    }

                    // Commit the changes to disk
                    Persist(PathHelper.NormalizeLongPath(file), saveSections);
                }
            }
            finally
            {
                WriteUnlock();
            }
        }

        /// <summary>
        /// Figures out which parts of the acl we changed - owner or group or specific acls or audit acls 
        /// so that we can perserve what acls are there on the object.
        /// </summary>
        internal System.Security.AccessControl.AccessControlSections GetModifiedSections()
        {
            // Starts with no sections set. Access is assigned rather than OR-ed only because it is
            // the first flag checked.
            System.Security.AccessControl.AccessControlSections saveSections = new System.Security.AccessControl.AccessControlSections();
            if (base.AccessRulesModified)
            {
                saveSections = System.Security.AccessControl.AccessControlSections.Access;
            }
            if (base.AuditRulesModified)
            {
                saveSections |= System.Security.AccessControl.AccessControlSections.Audit;
            }
            if (base.OwnerModified)
            {
                saveSections |= System.Security.AccessControl.AccessControlSections.Owner;
            }
            if (base.GroupModified)
            {
                saveSections |= System.Security.AccessControl.AccessControlSections.Group;
            }
            return saveSections;
        }
        #endregion
    }
}
