/*
 * Gates every call into the web deployment tracing library behind a flag that the static
 * constructor computes once from the runtime environment. The public members either write events
 * through the event writer or read and set the shared server kind, and they do nothing (or return
 * false) while the flag is off. Site-extension logging is gated a second time: it forwards only
 * while the shared kind equals AzureWebsite, so SetKindTwo must run before LogSite*, FlushLog or
 * IsLoggingEnabled have any effect. Each library call sits in its own non-inlined private helper,
 * which the public methods reach only after the checks pass.
 */
using System;
using System.Runtime.CompilerServices;

namespace DeploymentTracing
{
    
    internal static class TraceForwarder
    {
        /// <summary>
        /// Indicates whether events are forwarded to the tracing library.
        /// </summary>
        private static bool isActive;
        
        static TraceForwarder()
        {
            // Forwarding is enabled only when this flag is false; every later check must also
            // pass.
            if (!jc.RuntimeContext.jzg)
            {
                // Requires an operating system whose major version is 6 or higher; older systems
                // leave forwarding off.
                if ((Environment.OSVersion.Version.Major >= 6))
                {
                    // For example, on runtime major version 2 forwarding needs IsNet35Installed to
                    // be true, and on major version 4 it needs IsNet35OrHigher; any other runtime
                    // major version leaves the flag false.
                    if (((Environment.Version.Major == 2)
                                 && FrameworkDetection.DotNetVersionDetector.IsNet35Installed())
                                || ((Environment.Version.Major == 4)
                                    && FrameworkDetection.DotNetVersionDetector.IsNet35OrHigher()))
                    {
                        isActive = true;
                    }
                }
            }
        }

       
        /// <summary>
        /// Writes ServerKind.IIS into the library's shared EnvironmentHelper.Kind, which every
        /// later IsKindOne and IsKindTwo check reads.
        /// </summary>
        internal static void SetKindNone()
        {
            if (IsActive)
            {
                ApplyKindNone();
            }
        }

        /// <summary>
        /// Returns false while inactive without touching the library; otherwise it compares the
        /// shared kind with ServerKind.WAS.
        /// </summary>
        internal static bool IsKindOne()
        {
            if (IsActive)
            {
                return CheckKindOne();
            }
            else
                return false;
        }

        internal static void SetKindOne()
        {
            if (IsActive)
            {
                ApplyKindOne();
            }
        }

        /// <summary>
        /// Every site-extension member goes through this check, which needs both an active
        /// forwarder and a shared kind of AzureWebsite.
        /// </summary>
        internal static bool IsKindTwo()
        {
            if (IsActive)
            {
                return CheckKindTwo();
            }
            else
                return false;
        }

        internal static void SetKindTwo()
        {
            if (IsActive)
            {
                ApplyKindTwo();
            }
        }

        /// <summary>
        /// Reads false and ignores writes unless IsKindTwo holds, so it can be used without first
        /// checking the environment.
        /// </summary>
        internal static bool IsLoggingEnabled
        {
            get
            {
                if (IsKindTwo())
                {
                    return GetSiteLoggingEnabled();
                }
                else
                    return false;
            }
            set 
            {
                if (IsKindTwo())
                {
                    SetSiteLoggingEnabled(value);
                }
            }
        }

        internal static bool IsActive
        {
            get
            {
                return isActive;
            }
        }

        /// <summary>
        /// Every Write* method passes its arguments unchanged to the matching event writer method
        /// when active; when inactive the event is dropped with no error.
        /// </summary>
        internal static void WriteConnectionInfo(
            string components,
            string operation,
            string parameters)
        {           
            if (IsActive)
            {
                EventWriteConnectionInfo(components, operation, parameters);
            }
        }

        /// <summary>
        /// The numeric id is forwarded as given; no range check is done here.
        /// </summary>
        internal static void WriteDeploymentException(
            int id,
            string source,
            string message)
        {
            if (IsActive)
            {
                EventWriteDeploymentException(id, source, message);
            }
        }

        internal static void WriteError(
            string components,
            string operation,
            string message,
            string exception)
        {
            if (IsActive)
            {
                EventWriteError(components, operation, message, exception);
            }
        }

        internal static void WriteInfo(
            string components,
            string operation,
            string message)
        {
            if (IsActive)
            {
                EventWriteInfo(components, operation, message);
            }
        }

        internal static void WriteVerbose(
            string components,
            string operation,
            string message)
        {
            if (IsActive)
            {
                EventWriteVerbose(components, operation, message);
            }
        }

        internal static void WriteWarning(
            string components,
            string operation,
            string message)
        {
            if (IsActive)
            {
                EventWriteWarning(components, operation, message);
            }
        }

        /// <summary>
        /// Site logging forwards only when IsKindTwo holds; calls made before SetKindTwo are
        /// silently dropped rather than buffered.
        /// </summary>
        internal static void LogSiteError(
            string components,
            string operation,
            string message)
        {
            if (IsKindTwo())
            {
                SiteLogError(components, operation, message);
            }
        }

