/*
 * Reports start, end and failure of a sync operation to a telemetry session, but only when running
 * inside Visual Studio and the user has opted in. One shared instance holds an initialized flag
 * that Initialize sets once. Initialize opts in, starts the session and hooks process-exit and
 * unhandled-exception events so the session is disposed. Each Report method returns early unless
 * that flag is set and opt-in still holds. Each method catches all exceptions and writes a warning
 * trace, so telemetry failures never reach the caller.
 */
using System;
using System.Reflection;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using abs;
using fy;
using Deployment.Options;
using Deployment.Resources;
using Deployment.Settings;
using Deployment.Sync;
using DeploymentTracing;
using SyncReporting;
using Telemetry;
using Telemetry2;

namespace WebDeploy.Telemetry
{
    internal sealed class SyncTelemetry
    {
        /// <summary>
        /// Telemetry has many possible invocation patterns, therefore
        /// we will use a simple singleton here to manage a couple of
        /// sentinel flags and the ability to evenully opt in.
        /// </summary>
        public static SyncTelemetry Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Lazily reads the file version of the executing assembly and caches it. The cache is not
        /// synchronized. If the read throws, the warning is traced, the field stays null, and the
        /// next access tries again, so callers must handle null as ReportSyncStart does.
        /// </summary>
        public FileVersionInfo ExecutingVersionInfo
        {
            get
            {
                if (versionInfo == null)
                {
                    try
                    {
                        versionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
                    }
                    catch (Exception ex)
                    {
                        TraceForwarder.WriteWarning(ex.ToString(), string.Empty, string.Empty);
                    }
                }

                return versionInfo;
            }
        }

        /// <summary>
        /// Created eagerly by the static initializer, so Instance never returns null.
        /// </summary>
        private static readonly SyncTelemetry instance = new SyncTelemetry();

        private const string SyncStartEventName = "vs/webdeploy/sync/start";

        private const string SyncEndEventName = "vs/webdeploy/sync/end";

        /// <summary>
        /// An int rather than a bool so Interlocked.Exchange can test and set it atomically: 0
        /// means not initialized or reset after a failure, 1 means Initialize has claimed it.
        /// </summary>
        private int initialized;

        private FileVersionInfo versionInfo;

        /// <summary>
        /// Private constructor for the singleton
        /// </summary>
        private SyncTelemetry()
        { }

        /// <summary>
        /// Perform a one-time opt in of the tooling telemetry, only when
        /// we are running in VS                                          
        /// </summary>
        public void Initialize(DeploymentOptions options)
        {
            // Exchange returns the previous value, so only the first caller sees 0 and does the
            // opt-in work. Later callers, and hosts other than DevEnv, fall through to the trace.
            // A non-DevEnv host still leaves the flag at 1, but the Report methods also require
            // IsOptedIn.
            if (Interlocked.Exchange(ref initialized, 1) == 0 && TelemetryEnvironment.Host == zf.AppTypeCategory.DevEnv)
            {
                // Wrap up any and all exceptions in telemetry...There is a design
                // decision that was made to keep things safe
                try
                {
                    TelemetryBridge.SetUseVsIsOptedIn(TelemetryEnvironment.HostVersionString);
                    // Returning here leaves initialized at 1 and skips the verbose trace below.
                    // The Report methods still stay silent because each one rechecks IsOptedIn.
                    if (!TelemetryBridge.IsOptedIn)
                        return;

                    // Both events route to the same handler, and the handlers are added at most
                    // once because of the atomic exchange above.
                    AppDomain.CurrentDomain.UnhandledException += OnProcessExit;
                    AppDomain.CurrentDomain.ProcessExit += OnProcessExit;

                    TelemetryBridge.StartSession();
                }
                catch (Exception ex)
                {
                    TraceForwarder.WriteWarning(ex.ToString(), string.Empty, string.Empty);
                    // Resetting the flag makes the Report methods skip posting. It also lets a
                    // later Initialize call pass the exchange and retry.
                    initialized = 0;
                }
            }

            TraceForwarder.WriteVerbose(String.Format(CultureInfo.CurrentCulture, "VS Version: {0}, OptedIn: {1}", TelemetryEnvironment.HostVersionString, TelemetryBridge.IsOptedIn), options.UserName, options.LogFilePath);
        }

