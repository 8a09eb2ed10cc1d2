/*
 * Holds the state of one deployment session and hands it to providers. Most of its properties read
 * straight through to the DeploymentOptions the session was built with. A string-keyed bag stores
 * values; ReleaseResources disposes each disposable value and the lazily created tracer cache, and
 * the bag is unusable afterward. Trace forwards every event to the options' writer and records the
 * most severe level seen among formatted messages. The result summary and the resource index are
 * created with the context, the copy buffer and tracer cache on first use.
 */
namespace Deployment.Session
{
    using qk;
    using fy;
    using abn;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Net;
    using App.Delegation;
    using App.Tracing;
    using Deployment.Agent;
    using Deployment.Options;
    using OffsetTables;
    using SerializedIndex;
    using SyncProviders;
    using SyncReporting;
    using Tracing3;

    /// <summary>
    /// Holds the options, named values, tracing and results of one deployment session.
    /// </summary>
    public class DeploymentContext
    {
        /// <summary>
        /// Starts at the default enum value, TraceLevel.Off, until a formatted message is traced.
        /// </summary>
        private TraceLevel minimumTraceLevel;
        private DeploymentOptions options;
        private Dictionary<string, object> values;
        private ArchiveOptions connectionState;
        private IntLongMap logWriter;
        private ObjectIndex resourceMap;
        private AccessControlList requestHandler;
        private SyncItem package;
        private DelegationContextCache tracer;
        private SyncResults summary;
        private byte[] copyBuffer;

        internal DeploymentContext(DeploymentOptions options, SyncItem package)
        {
            this.options = options;
            // ArchiveOptions gets a reference back to this context.
            this.connectionState = new ArchiveOptions(this);
            this.values = new Dictionary<string, object>();
            this.package = package;
            this.resourceMap = new ObjectIndex();
            this.summary = new SyncResults();
            // The log writer exists only when errors are not ignored; otherwise LogWriter stays
            // null unless it is set later.
            if (!this.options.IgnoreErrors)
            {
                this.logWriter = new IntLongMap();
            }
        }

        internal DeploymentOptions Options
        {
            get
            {
                return this.options;
            }
        }

        internal AgentEndpoint Destination
        {
            get
            {
                return this.options.ProviderSettings;
            }
        }

        public bool IsSilent
        {
            get
            {
                return this.options.EnableDiagnostics;
            }
        }

        public bool IsInteractive
        {
            get
            {
                return this.options.TraceEnabled;
            }
        }

        public ArchiveOptions ConnectionState
        {
            get
            {
                return this.connectionState;
            }
        }

        public bool IsDryRun
        {
            get
            {
                return this.options.IncludeAcls;
            }
        }

        public string ServerName
        {
            get
            {
                return this.options.EncryptPassword;
            }
        }

        public string UserName
        {
            get
            {
                return this.options.ServerUrl;
            }
        }

        public string SiteName
        {
            get
            {
                return this.options.UserName;
            }
        }

        public string ServiceUrl
        {
            get
            {
                return this.options.Password;
            }
        }

        public void SetValue(string key, object value)
        {
            // Last write wins: an existing key's value is replaced without disposing the old
            // value.
            if (this.values.ContainsKey(key))
            {
                this.values.Remove(key);
                this.values.Add(key, value);
                return;
            }

            this.values.Add(key, value);
        }

        public object GetValue(string key)
        {
            object value = null;
            // Returns null both for a missing key and for a key stored with null.
            this.values.TryGetValue(key, out value);
            return value;
        }

        public string Label
        {
            get
            {
                return this.options.AuthenticationType;
            }
        }

        public bool IsLoggingDisabled
        {
            get
            {
                // This is the same flag that, when set in the constructor, leaves LogWriter null.
                return this.options.IgnoreErrors;
            }
        }

        public int RetryCount
        {
            get
            {
                return this.options.RetryInterval;
            }
        }

        public int TimeoutSeconds
        {
            get
            {
                return this.options.RetryAttempts;
            }
        }

        public ServerConfiguration.ConfigurationPaths Credentials
        {
            get
            {
                return this.options.ExtraParameters;
            }
        }

        public bool HasPackage
        {
            get
            {
                // GetAttributes and the database provider read this to decide whether to warn
                // about package targets.
                return this.package != null;
            }
        }

        internal SyncItem Package
        {
            get
            {
                return this.package;
            }
        }

        internal SkipDirectives2.SkipDirectiveCollection Manifest
        {
            get
            {
                return this.options.SkipDirectives;
            }
        }

        internal IEnumerable<SyncProviderBase> ProviderList
        {
            get
            {
                return this.options.LinkExtensions;
            }
        }

        internal IntLongMap LogWriter
        {
            get
            {
                return this.logWriter;
            }
            set
            {
                this.logWriter = value;
            }
        }

        internal ObjectIndex ResourceMap
        {
            get
            {
                return this.resourceMap;
            }
            set
            {
                this.resourceMap = value;
            }
        }

        internal CookieCollection Cookies
        {
            get
            {
                return this.options.Cookies;
            }
            set
            {
                this.options.Cookies = value;
            }
        }

        /// <summary>
        /// Must be the session's last use of the value bag. Once values is set to null, a later
        /// SetValue or GetValue throws NullReferenceException.
        /// </summary>
        internal void ReleaseResources()
        {
            if (this.tracer != null)
            {
                this.tracer.Dispose();
                this.tracer = null;
            }

            if (this.values != null)
            {
                // Each disposable value is disposed, including values that callers handed in with
                // SetValue.
                foreach (object value in this.values.Values)
                {
                    IDisposable disposable = value as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }

                this.values = null;
            }
        }

        public void Trace(TraceEvent traceEvent)
        {
            if (traceEvent == null)
            {
                throw new ArgumentNullException("traceEvent");
            }

            // Only formatted messages affect MinimumTraceLevel; other events are only forwarded.
            if (traceEvent is FormattedTraceMessage)
            {
                if (this.MinimumTraceLevel == TraceLevel.Off)
                {
                    this.MinimumTraceLevel = traceEvent.Level;
                }

                // With Off as 0 and Error as 1, starting from Off, Warning sets the level to
                // Warning, then Error lowers it to Error, and a later Verbose leaves it unchanged.
                if (this.MinimumTraceLevel > traceEvent.Level)
                {
                    this.MinimumTraceLevel = traceEvent.Level;
                }
            }

            // Every event is forwarded, whatever its level.
            this.options.WriteTrace(traceEvent);
        }

        internal AccessControlList RequestHandler
        {
            get
            {
                return this.requestHandler;
            }
            set
            {
                this.requestHandler = value;
            }
        }

        internal DelegationContextCache Tracer
        {
            get
            {
                if (this.tracer == null)
                {
                    this.tracer = new DelegationContextCache();
                }

                return this.tracer;
            }
        }

        internal TraceLevel MinimumTraceLevel
        {
            get
            {
                return this.minimumTraceLevel;
            }
            private set
            {
                this.minimumTraceLevel = value;
            }
        }

        internal SyncResults Summary
        {
            get
            {
                return this.summary;
            }
        }

        internal byte[] CopyBuffer
        {
            get
            {
                if (this.copyBuffer == null)
                {
                    // A single 64 KB buffer is allocated once and reused by every caller in the
                    // session.
                    this.copyBuffer = new byte[65536];
                }

                return this.copyBuffer;
            }
        }
    }
}
