/*
 * Applies one file-system access rule for one user to a file or directory path. GetAttributes
 * reports whether this side is a package destination and, otherwise, the user and access settings.
 * Add creates the missing file or directory and resolves the identity through several
 * IIS-dependent branches. It then replaces that identity's explicit rules with a single allow
 * rule, or sets the POSIX ACL entry when not on Windows. Update and all the message methods go
 * through Add and GetAddMessage, and IsFile and AccessRights are read once and cached for each
 * instance.
 */
namespace Deployment.Providers.Acl
{
    internal class SetAclProvider : Deployment.Directory.DirectoryProvider
    {

        internal const string SetAclElement = "setAcl";

        internal const string PathAttribute = "path";

        internal const string IsDestAttribute = "isDest";

        internal const string SetAclUserAttribute = "setAclUser";

        internal const string SetAclAccessAttribute = "setAclAccess";

        private const string AnonymousUserValue = "anonymousAuthenticationUser";

        /// <summary>
        /// Null until IsFile is first read, after which the file-or-directory choice is fixed for
        /// this instance.
        /// </summary>
        private bool? isFile;

        /// <summary>
        /// Null until AccessRights is first read, after which the setting is cached.
        /// </summary>
        private System.Security.AccessControl.FileSystemRights? accessRights;

        internal SetAclProvider(Providers4.ProviderInfo providerInfo, Deployment.Session.DeploymentContext context) : base( providerInfo,  context)
        {
        }

        protected override Keys.KeyCode ErrorCategory

        {
            get
            {
                return Keys.KeyCode.SetAcl;
            }
        }

        public override string ProviderName
        {
            get
            {
                return "setAcl";
            }
        }

        public override nb.AttributeData CreateKeyAttributeData()
        {
            // The item is keyed by the expanded path, so two setAcl items with the same expanded
            // path compare as the same object.
            return new nb.AttributeData("path", ExpandedPath, pe.AttributeKind.Key);
        }

        public override void GetAttributes(aab.AttributeWriter writer)
        {
            // "isDest" is written in every call and is true whenever the context carries a
            // package.
            writer.Add(new nb.AttributeData("isDest", Context.HasPackage));
            if (Context.HasPackage)
            {
                bool exists;
                // Against a package, only the existence check runs, and no user or access
                // attributes are written.
                CheckNodeExists( out exists );
                return;
            }

            // An empty expanded path leaves "isDest" as the only attribute.
            if (!string.IsNullOrEmpty(ExpandedPath))
            {
                bool exists;
                CheckNodeExists( out exists );
                writer.Add(new nb.AttributeData("setAclUser", UserName, pe.AttributeKind.Setting));
                // The rights are written as their enum text, such as "Read", or as a comma list
                // for combined flags.
                writer.Add(new nb.AttributeData("setAclAccess", AccessRights.ToString(), pe.AttributeKind.Setting));
            }
        }

