/*
 * Holds the settings shared by SQL database deployment providers: connection details derived from
 * the source path, target options read from Info.Target, and flags the caller sets. Some values
 * are computed on first read and cached, so later setting changes do not reach them. Others are
 * read from the settings on every access.
 */
using System;
using System.Data.SqlClient;
using Database;
using Deploy.DatabaseProviders;
using Deployment.Session;
using a;
using Limits;
using Parsing;
using Providers4;
using rk;
using SettingsCollections;
using SqlDatabases;
using TransactedDatabase;

namespace Deployment.Sql2
{
    internal abstract class SqlDeploymentBase : DatabaseProviderBase
    {
        internal const string DatabaseNameKey = "databaseName";

        private DatabaseCreator _databaseSettings;
        private TransactedConnection _syncOptions;
        private bool _useWindowsAuth;
        private bool _allowSchemaChanges;
        private bool _allowDataChanges;
        private bool? _dropDestinationDatabase;
        private int? _commandTimeout;

        public SqlDeploymentBase(ProviderInfo provider, DeploymentContext context) : base(provider, context)
        {
        }

        /// <summary>
        /// Reads commandTimeout and uses ConnectionLimits.MaximumCommandTimeout both as the default
        /// and as the ceiling. Only the upper bound is applied: a larger setting is lowered to the
        /// maximum, and smaller values pass through unchanged.
        /// </summary>
        internal static int GetCommandTimeout(SettingsCollection providerSettings)
        {
            int maximumCommandTimeout = (int)ConnectionLimits.MaximumCommandTimeout;
            int timeout = providerSettings.GetSettingValue<int>("commandTimeout", maximumCommandTimeout);
            if (timeout > maximumCommandTimeout)
            {
                timeout = maximumCommandTimeout;
            }
                
            return timeout;
        }

        #region Public Properties

        /// <summary>
        /// Tries to decrypt the password part of SourcePath and records the result in
        /// Info.Native.ProtectedValue. If decryption raises a DeploymentException, the raw
        /// SourcePath is returned and ProtectedValue is not set.
        /// </summary>
        protected override string KeyPath
        {
            get
            {
                string ret;
                try
                {
                    ret = ParseHelpers.DecryptValue(SourcePath, "password");
                    Info.Native.ProtectedValue = ret;
                    return ret;
                }
                catch (Microsoft.Web.Deployment.DeploymentException)
                {
                    return SourcePath;
                }
            }
        }

        internal string DatabaseName
        {
            get { return DatabaseSettings.DatabaseName; }
        }

        internal bool DropDestinationDatabase
        {
            get 
            {
                if (!_dropDestinationDatabase.HasValue)
                {
                    // Read once from the target settings, defaulting to false, and cached for
                    // later calls.
                    _dropDestinationDatabase = Info.Target.GetSettingValue<bool>("dropDestinationDatabase", false);
                }
                return _dropDestinationDatabase.Value;
            }             
        } 

        internal string CreateConnectionString
        {
            get { return Info.Target.GetSettingValue<string>("createDBConnectionString", String.Empty); } 
        }

        internal string CommandDelimiter
        {
            // Read on every access; the default separator is GO between the escaped newline
            // sequences written in the literal.
            get { return Info.Target.GetSettingValue<string>("commandDelimiter", "\\nGO\\n"); }
        }

        internal bool RemoveCommandDelimiter
        {
            get { return Info.Target.GetSettingValue<bool>("removeCommandDelimiter", true); }
        }

        internal int CommandTimeout
        {
            get
            {
                if (!_commandTimeout.HasValue)
                {
                    _commandTimeout = GetCommandTimeout(Info.Target);
                }

                return _commandTimeout.Value;
            }
        }

        internal SqlConnectionStringBuilder ConnectionStringBuilder
        {
            // The cast throws InvalidCastException if DatabaseSettings supplies a builder of
            // another type.
            get { return (SqlConnectionStringBuilder)DatabaseSettings.ConnectionStringBuilder; }
        }

        internal DatabaseCreator DatabaseSettings
        {
            get
            {
                // Built on first access from SourcePath and the UseWindowsAuth value at that
                // moment. Changing UseWindowsAuth afterwards does not rebuild it, so set it before
                // reading DatabaseName, ConnectionStringBuilder or this property.
                if (_databaseSettings == null)
                {
                    _databaseSettings = new SqlDatabaseProvider(SourcePath, _useWindowsAuth);
                }

                return _databaseSettings;
            }
        }

        internal bool UseWindowsAuth
        {
            get
            {
                return _useWindowsAuth;
            } 
            set
            {
                _useWindowsAuth = value;
            }
        }

        internal TransactedConnection SyncOptions
        {
            get
            {
                return _syncOptions;
            }
            set
            {
                _syncOptions = value;
            }
        }

        internal bool AllowSchemaChanges
        {
            get
            {
                return _allowSchemaChanges;
            }
            set
            {
                _allowSchemaChanges = value;
            }
        }

        internal bool AllowDataChanges
        {
            get
            {
                return _allowDataChanges;
            }
            set
            {
                _allowDataChanges = value;
            }
        }
        #endregion
    }
}