        internal static void LogSiteDeploymentException(
            string components,
            string operation,
            string message)
        {
            if (IsKindTwo())
            {
                SiteLogDeploymentException(components, operation, message);
            }
        }

        internal static void LogSiteConnectionInfo(
            string components,
            string operation)
        {
            if (IsKindTwo())
            {
                SiteLogConnectionInfo(components, operation);
            }
        }

        /// <summary>
        /// Flushes only under the same condition as the LogSite* methods, so a flush after the kind
        /// changes away from AzureWebsite does nothing.
        /// </summary>
        internal static void FlushLog()
        {
            if (IsKindTwo())
            {
                SiteFlush();
            }
        }

        /// <summary>
        /// NoInlining keeps each reference to a tracing library type inside its own method, so the
        /// runtime resolves those types only when a guarded call actually runs; inlined into a
        /// public method, they could be resolved even while forwarding is off.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ApplyKindNone()
        {
            Microsoft.Web.Deployment.Tracing.EnvironmentHelper.Kind = Microsoft.Web.Deployment.Tracing.ServerKind.IIS;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool CheckKindOne()
        {
            // Compares the shared kind set by SetKindOne, SetKindTwo or SetKindNone; a kind set
            // elsewhere in the library is seen here too.
            return Microsoft.Web.Deployment.Tracing.EnvironmentHelper.Kind == Microsoft.Web.Deployment.Tracing.ServerKind.WAS;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ApplyKindOne()
        {
            Microsoft.Web.Deployment.Tracing.EnvironmentHelper.Kind = Microsoft.Web.Deployment.Tracing.ServerKind.WAS;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool CheckKindTwo()
        {
            return Microsoft.Web.Deployment.Tracing.EnvironmentHelper.Kind == Microsoft.Web.Deployment.Tracing.ServerKind.AzureWebsite;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ApplyKindTwo()
        {
            Microsoft.Web.Deployment.Tracing.EnvironmentHelper.Kind = Microsoft.Web.Deployment.Tracing.ServerKind.AzureWebsite;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SetSiteLoggingEnabled(bool value)
        {
            // Sets the logger's static IsEnabled flag, which is shared by every caller in the
            // process.
            Microsoft.Web.Deployment.Tracing.SiteExtensionLogger.IsEnabled = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool GetSiteLoggingEnabled()
        {
            return Microsoft.Web.Deployment.Tracing.SiteExtensionLogger.IsEnabled;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void EventWriteConnectionInfo(
            string components,
            string operation,
            string parameters)
        {
            // The three strings are passed positionally and must stay in the event writer's
            // parameter order.
            Microsoft.Web.Deployment.Tracing.WebDeployEventWriter.EventWriteConnectionInfo(components, operation, parameters);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void EventWriteDeploymentException(
            int id,
            string source,
            string message)
        {
            Microsoft.Web.Deployment.Tracing.WebDeployEventWriter.EventWriteDeploymentException(id, source, message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void EventWriteError(
            string components,
            string operation,
            string message,
            string exception)
        {
            // The exception text travels as a plain string argument; no exception object is
            // passed.
            Microsoft.Web.Deployment.Tracing.WebDeployEventWriter.EventWriteError(components, operation, message, exception);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void EventWriteInfo(
            string components,
            string operation,
            string message)
        {
            Microsoft.Web.Deployment.Tracing.WebDeployEventWriter.EventWriteInfo(components, operation, message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void EventWriteVerbose(
            string components,
            string operation,
            string message)
        {
            Microsoft.Web.Deployment.Tracing.WebDeployEventWriter.EventWriteVerbose(components, operation, message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void EventWriteWarning(
            string components,
            string operation,
            string message)
        {
            Microsoft.Web.Deployment.Tracing.WebDeployEventWriter.EventWriteWarning(components, operation, message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SiteLogError(
            string components,
            string operation,
            string message)
        {
            // The site-extension helpers call SiteExtensionLogger directly with no second check,
            // so they rely on their public callers having checked IsKindTwo.
            Microsoft.Web.Deployment.Tracing.SiteExtensionLogger.LogError(components, operation, message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SiteLogDeploymentException(
            string components,
            string operation,
            string message)
        {
            Microsoft.Web.Deployment.Tracing.SiteExtensionLogger.LogDeploymentException(components, operation, message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SiteLogConnectionInfo(
            string components,
            string operation)
        {
            Microsoft.Web.Deployment.Tracing.SiteExtensionLogger.LogConnectionInfo(components, operation);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SiteFlush()
        {
            // Reached only through FlushLog, after both the active check and the AzureWebsite kind
            // check have passed.
            Microsoft.Web.Deployment.Tracing.SiteExtensionLogger.Flush();
        }
    }
}