        public override void Add(fy.SyncItem item, bool whatIf)
        {
            // A what-if pass returns before any file, directory or ACL is touched.
            if (whatIf)
            {
                return;
            }

            string path = ResolvePath();
            Deployment.Security.SecurityDescriptorBase security;
            System.Security.AccessControl.InheritanceFlags inheritance;
            System.Security.Principal.IdentityReference identity = null;
            if (IsFile)
            {
                // In file mode, a directory at the path is an error instead of being replaced.
                if (kr.DirectoryAccess.Exists(path))
                {
                    throw new Microsoft.Web.Deployment.DeploymentException(Deployment.Resources.StringResources.DirectoryAlreadyExists, new object[] {System.IO.Path.GetFileName(path)});
                }

                if (!d.FileOperations.FileExists(path))
                {
                    // A missing file is created empty with CreateNew, and the stream is disposed
                    // at once so only the file's ACL matters.
                    using (System.IO.FileStream stream = FileStreams.FileStreamFactory.OpenFile(path, System.IO.FileMode.CreateNew))
                    {
                    }
                }

                // Off Windows the security object stays null; it is only used in the Windows
                // branch further down.
                security = jc.RuntimeContext.IsNonWindowsPlatform ? null : d.FileOperations.GetAccessControl(path, System.Security.AccessControl.AccessControlSections.Access);
                // Files have no children, so the rule carries no inheritance.
                inheritance = System.Security.AccessControl.InheritanceFlags.None;
            }
            else
            {
                // In directory mode, an existing file at the path is an error.
                if (d.FileOperations.FileExists(path))
                {
                    throw new Microsoft.Web.Deployment.DeploymentException(Deployment.Resources.StringResources.FileAlreadyExists, new object[] {System.IO.Path.GetFileName(path)});
                }

                if (!kr.DirectoryAccess.Exists(path))
                {
                    kr.DirectoryAccess.Create(path);
                }

                security = jc.RuntimeContext.IsNonWindowsPlatform ? null : kr.DirectoryAccess.GetAccessControl(path, System.Security.AccessControl.AccessControlSections.Access);
                // Container and object inheritance make the rule apply to subdirectories and files
                // under this directory.
                inheritance = System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit;
            }

            // In these modes the file or directory is still created above, but its ACL is left
            // unchanged.
            if (App.IisVersions.IisVersionChecks.IsSecondaryMode() || App.IisVersions.IisVersionChecks.IsFirstConfigMode(Context.Credentials))
            {
                return;
            }

            // ResolveIdentity can throw, for example for a plain path with no user, and by then
            // the file or directory already exists.
            identity = ResolveIdentity();
            // Off Windows the rule is the user's POSIX ACL entry.
            if (jc.RuntimeContext.IsNonWindowsPlatform)
            {
                Deployment.Security.PosixAcl.SetAccess(path, identity.Value, AccessRights, inheritance);
                return;
            }
            ((System.Security.AccessControl.ObjectSecurity) security).PurgeAccessRules( identity );
            if (AccessRights != 0)
            {
                acd.FileAccessRule rule = new acd.FileAccessRule( identity, AccessRights, inheritance, System.Security.AccessControl.PropagationFlags.None, System.Security.AccessControl.AccessControlType.Allow);
                security.AddRule( rule );
            }

            // The second argument is true for a directory and false for a file.
            security.SaveSecurity( path, !IsFile );
        }

        public override void Update(fy.SyncItem item, bool whatIf)
        {
            // Add both creates and overwrites the rule, so an update is the same operation.
            Add( item,  whatIf );
        }

        public override string GetAddMessage(string name)
        {
            string displayName = name;
            // A null name is formatted as an empty string.
            if (name == null)
            {
                displayName = string.Empty;
            }

            name = displayName;
            return an.StringFormatter.Format(Deployment.Resources.StringResources.AddingAclMessage, new object[] {name});
        }

        public override string GetAddChildMessage(string parentName, string name)
        {
            return GetAddMessage( name );
        }

        public override string GetUpdateMessage(string name)
        {
            return GetAddMessage( name );
        }

