/*
 * Declares the setAclAccess deployment setting, passed "setAcl" as the second base argument, whose
 * value type is FileSystemRights, so it holds file system access rights; its two labels are read
 * from string resources.
 */
using System;
using ach;
using Deployment.Resources;

namespace App.Acl
{
    internal class SetAclAccessSetting : DeploymentSetting
    {
        internal const string SetAclAccessName = "setAclAccess";

        internal SetAclAccessSetting() : base(SetAclAccessName, "setAcl")
        {
        }

        public override Type ValueType
        {
            get { return typeof(System.Security.AccessControl.FileSystemRights); }
        }

        public override string DisplayName
        {
            get { return StringResources.SetAclAccessSettingDescription; }
        }

        public override string Description
        {
            get { return StringResources.FriendlyNameSetAclAccessSetting; }
        }
    }
}
