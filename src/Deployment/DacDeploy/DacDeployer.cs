/*
 * Drives DAC services entirely through reflection. The constructor creates the services instance
 * from the connection string and builds a publish-options object from the settings. BuildPackage
 * extracts the database into an in-memory stream. GenerateOutput loads a package from a stream
 * and, depending on the option, produces a deploy report, produces a deploy script, or deploys.
 * Both methods subscribe trace handlers before calling the service, so service messages and
 * progress events reach the deployment context's trace. The table list that makes extraction
 * include data is built lazily by _DacService.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Deployment.Resources;
using Deployment.Session;
using Kinds;
using mf;
using SettingsCollections;
using Tracing;
using tv;
using yx;

namespace Deployment.DacDeploy
{
    /// <summary>
    /// Wrapper for Microsoft.SqlServer.Dac.DacServices.
    /// </summary>
    class DacDeployer
    {
        #region Fields

        private const string MessagePropName = "Message";
        private const string MessageTypePropName = "MessageType";
        private const string StatusPropName = "Status";
        private const string DeployMethod = "Deploy";
        private const string GenerateDeployReportMethod = "GenerateDeployReport";
        private const string GenerateDeployScriptMethod = "GenerateDeployScript";
        private const string ProgressChangedEvent = "ProgressChanged";
        private const string AllowIncompatiblePlatformOption = "AllowIncompatiblePlatform";
        private const string IncludeTransactionalScriptsOption = "IncludeTransactionalScripts";
        /// <summary>
        /// Returns the schema and name of every user table (type 'U'). _DacService turns each row
        /// into a package object id.
        /// </summary>
        private const string SqlUserTablesCommand = "SELECT SCHEMA_NAME(schema_id), OBJECT_NAME(object_id) FROM sys.objects WHERE type = 'U'";
        private const string AddMethod = "Add";

        /// <summary>
        /// Table list passed to Extract. It is filled once on the first read of _DacService and
        /// stays null when data is excluded.
        /// </summary>
        private object _dacService;
        /// <summary>
        /// Set to true in the constructor and then possibly overwritten by an includeData setting.
        /// It gates whether _DacService builds a table list.
        /// </summary>
        private bool _includeData;
        private DeploymentContext _syncContext;
        private SqlConnectionStringBuilder _csBuilder;
        private object _dacServicesInstance;
        /// <summary>
        /// Publish options object passed unchanged to every report, script and deploy call.
        /// </summary>
        private object _deployOptions;
        /// <summary>
        /// Option last passed to GenerateOutput; it selects which service method runs.
        /// </summary>
        private Kind2 _currentOpName;

        #endregion

        #region Constructor

        internal DacDeployer(
            string connectionString,
            SettingsCollection configuration,
            DeploymentContext syncContext)
        {
            _csBuilder = new SqlConnectionStringBuilder(connectionString);
            _syncContext = syncContext;

            // Any failure while creating the instance or applying settings is rethrown as a load
            // exception. A badly typed setting value therefore also surfaces as that exception.
            try
            {
                _dacServicesInstance = Activator.CreateInstance(EnvironmentInfo.DacServicesType, new object[] { connectionString });

                // This is set before PreparePublishOps runs, so a configured includeData value can
                // override the default.
                _includeData = true;

                PreparePublishOps(configuration);
            }
            catch (Exception e)
            {
                throw EnvironmentInfo.CreateLoadException(e, "Microsot.SqlServer.Dac.DacServices");
            }
        }

        #endregion

        #region Private properties

        private object _DacService
        {
            get
            {
                // When includeData is false, the getter returns null every time and no query runs,
                // so Extract receives a null table list.
                if (_dacService == null && _includeData)
                {
                    _dacService = Activator.CreateInstance(EnvironmentInfo.DacDeploymentServicesType);

                    SqlConnection siteDBConn = new SqlConnection(_csBuilder.ConnectionString);

                    try
                    {
                        // Uses the same connection string as the services instance. The finally
                        // block closes the connection even if the query throws.
                        siteDBConn.Open();

                        using (SqlCommand cmd = new SqlCommand(SqlUserTablesCommand, siteDBConn))
                        {
                            using (SqlDataReader reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    // Values are trimmed. For example, a row ("dbo ", "Orders")
                                    // becomes an object id for dbo and Orders.
                                    string schemaname = reader[0].ToString().Trim();
                                    string tablename = reader[1].ToString().Trim();

                                    object tempOptions = Activator.CreateInstance(EnvironmentInfo.PackageObjectIdType, new object[] { schemaname, tablename});
                                    // Add is invoked by name on the list object, once per user
                                    // table.
                                    EnvironmentInfo.InvokeMethod(_dacService, AddMethod, new object[] { tempOptions });
                                }
                            }
                        }
                    }
                    finally
                    {
                        siteDBConn.Close();
                    }

                }
                return _dacService;
            }
        }

        #endregion

        #region Internal methods

        internal Stream BuildPackage()
        {
            // Handlers are attached before Extract, so messages raised during extraction are
            // traced.
            SubscribeServicesMsgEvents(); // subscribe to event handles for Extract method call

            MemoryStream stream = new MemoryStream();

            // Arguments in order: target stream, database name from Initial Catalog, name, version
            // 1.0.0, description, table list (null when data is excluded), default extract target,
            // and a final null.
            EnvironmentInfo.InvokeExtract(_dacServicesInstance,
                                    new object[]
                                            {
                                                stream,
                                                _csBuilder.InitialCatalog,
                                                "Microsoft.Web.Deployment",
                                                new Version(1, 0, 0),
                                                "Microsoft.Web.Deployment",
                                                _DacService,
                                                aae.DacExtractTarget.Default,
                                                null
                                            });

            // The caller owns the returned stream.
            return stream;
        }


        internal string GenerateOutput(Stream stream, Kind2 option)
        {
            SubscribeServicesMsgEvents();

            object returnObj = null;

            _currentOpName = option;

            // The package handle is disposed when this block ends, so the package is only valid
            // for the single call made inside it.
            using (fk.DacPackageHandle package = new fk.DacPackageHandle(stream))
            {
                switch (_currentOpName)
                {
                    // The report and script branches keep the service's return value, which the
                    // method later hands back as a string.
                    case Kind2.GenerateDeployReport:
                        returnObj = EnvironmentInfo.InvokeMethod(_dacServicesInstance,
                                                            "GenerateDeployReport",
                                                            new object[]
                                                {
                                                    package.Package,
                                                    _csBuilder.InitialCatalog,
                                                    _deployOptions,
                                                    null
                                                });
                        break;

                    case Kind2.GenerateDeployScript:
                        returnObj = EnvironmentInfo.InvokeMethod(_dacServicesInstance,
                                                            "GenerateDeployScript",
                                                            new object[]
                                                {
                                                    package.Package,
                                                    _csBuilder.InitialCatalog,
                                                    _deployOptions,
                                                    null
                                                }
                        );
                        break;

                    // Any other Kind2 value deploys with upgradeExisting set to true. returnObj
                    // stays null, so the method returns null.
                    default:
                        EnvironmentInfo.InvokeMethod(_dacServicesInstance,
                                                "Deploy",
                                                new object[]
                                                    {
                                                            package.Package,
                                                            _csBuilder.InitialCatalog,
                                                            true, /* upgradeExisting */
                                                            _deployOptions,
                                                            null
                                                    }
                                                );
                        break;
                }
            }
            // The as-cast yields null if the invoked method did not return a string.
            return returnObj as string;
        }

        #endregion

        #region Private methods

        private void receiveDacServiceMessage(object source, EventArgs e)
        {

            // The event args carry an inner message object. MessageType and the text are read from
            // that inner object, not from the args.
            object messageArgs = EnvironmentInfo.GetProperty(e.GetType(), MessagePropName, e);
            object messageType = EnvironmentInfo.GetProperty(messageArgs.GetType(), MessageTypePropName, messageArgs);
            string message = EnvironmentInfo.GetProperty(messageArgs.GetType(), MessagePropName, messageArgs) as String;

            TraceLevel messageLevel = TraceLevel.Info;

            if (messageType != null)
            {
                // Type 1 maps to Warning and 2 to Error. Any other value, or a missing type, stays
                // Info; for example, 2 traces as an error.
                int type = Convert.ToInt32(messageType, CultureInfo.InvariantCulture);
                if (type == 1)
                {
                    messageLevel = TraceLevel.Warning;
                }
                else if (type == 2)
                {
                    messageLevel = TraceLevel.Error;
                }
            }

            _syncContext.Trace(new TraceMessage(messageLevel, message));
        }


        private void receiveDacServiceProgessMessage(object source, EventArgs e)
        {
            // Both the Message and Status values are read from the args. Status is turned to text
            // with ToString, and both go into the DacEventMessage resource format.
            object status = EnvironmentInfo.GetProperty(e.GetType(), MessagePropName, e);
            string statusMsg = EnvironmentInfo.GetProperty(e.GetType(), StatusPropName, e).ToString();
            string progress = status as String;

            _syncContext.Trace(new TraceMessage(TraceLevel.Info, StringResources.DacEventMessage, progress, statusMsg));
        }


        private void PreparePublishOps(SettingsCollection configuration)
        {
            _deployOptions = Activator.CreateInstance(EnvironmentInfo.PublishOptionsType);

            // Both options are forced to true before the settings loop. A setting with the same
            // name that is listed in PublishMethodParameters can still override them.
            EnvironmentInfo.SetProperty(EnvironmentInfo.PublishOptionsType, AllowIncompatiblePlatformOption, ref _deployOptions, true);
            EnvironmentInfo.SetProperty(EnvironmentInfo.PublishOptionsType, IncludeTransactionalScriptsOption, ref _deployOptions, true);

            foreach (ComponentSetting property in configuration)
            {
                // Settings with a null value are skipped entirely.
                if (property.Value != null)
                {
                    if (ScriptingOptionSets.PublishMethodParameters.ContainsKey(property.Name))
                    {
                        // A setting whose name is a key in PublishMethodParameters is copied onto
                        // the options object under that same property name.
                        EnvironmentInfo.SetProperty(EnvironmentInfo.PublishOptionsType, property.Name, ref _deployOptions, property.Value);
                    }
                    else if (string.Equals(property.Name, "includeData", StringComparison.OrdinalIgnoreCase))
                    {
                        // The cast requires a boolean value. Any other type throws, and the
                        // constructor's catch wraps that into a load exception.
                        _includeData = (bool)property.Value;
                    }
                }
            }
        }


        private void SubscribeServicesMsgEvents()
        {
            // The handlers are bound by method name, so the strings here must match the private
            // handler names exactly; renaming either method breaks the subscription.
            EnvironmentInfo.AddEventHandler(EnvironmentInfo.DacServicesType, MessagePropName, "receiveDacServiceMessage", this, _dacServicesInstance);
            EnvironmentInfo.AddEventHandler(EnvironmentInfo.DacServicesType, ProgressChangedEvent, "receiveDacServiceProgessMessage", this, _dacServicesInstance);
        }

        #endregion
    }
}