        /// <summary>
        /// AppDomain.UnhandledException or AppDomain.ProcessExit handler - dispose the telemetry session. We will continue to listen - last one wins.
        /// </summary>
        public void OnProcessExit(Object sender, EventArgs e)
        {
            // The handlers can only have been attached after the flag was set, but a failure after
            // attachment resets it to 0, and then disposal is skipped.
            if (initialized == 0)
                return;

            try
            {
                // Checking IsSessionActive keeps the second of the two events, for example an
                // unhandled exception followed by process exit, from disposing an already disposed
                // session.
                if (TelemetryBridge.IsSessionActive)
                {
                    TelemetryBridge.DisposeSession();
                }
            }
            catch (Exception ex)
            {
                TraceForwarder.WriteWarning(ex.ToString(), string.Empty, string.Empty);
            }
        }

        /// <summary>
        ///  Start the sync operation - track the start and any additional state
        /// </summary>
        public void ReportSyncStart(SyncItem item, ProviderSettings providerSettings, DeploymentOptions options, SyncRuleSet ruleSet)
        {
            try
            {
                if (initialized == 0 || !TelemetryBridge.IsOptedIn)
                    return;

                dynamic startEvent = TelemetryBridge.CreateEvent("vs/webdeploy/sync/start");

                // FileVersion is sent when version info is available, otherwise an empty string.
                startEvent.Properties["VS.WebDeploy.Sync.Build"] = ExecutingVersionInfo == null ? "" : ExecutingVersionInfo.FileVersion;
                startEvent.Properties["VS.WebDeploy.Sync.Provider"] = providerSettings.ProviderKind.Name;
                // Classifies the AgentServiceUrl from options.ProviderSettings, not from the
                // providerSettings argument used for the provider name.
                startEvent.Properties["VS.WebDeploy.Sync.Destination"] = ClassifyDestination(options.ProviderSettings.AgentServiceUrl);
                startEvent.Properties["VS.WebDeploy.Sync.UseChecksum"] = ruleSet.UseChecksum;
                startEvent.Properties["VS.WebDeploy.Sync.WhatIf"] = ruleSet.WhatIf;
                TelemetryBridge.PostTelemetryEvent(startEvent);
            }
            catch (Exception ex)
            {
                TraceForwarder.WriteWarning(ex.ToString(), options.UserName, options.LogFilePath);
            }
        }

        /// <summary>
        /// End the sync operation - track the results
        /// </summary>
        public void ReportSyncEnd(DeploymentOptions options, SyncResults results, double durationMs)
        {
            try
            {
                if (initialized == 0 || !TelemetryBridge.IsOptedIn)
                    return;

                dynamic endEvent = TelemetryBridge.CreateEvent("vs/webdeploy/sync/end");

                // Record telemetry data
                endEvent.Properties["VS.WebDeploy.Sync.UserAgent"] = ClassifyUserAgent(options.TargetPath);
                // The counters and the duration are copied from SyncResults as they are, with no
                // scaling.
                endEvent.Properties["VS.WebDeploy.Sync.Warnings"] = results.Warnings;
                endEvent.Properties["VS.WebDeploy.Sync.Errors"] = results.Errors;
                endEvent.Properties["VS.WebDeploy.Sync.ObjectsAdded"] = results.ObjectsAdded;
                endEvent.Properties["VS.WebDeploy.Sync.ObjectsDeleted"] = results.ObjectsDeleted;
                endEvent.Properties["VS.WebDeploy.Sync.ObjectsUpdated"] = results.ObjectsUpdated;
                endEvent.Properties["VS.WebDeploy.Sync.BytesCopied"] = results.BytesCopied;
                endEvent.Properties["VS.WebDeploy.Sync.Duration_ms"] = durationMs;

                TelemetryBridge.PostTelemetryEvent(endEvent);

                TraceForwarder.WriteVerbose(String.Format(CultureInfo.CurrentCulture, StringResources.TelemetrySyncSent, "Success"), options.UserName, options.LogFilePath);
            }
            catch (Exception ex)
            {
                TraceForwarder.WriteWarning(ex.ToString(), options.UserName, options.LogFilePath);
            }
        }

