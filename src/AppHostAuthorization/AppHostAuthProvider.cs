/*
 * Turns a provider path such as "siteName;anonymousAuthentication=Allow" into a site/app path, an
 * authentication section name and a section type, and builds an AppHostAuthOverrideObject from
 * them. Create parses and checks the path only when the context has a package. Otherwise the three
 * values stay empty or Default, and a non-empty name is only traced as ignored. ParseSetting
 * splits on the single ';', turns backslashes into forward slashes and reads an optional "=mode"
 * suffix, which defaults to Allow. The remaining members give the provider name, a sample path and
 * command line, display strings, the configuration permission kind and one framework-version
 * setting.
 */
using System;
using System.Diagnostics;
using mr;
using Permissions;
using Providers4;
using Deployment.Session;
using Deployment.Resources;
using Deployment.Providers.NetFxVersion;
using App.TraceMessages;
using Keys;
using ach;
using qs;
using ri;
using tc;

namespace AppHostAuthorization
{
    /// <summary>
    /// Provider that overrides authentication sections in the application host configuration.
    /// </summary>
    [Provider]
    internal class AppHostAuthProvider : yb.ProviderBase
    {
        /// <summary>
        /// Returned by Name, so this literal is the name the provider is known by.
        /// </summary>
        public const string ProviderName = "appHostAuthOverride";

        protected override acp.ProviderBase Create(ProviderInfo options, DeploymentContext syncContext)
        {
            // These defaults reach the created object unchanged on the no-package path: empty
            // path, empty section and Default type.
            string siteAndAppPath = String.Empty;
            string authSectionPath = String.Empty;
            SectionType type = SectionType.Default;
            if (syncContext.HasPackage)
            {
                // On the package side a web server directory must be available, or creation fails
                // before the path is even parsed.
                if (!syncContext.Credentials.IsWebServerDirectoryAvailable)
                {
                    throw new EncryptionException(KeyCode.AppHostAuthOverrideBadProvider, StringResources.ProviderNeedsIIS7, StringResources.ProviderNeedsIIS7);
                }

                //The path is of the form "siteName;anonymousAuthentication=Allow"
                ParseSetting(options.Name, ref siteAndAppPath, ref authSectionPath, ref type);
                //Both the section path and the section type are required.
                if (String.IsNullOrEmpty(authSectionPath) || type == SectionType.Default)
                {
                    throw new EncryptionException(KeyCode.InvalidAppHostAuthOverrideArgument, StringResources.ApphostAuthOverridePathError, StringResources.ApphostAuthOverridePathError);
                }
            }
            else
            {
                // Without a package the path is not used, so a supplied one produces only an
                // informational trace, not an error.
                if (!String.IsNullOrEmpty(options.Name))
                {
                    syncContext.Trace(new TraceMessage(TraceLevel.Info, StringResources.ApphostAuthOverridePathIgnoredOnSource));

                }
            }

            return new AppHostAuthOverrideObject(options, syncContext, siteAndAppPath, authSectionPath, type);
        }

        /// <summary>
        /// Example: "Default Web Site\app;anonymousAuthentication=deny" gives path "Default Web
        /// Site/app", section "anonymousAuthentication" and type Deny. "site;basicAuthentication"
        /// gives section "basicAuthentication" and type Allow. A null sitepath fails at Split with
        /// NullReferenceException.
        /// </summary>
        internal static void ParseSetting(String sitepath, ref string path, ref string section, ref SectionType type)
        {
            // The ref outputs are cleared first, so the caller's variables are already null if a
            // later check throws.
            path = null;
            section = null;
            string[] parameter = sitepath.Split(';');
            // "a;b;c" splits into three parts and a string with no ';' into one; both are
            // rejected.
            if (parameter.Length != 2)
            {
                //We should only have one ; in the Arg field 
                throw new EncryptionException(KeyCode.InvalidAppHostAuthOverrideArgument, StringResources.ApphostAuthOverridePathError, StringResources.ApphostAuthOverridePathError);
            }
            // Only the site/app part is normalised, so "Site\app" becomes "Site/app" while the
            // section text is left as given.
            path = parameter[0].Replace('\\', '/');
            string remainderParameter = parameter[1];
            if (remainderParameter.Contains("="))
            {
                //If we get "anonymousAuthentication=Allow" we need to pass "anonymousAuthentication" and "Allow" on
                if (!(remainderParameter.EndsWith(SectionType.Allow.ToString(), StringComparison.OrdinalIgnoreCase) ||
                      remainderParameter.EndsWith(SectionType.Deny.ToString(), StringComparison.OrdinalIgnoreCase) ||
                      remainderParameter.EndsWith(SectionType.Disable.ToString(), StringComparison.OrdinalIgnoreCase)))
                {
                    //The section type we pass should be Allow, Deny or Disable.
                    throw new EncryptionException(KeyCode.InvalidAppHostAuthOverrideArgument, StringResources.ApphostAuthOverrideModes, StringResources.ApphostAuthOverrideModes);
                }
                // For "anonymousAuthentication=Allow" the tokens are "anonymousAuthentication" and
                // "Allow".
                string[] paramTokens = remainderParameter.Split('=');
                section = paramTokens[0];
                // Parsing ignores case, so "allow", "ALLOW" and "Allow" all give
                // SectionType.Allow.
                type = (SectionType)Enum.Parse(typeof(SectionType), paramTokens[1], true);
            }
            else
            {
                // With no '=', the whole remainder is the section name and Allow is assumed.
                section = remainderParameter;
                type = SectionType.Allow;
            }
        }

        public override string SiteName
        {
            get
            {
                // A fixed sample of the path format that ParseSetting accepts.
                return "siteName;anonymousAuthentication=Allow";
            }
        }

        public override string CommandLine
        {
            get
            {
                // A fixed sample command line showing this provider used as a destination with
                // such a path.
                return "dorvodex.exe -verb:sync -source:apphostauthoverride -dest:apphostauthoverride=siteName;anonymousAuthentication=Allow";
            }
        }

        /// <summary>
        /// Returns the name of the provider
        /// </summary>
        public override string Name
        {
            get { return ProviderName; }
        }

        public override string Description
        {
            get
            {
                return StringResources.ApphostAuthOverrideFriendlyName;
            }
        }

        public override string DisplayName
        {
            get { return StringResources.ApphostAuthOverrideDescription; }
        }

        public override PermissionFlags ProviderKind
        {
            get
            {
                // Classes the provider under configuration permissions.
                return PermissionFlags.Configuration;
            }
        }

        public override DeploymentSetting[] GetSupportedSettings()
        {
            // The only setting offered is a framework-version setting keyed by the provider name
            // string.
            return new DeploymentSetting[] {
                new NetFxVersionSetting("appHostAuthOverride")
                };
        }
    }
}
