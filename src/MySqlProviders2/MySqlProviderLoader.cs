/*
 * Finds, loads and caches one MySQL DbProviderFactory for the process, then uses it to create
 * connections and connection string builders. LoadProviderFactory fills the static providerFactory
 * on the first call: from assembly names listed as registry subkeys if there are any, otherwise
 * through a separate AppDomain on Windows 8 or later or the registered MySql.Data.MySqlClient
 * provider, then through fallback assembly names. Once set, the cached factory is returned without
 * further lookup; if every route fails a DeploymentException is thrown and the next call tries
 * again. Initialize only forces that load early.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Microsoft.Win32;
using Microsoft.Web.Deployment;
using Microsoft.Web.Deployment.MySqlHelper;
using App.TraceHelpers;
using Deployment.Resources;
using a;
using ob;
using sv;
using vz;
using yx;

namespace MySqlProviders2
{
    internal static class MySqlProviderLoader
    {
        /// <summary>
        /// Set by the first successful load and never reset, so every later call shares the same
        /// factory.
        /// </summary>
        static DbProviderFactory providerFactory;

        /// <summary>
        /// Cached even when empty, so the registry is read only once per process.
        /// </summary>
        static string[] savedInvariantNames;

        /// <summary>
        /// Subkey names under the DorvoDex MySqlConnector key are read once and cached. The empty
        /// name is dropped, and the order is reversed before loading.
        /// </summary>
        static private string[] InvariantNames
        {
            get
            {
                if (savedInvariantNames == null)
                {
                    var subKeys = RegistryReader.GetSubKeyNames(
                        Microsoft.Win32.Registry.LocalMachine,
                        "Software\\Microsoft\\IIS Extensions\\DorvoDex\\3\\MySqlConnector");

                    if (subKeys.Length > 0)
                    {
                        var list = new List<string>(subKeys);
                        list.Remove(String.Empty);
                        list.Reverse();
                        savedInvariantNames = list.ToArray();
                    }
                    else
                    {
                        savedInvariantNames = new string[0];
                    }
                }

                return savedInvariantNames;
            }
        }

        static private DbProviderFactory LoadProviderFactory()
        {
            Exception savedException = null;

            if (MySqlProviderLoader.providerFactory == null)
            {
                if (MySqlProviderLoader.InvariantNames.Length > 0)
                {
                    // Names are tried in order and the first success is kept.
                    foreach (string name in MySqlProviderLoader.InvariantNames)
                    {
                        // The first name that loads ends the loop; if none loads, the first
                        // exception becomes the inner exception of the error thrown below.
                        try
                        {
                            MySqlProviderLoader.providerFactory = LoadFactoryFromAssemblyName(name);
                            break;
                        }
                        catch (Exception ex)
                        {
                            // Keep the first exception for the error report, trace the others.
                            if (savedException == null)
                                savedException = ex;
                            else
                                TraceHelper.LogInfo(LogLevel.Error, ex.ToString());
                        }
                    }
                }
                else
                {
                    try
                    {
                        // On Windows 8 or later the factory assembly name is resolved in a
                        // temporary AppDomain; earlier versions ask DbProviderFactories for the
                        // registered invariant name directly. A failure here becomes the exception
                        // to report.
                        if (EnvironmentInfo.IsWindows8OrLater)
                        {
                            MySqlProviderLoader.providerFactory = LoadProviderFactoryWin8();
                        }
                        else
                        {
                            MySqlProviderLoader.providerFactory = DbProviderFactories.GetFactory("MySql.Data.MySqlClient");
                        }
                    }
                    catch (Exception ex)
                    {
                        savedException = ex;
                    }

                    // Also reached when LoadProviderFactoryWin8 returns null without throwing.
                    if (MySqlProviderLoader.providerFactory == null)
                    {
                        // try the list of known names
                        foreach (string name in FallbackProviderNames.AssemblyQualifiedNames)
                        {
                            // There is no break, so every fallback name is tried and the factory
                            // from the last one that loads is kept; when savedException already
                            // holds the earlier failure, these exceptions are only traced.
                            try
                            {
                                MySqlProviderLoader.providerFactory = LoadFactoryFromAssemblyName(name);
                            }
                            catch (Exception ex)
                            {
                                // Keep the first exception for the error report, trace the others.
                                if (savedException == null)
                                    savedException = ex;
                                else
                                    TraceHelper.LogInfo(LogLevel.Error, ex.ToString());
                            }
                        }
                    }
                }
            }

            // Both approaches failed, throw an error
            if (MySqlProviderLoader.providerFactory == null)
                throw new DeploymentException(StringResources.MySqlConnectorRequired, savedException);

            return MySqlProviderLoader.providerFactory;
        }

        /// <summary>
        /// Creates a DbConnectionStringBuilder for the given connection string.
        /// </summary>
        static public DbConnectionStringBuilder BuildConnectionStringBuilder(string connectionString,
            string description)
        {
            // A null or empty string is rejected before the provider is loaded, with description
            // as the message format and the string as its argument.
            if (string.IsNullOrEmpty(connectionString))
                throw new DeploymentException(description, new object[] { connectionString });

            // Loading the factory here means a missing connector surfaces as the
            // MySqlConnectorRequired error before any parsing.
            DbConnectionStringBuilder connectionStringBuilder = MySqlProviderLoader.LoadProviderFactory().CreateConnectionStringBuilder();

            object value;

            DbConnectionStringBuilder resultBuilder;
            try
            {
                connectionStringBuilder.ConnectionString = connectionString;
                // Options forced on every builder: user variables allowed, pooling off, and a
                // Connection Timeout held as an unsigned value above
                // ConnectionLimits.ConnectionTimeout lowered to that limit; a timeout held as any
                // other type is left as is.
                connectionStringBuilder.Add("Allow User Variables", true);

                if (connectionStringBuilder.TryGetValue("Connection Timeout", out value) && value is uint && ((uint)value) > ConnectionLimits.ConnectionTimeout)
                {
                    connectionStringBuilder["Connection Timeout"] = ConnectionLimits.ConnectionTimeout;
                }
                connectionStringBuilder["Pooling"] = false;
                resultBuilder = connectionStringBuilder;

            }
            catch (Exception exception)
            {
                // Parse and key errors from a malformed string are wrapped with the description
                // and the string; any other exception is rethrown unchanged.
                if (exception is FormatException || exception is KeyNotFoundException ||
                    exception is ArgumentException)
                    throw new DeploymentException(exception, description, new object[] { connectionString });
                else
                    throw;
            }

            return resultBuilder;
        }

        /// <summary>
        /// The connection gets the string exactly as given; none of the options
        /// BuildConnectionStringBuilder forces are applied here.
        /// </summary>
        static public DbConnection CreateConnection2(string connString)
        {
            DbConnection dbConn = MySqlProviderLoader.LoadProviderFactory().CreateConnection();
            dbConn.ConnectionString = connString;
            return dbConn;
        }

        static public void Initialize()
        {
            MySqlProviderLoader.LoadProviderFactory();
        }

        /// <summary>
        /// Creates a temporary AppDomain sharing the current base directory, configuration file and
        /// application name, asks a FactoryAssemblyNameGetter inside it for the factory assembly
        /// name, and loads that name back in the current domain. The domain is unloaded in finally
        /// whether or not loading succeeds, and a null or empty name returns null so the caller
        /// moves on to the fallback names.
        /// </summary>
        static private DbProviderFactory LoadProviderFactoryWin8()
        {
            DbProviderFactory loadedProviderFactory = null;

            AppDomain tmpDomain = null;
            try
            {
                var newAppDomainSetup = new AppDomainSetup()
                    {
                        ApplicationBase = AppDomain.CurrentDomain.SetupInformation.ApplicationBase,
                        ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile,
                        ApplicationName = AppDomain.CurrentDomain.SetupInformation.ApplicationName,
                        LoaderOptimization = LoaderOptimization.MultiDomain
                    };

                // A new GUID keeps each temporary domain name distinct.
                tmpDomain = AppDomain.CreateDomain("DbProvider domain" + Guid.NewGuid().ToString(), null, newAppDomainSetup);
                string providerFactoryInitString =
                    ((FactoryAssemblyNameGetter)tmpDomain.CreateInstanceAndUnwrap(typeof(FactoryAssemblyNameGetter).Assembly.FullName,
                                                                                  typeof(FactoryAssemblyNameGetter).FullName))
                    .GetFactoryAssemblyName();

                if (!String.IsNullOrEmpty(providerFactoryInitString))
                    loadedProviderFactory = LoadFactoryFromAssemblyName(providerFactoryInitString);
            }
            finally
            {
                if (tmpDomain != null)
                    AppDomain.Unload(tmpDomain);
            }

            return loadedProviderFactory;
        }

        /// <summary>
        /// Loads the named assembly, resolves MySql.Data.MySqlClient.MySqlClientFactory in it and
        /// calls its parameterless constructor, casting the instance to DbProviderFactory.
        /// </summary>
        static private DbProviderFactory LoadFactoryFromAssemblyName(string name)
        {
            // This will throw an exception if the assembly does not have the correct public constructor
            return (DbProviderFactory)InstanceFactory.ResolveType(EnvironmentInfo.LoadAssembly(name), "MySql.Data.MySqlClient.MySqlClientFactory").GetConstructor(new Type[0]).Invoke(null);
        }
    }
}