        /// <summary>
        /// Fail the sync operation - and push details to the telemetry service
        /// </summary>
        public void ReportSyncFailure(DeploymentOptions options, Exception exception)
        {
            try
            {
                if (initialized == 0 || !TelemetryBridge.IsOptedIn)
                    return;

                // Uses the same event name as ReportSyncEnd. A failure is told apart by its
                // Exception property and by the absence of the result counters.
                dynamic failureEvent = TelemetryBridge.CreateEvent("vs/webdeploy/sync/end");

                // Record telemetry data
                failureEvent.Properties["VS.WebDeploy.Sync.UserAgent"] = ClassifyUserAgent(options.TargetPath);
                // Only the exception's type name is sent, not its message or stack. A null
                // exception throws here and ends in the catch below.
                failureEvent.Properties["VS.WebDeploy.Sync.Exception"] = exception.GetType().FullName;

                TelemetryBridge.PostTelemetryEvent(failureEvent);

                TraceForwarder.WriteVerbose(String.Format(CultureInfo.CurrentCulture, StringResources.TelemetrySyncSent, "Failure"), options.UserName, options.LogFilePath);
            }
            catch (Exception ex)
            {
                TraceForwarder.WriteWarning(ex.ToString(), options.UserName, options.LogFilePath);
            }
        }

        private static string ClassifyDestination(string destination)
        {
            string result = "Other";
            Uri uri = null;
            try
            {
                // RelativeOrAbsolute lets relative strings parse. Reading Host on a relative Uri
                // throws InvalidOperationException, which the empty catch absorbs, leaving
                // "Other".
                if (Uri.TryCreate(destination, UriKind.RelativeOrAbsolute, out uri))
                {
                    // See if its an Azure Uri
                    if (uri.Host != null)
                    {
                        if (uri.Host.IndexOf("azurewebsites", StringComparison.OrdinalIgnoreCase) != -1 ||
                            uri.Host.IndexOf("chinacloudsites.cn", StringComparison.OrdinalIgnoreCase) != -1)
                        {
                            result = "Azure";
                            // Returning early gives the Azure host check priority over the scheme
                            // check.
                            return (result);
                        }
                    }
                    if (uri.Scheme != null)
                    {
                        // A substring test, so both http and https match.
                        if (uri.Scheme.IndexOf("http", StringComparison.OrdinalIgnoreCase) != -1)
                        {
                            result = "IIS";
                        }
                    }
                }
            }
            catch (Exception) { }

            return (result);
        }

        /// <summary>
        /// Returns "VS" when the value contains both "VS" and "WTE", ignoring case. Otherwise it
        /// returns "VSTS" when the runtime HTTP user agent contains "TFS" or "VSTS", and "Other" in
        /// every other case. A null or empty value skips the VS check and goes to the HTTP user
        /// agent fallback.
        /// </summary>
        private static string ClassifyUserAgent(string userAgent)
        {
            string result = "Other";
            if (!string.IsNullOrEmpty(userAgent) && userAgent.IndexOf("VS", StringComparison.OrdinalIgnoreCase) != -1 && userAgent.IndexOf("WTE", StringComparison.OrdinalIgnoreCase) != -1)
            {
                result = "VS";
            }
            else
            {
                string httpUserAgent = RuntimeEnvironment.HttpUserAgent;
                if (!string.IsNullOrEmpty(httpUserAgent))
                {
                    if (httpUserAgent.IndexOf("TFS", StringComparison.OrdinalIgnoreCase) != -1 ||
                        httpUserAgent.IndexOf("VSTS", StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        result = "VSTS";
                    }
                }
            }
            return (result);
        }
    }
}