        /// <summary>
        /// Finds the account that the rule is for. An explicit user name wins; otherwise the IIS
        /// mode and version choose the branch.
        /// </summary>
        private System.Security.Principal.IdentityReference ResolveIdentity()
        {
            System.Security.Principal.IdentityReference identity;
            string user = UserName;
            // Any non-empty user other than the anonymous-user token is resolved directly by name.
            if (!string.IsNullOrEmpty(user) && !string.Equals("anonymousAuthenticationUser", user, System.StringComparison.OrdinalIgnoreCase))
            {
                identity = GetAccount( user,  "setAclAccess" );
            }
            else
            {
                // With no user given, a plain physical path has no IIS identity to fall back on,
                // so setAclUser is required.
                if (IsPlainPath)
                {
                    throw new Microsoft.Web.Deployment.DeploymentException(Deployment.Resources.StringResources.ParameterRequiredWithPhysicalPath, new object[] {"setAclUser", "setAcl"});
                }

                if (App.IisVersions.IisVersionChecks.IsFirstConfigMode(Context.Credentials))
                {
                    // In first-config mode, the host's app pool identity for this provider's name
                    // is used.
                    identity = ip.DeploymentProviderRegistry.ActiveHost.GetAppPoolIdentity(Info.Name);
                }
                else if (!yd.ContextChecks.IsRestricted(Context) && App.IisVersions.IisVersionChecks.ShouldSkipFileValidation(Context.Credentials))
                {
                    if (Context.Credentials.IsIisAvailable)
                    {
                        using (zl.AppPoolManager appPools = zl.AppPoolManager.Create(ExpandedPath, Context, true))
                        {
                            // The anonymous token uses the configured anonymous user, falling back
                            // to the closest application identity when none is set; an empty user
                            // goes straight to that identity.
                            if (string.Equals("anonymousAuthenticationUser", user, System.StringComparison.OrdinalIgnoreCase))
                            {
                                string anonymousUser = appPools.AnonymousUserName;
                                if (string.IsNullOrEmpty(anonymousUser))
                                {
                                    identity = appPools.GetClosestApplicationIdentity();
                                }
                                else
                                {
                                    identity = GetAccount( anonymousUser,  "system.webServer/security/authentication/anonymousAuthentication" );
                                }
                            }
                            else
                            {
                                identity = appPools.GetClosestApplicationIdentity();
                            }
                        }
                    }
                    else
                    {
                        // Without IIS, the account of the current process is used.
                        identity = System.Security.Principal.WindowsIdentity.GetCurrent(false).User;
                    }
                }
                else if (!App.IisVersions.IisVersionChecks.IsIis6OrNewer)
                {
                    // Before IIS 6 there are no app pools, so the anonymous user or the worker
                    // process identity is read instead.
                    string accountName;
                    string settingName;
                    if (string.Equals("anonymousAuthenticationUser", user, System.StringComparison.OrdinalIgnoreCase))
                    {
                        settingName = "AnonymousUserName";
                        accountName = iw.IisIdentitySettings.GetAnonymousUserName( ExpandedPath,  Context );
                    }
                    else
                    {
                        settingName = "AspNetWorkerProcessIdentityName";
                        accountName = iw.IisIdentitySettings.GetWorkerProcessIdentityName();
                    }

                    identity = GetAccount( accountName,  settingName );
                }
                else if (string.Equals("anonymousAuthenticationUser", user, System.StringComparison.OrdinalIgnoreCase))
                {
                    identity = GetAccount( iw.IisIdentitySettings.GetAnonymousUserName( ExpandedPath,  Context ), "AnonymousUserName" );
                }
                else
                {
                    string appPoolName = iw.IisIdentitySettings.GetAppPoolName( ExpandedPath,  Context );
                    // An empty user falls through to the identity of the path's app pool, read
                    // from its metabase key.
                    string appPoolPath = "/LM/W3SVC/APPPOOLS/" + appPoolName;
                    // The metabase stores the identity type as an unsigned number, which is cast
                    // to the enum.
                    va.AppPoolIdentityType identityType = (va.AppPoolIdentityType) (int) Deployment.Metabase.MetabaseHelper.GetUintValue( appPoolPath,  "AppPoolIdentityType",  Context,  true);
                    string wamUserName = "";
                    if (va.AppPoolIdentityType.SpecificUser == identityType)
                    {
                        // The WAM user name is read only for a specific-user pool; in every other
                        // case it stays empty.
                        wamUserName = Deployment.Metabase.MetabaseHelper.GetStringValue( appPoolPath,  "WAMUserName",  Context,  true);
                    }

                    if (va.AppPoolIdentityType.ApplicationPoolIdentity == identityType)
                    {
                        // An ApplicationPoolIdentity pool has a virtual account, so its SID is
                        // built from the pool name.
                        identity = SecurityIds.SidGenerator.CreateFromName( appPoolName );
                    }
                    else
                    {
                        identity = df.IdentityResolver.GetAppPoolIdentity(identityType, wamUserName, appPoolPath);
                    }
                }
            }

            return identity;
        }

        private string UserName
        {
            get
            {
                // When the setting is absent, the user is empty, which sends ResolveIdentity to
                // the IIS fallbacks.
                return Info.Target.GetSettingValue<string>("setAclUser", string.Empty);
            }
        }

        private System.Security.AccessControl.FileSystemRights AccessRights
        {
            get
            {
                if (!accessRights.HasValue)
                {
                    // When the setting is absent, Read is the default, and the value is cached for
                    // all later reads.
                    accessRights = new System.Nullable<System.Security.AccessControl.FileSystemRights>( Info.Target.GetSettingValue<System.Security.AccessControl.FileSystemRights>("setAclAccess", System.Security.AccessControl.FileSystemRights.Read) );
                }

                return accessRights.Value;
            }
        }

        private static System.Security.Principal.NTAccount GetAccount(string accountName, string settingName)
        {
            // The setting name is passed along with the account name to the resolver.
            return mp.IdentityProvider.ResolveAccount( accountName,  settingName );
        }

        private bool IsFile
        {
            get
            {
                if (!isFile.HasValue)
                {
                    // A true result selects file mode in Add, with CreateNew and no inheritance;
                    // false selects directory mode.
                    isFile = new System.Nullable<bool>( App.SetAcl.SetAclProvider.IsResourceTypeEnabled( Info.Target ) );
                }

                return isFile.Value;
            }
        }
    }
}
