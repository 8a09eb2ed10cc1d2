/*
 * Uses reflection to find the event, service, session and session-extension types in the telemetry
 * assembly exposed by Telemetry2.TelemetryEnvironment. The static constructor also reads the
 * service's static DefaultSession. The session members call that one object through dynamic
 * dispatch or reflection, so no compile-time reference to the telemetry types is needed. If any
 * lookup throws, the exception is traced as a warning and telemetryLoaded stays false. The session
 * calls then do nothing, IsSessionActive reports true and IsOptedIn reports false.
 */
using System;
using Microsoft.Web.Deployment.Tracing;

namespace Telemetry
{
    /// <summary>
    /// Worker class to wrap VSTelemetry assembly (Microsoft.VisualStudio.Telemetry.dll).
    /// Default session is not recorded If this assembly is not present.
    /// Invariant: We shouldn't crash even if Microsoft.VisualStudio.Telemetry.dll is missing or not correct.
    /// </summary>
    internal static class TelemetryBridge
    {
        private const string TelemetryEventTypeName = "Microsoft.VisualStudio.Telemetry.TelemetryEvent";

        private const string TelemetryServiceTypeName = "Microsoft.VisualStudio.Telemetry.TelemetryService";

        private const string TelemetrySessionTypeName = "Microsoft.VisualStudio.Telemetry.TelemetrySession";

        private const string TelemetrySessionExtensionsTypeName = "Microsoft.VisualStudio.Telemetry.TelemetrySessionExtensions";

        private static Type telemetryEventType;

        private static Type telemetryServiceType;

        private static Type telemetrySessionType;

        private static Type telemetrySessionExtensionsType;

        private static object defaultSession = null;

        /// <summary>
        /// Set only after all four types and the default session resolve without throwing; it gates
        /// every session call below.
        /// </summary>
        private static bool telemetryLoaded = false;

        static TelemetryBridge()
        {
            //If telemetryDLL is not present, these lines will throw exception and need to be bypassed.
            try
            {
                telemetryEventType = Telemetry2.TelemetryEnvironment.TelemetryAssembly.GetType(TelemetryEventTypeName, throwOnError: true, ignoreCase: true);
                telemetryServiceType = Telemetry2.TelemetryEnvironment.TelemetryAssembly.GetType(TelemetryServiceTypeName, throwOnError: true, ignoreCase: true);
                telemetrySessionType = Telemetry2.TelemetryEnvironment.TelemetryAssembly.GetType(TelemetrySessionTypeName, throwOnError: true, ignoreCase: true);
                telemetrySessionExtensionsType = Telemetry2.TelemetryEnvironment.TelemetryAssembly.GetType(TelemetrySessionExtensionsTypeName, throwOnError: true, ignoreCase: true);
                // A null PropertyInfo from a failed lookup throws here and is caught below,
                // leaving telemetryLoaded false; GetValue(null) reads DefaultSession as a static
                // property.
                defaultSession = GetPropertyInfo(telemetryServiceType, "DefaultSession").GetValue(null);
                telemetryLoaded = true;
            }
            catch (Exception ex)
            {
                DeploymentTracing.TraceForwarder.WriteWarning(ex.ToString(), string.Empty, string.Empty);
            }
        }

        /// <summary>
        /// Reports true when telemetry did not load; otherwise it is true only while the session's
        /// IsDisposed is false.
        /// </summary>
        public static bool IsSessionActive => !telemetryLoaded || (bool)(!(bool)((dynamic)defaultSession).IsDisposed);

        public static bool IsOptedIn => telemetryLoaded && (bool)((dynamic)defaultSession).IsOptedIn;

        public static object CreateEvent(string eventName)
        {
            return Activator.CreateInstance(telemetryEventType, eventName);
        }

        public static void DisposeSession()
        {
            // The IsDisposed check means a repeated call does not dispose the session a second
            // time.
            if (telemetryLoaded && !((dynamic)defaultSession).IsDisposed)
            {
                ((dynamic)defaultSession).Dispose();
            }
        }

        public static void PostTelemetryEvent(object telemetryEvent)
        {
            if (telemetryLoaded && telemetrySessionType != null)
            {
                // Asks for the PostEvent overload whose single parameter is exactly the event
                // type, then invokes it on the default session with the caller's event.
                telemetrySessionType.GetMethod("PostEvent", new Type[1] { telemetryEventType }).Invoke(defaultSession, new object[1] { telemetryEvent });
            }
        }

        public static void StartSession()
        {
            if (telemetryLoaded)
            {
                ((dynamic)defaultSession).Start();
            }
        }

        public static void SetUseVsIsOptedIn(string value)
        {
            if (telemetryLoaded)
            {
                ((dynamic)defaultSession).UseVsIsOptedIn(value);
            }
        }

        internal static object GetFieldValue(Type type, string name)
        {
            return type.GetField(name).GetValue(type);
        }

        private static System.Reflection.PropertyInfo GetPropertyInfo(Type type, string name)
        {
            // Searches public and non-public, static and instance members, ignoring case, so
            // DefaultSession is found whatever its visibility or casing.
            return type.GetProperty(name, System.Reflection.BindingFlags.IgnoreCase | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
        }
    }
}
