/*
 * Answers IIS version questions in two ways. The CheckIis… overloads compare a given number with
 * the fixed thresholds 5, 6 and 7, or use an OperatingSystemInfo's IisMajorVersion and give false
 * when that object is null. The IsIis…OrNewer properties instead use the machine's IIS major
 * version, which is read once from the registry and then kept in a static field. The class also
 * reports the configuration mode, from ConfigurationPaths or from the global deployment provider
 * registry, and decides whether file validation is skipped.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using ServerConfiguration;
using Visibility;
using gv;

namespace App.IisVersions
{
    internal static class IisVersionChecks
    {
        private const int LatestIISOfferingFoSitesID = 7;
        private const int AnotherCoolAbreviatedIISOfferingFoSitesID = 6;
        private const int OtherCoolAbreviatedIISOfferingFoSitesID = 5;
        /// <summary>
        /// Null until IisMajorVersion first reads the registry; after that the stored value is
        /// returned without reading again.
        /// </summary>
        private static int? s_iisMajorVersion;

        internal static bool CheckIis7OrNewer(int iisOfferingID)
        {
            // Inclusive: 7 or 8 gives true, 6 gives false.
            return (iisOfferingID >= LatestIISOfferingFoSitesID);
        }

        internal static bool CheckIis7OrNewer(OperatingSystemInfo ctx)
        {
            return GetIISOfferingForSites(ctx, false);
        }
        
        /// <summary>
        /// Returns defaultValue, which the public overload passes as false, when ctx is null;
        /// otherwise tests ctx.IisMajorVersion against 7.
        /// </summary>
        private static bool GetIISOfferingForSites(OperatingSystemInfo ctx, bool defaultValue)
        {
            if(ctx != null)
            {
                return CheckIis7OrNewer(ctx.IisMajorVersion);
            }
            return defaultValue;
        }

        internal static bool CheckIis6OrOlder(int iisOfferingID)
        {
            // Inclusive: 5 and 6 give true and 7 gives false, so for any number exactly one of
            // CheckIis6OrOlder and CheckIis7OrNewer holds.
            return (iisOfferingID <= AnotherCoolAbreviatedIISOfferingFoSitesID);
        }

        internal static bool CheckIis6OrOlder(OperatingSystemInfo ctx)
        {
            return GetIis6OrOlder(ctx, false);
        }

        private static bool GetIis6OrOlder(OperatingSystemInfo ctx, bool defaultValue)
        {
            if(ctx != null)
            {
                return CheckIis6OrOlder(ctx.IisMajorVersion);
            }
            return defaultValue;
        }

        internal static bool CheckIis6OrNewer(int iisOfferingID)
        {
            // 6 and above give true; together with CheckIis5OrOlder (5 and below), every integer
            // falls on exactly one side.
            return (iisOfferingID >= AnotherCoolAbreviatedIISOfferingFoSitesID);
        }

        internal static bool CheckIis6OrNewer(OperatingSystemInfo ctx)
        {
            return GetAnotherCoolAbreviatedIISOfferingForSites(ctx, false);
        }
        
        private static bool GetAnotherCoolAbreviatedIISOfferingForSites(OperatingSystemInfo ctx, bool defaultValue)
        {
            if(ctx != null)
            {
                return CheckIis6OrNewer(ctx.IisMajorVersion);
            }
            return defaultValue;
        }
        
        internal static bool CheckIis5OrOlder(int iisOfferingID)
        {
            return (iisOfferingID <= OtherCoolAbreviatedIISOfferingFoSitesID);
        }

        internal static bool CheckIis5OrOlder(OperatingSystemInfo ctx)
        {
            return GetOtherCoolAbreviatedIISOfferingForSites(ctx, false);
        }
        
        private static bool GetOtherCoolAbreviatedIISOfferingForSites(OperatingSystemInfo ctx, bool defaultValue)
        {
            if(ctx != null)
            {
                return CheckIis5OrOlder(ctx.IisMajorVersion);
            }
            return defaultValue;
        }

        /// <summary>
        /// Because this method is not inlined, the JIT resolves Microsoft.Web.Hosting.Site only
        /// when this method itself is compiled, not when a caller is.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Type GetHostingSiteType()
        {
            return typeof(Microsoft.Web.Hosting.Site);
        }

        internal static bool IsFirstConfigMode(ConfigurationPaths paths)
        {
            return paths.ConfigurationSource == Visibility2.Primary;
        }

        internal static bool IsSecondaryMode()
        {
            // Reads the process-wide operation mode, unlike IsFirstConfigMode, which looks only at
            // the given paths.
            return ip.DeploymentProviderRegistry.OperationMode == Visibility2.Secondary;
        }

        internal static bool ShouldSkipFileValidation(ConfigurationPaths paths)
        {
            // Any machine with IIS 7 or newer skips validation whatever the paths hold; on older
            // IIS it is skipped only when paths has overrides. Evaluating this triggers the
            // registry read.
            if (IsIis7OrNewer || !paths.HasNoOverrides)
            {
                return true;
            }
            return false;
        }

        internal static bool IsIis8OrNewer
        {
            // These three properties use the registry value, not an OperatingSystemInfo; for
            // example, a MajorVersion of 7 makes IsIis7OrNewer and IsIis6OrNewer true and
            // IsIis8OrNewer false.
            get { return IisMajorVersion >= 8; }
        }

        internal static bool IsIis7OrNewer
        {
            get { return IisMajorVersion >= 7; }
        }

        internal static bool IsIis6OrNewer
        {
            get { return IisMajorVersion >= 6; }
        }

        private static int IisMajorVersion
        {
            get
            {
                if (!s_iisMajorVersion.HasValue)
                {
                    // The value is stored before it is returned, so the registry is read at most
                    // once; if the read throws, the field stays null and the next access tries
                    // again.
                    s_iisMajorVersion = sv.RegistryReader.ReadInt(Microsoft.Win32.Registry.LocalMachine, "SOFTWARE\\Microsoft\\InetStp", "MajorVersion");
                }
                return s_iisMajorVersion.Value;
            }
        }
    }
}
