using System;
using System.Data.Common;
using System.Reflection;
using Database;
using Deployment;
using Deployment.Resources;
using Microsoft.Web.Deployment;

namespace un
{
    /// <summary>
    /// A SQLite database file, named by a connection string ("Data Source=file;Version=3"), reached
    /// through a SQLite ADO.NET provider: the first assembly named by a subkey of the registry's
    /// SqliteAssembly key that loads, else Mono's Mono.Data.Sqlite.
    /// </summary>
    internal class SqliteDatabaseCreator : DatabaseCreator
    {
        private const string DefaultAssemblyName = "Mono.Data.Sqlite, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756";

        private static DbProviderFactory factory;

        public SqliteDatabaseCreator(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new DeploymentException(StringResources.InvalidConnectionStringOrAbsolutePath, connectionString);
            }
            DbConnectionStringBuilder builder = Factory.CreateConnectionStringBuilder();
            try
            {
                builder.ConnectionString = connectionString;
            }
            catch (ArgumentException e)
            {
                throw new DeploymentException(e, StringResources.InvalidConnectionStringOrAbsolutePath, connectionString);
            }
            SetConnectionStringBuilder(builder);
        }

        private static DbProviderFactory Factory
        {
            get
            {
                if (factory == null)
                {
                    Exception error = null;
                    string[] names = sv.RegistryReader.GetSubKeyNames(Microsoft.Win32.Registry.LocalMachine, DeployConstants.DorvoDexSqliteAssemblyKey);
                    foreach (string name in names.Length > 0 ? names : new string[] { DefaultAssemblyName })
                    {
                        try
                        {
                            factory = LoadFactory(yx.EnvironmentInfo.LoadAssembly(name));
                            break;
                        }
                        catch (Exception e)
                        {
                            error = error ?? e;
                        }
                    }
                    if (factory == null)
                    {
                        throw new DeploymentException(StringResources.SQLiteRequired, error);
                    }
                }
                return factory;
            }
        }

        /// <summary>
        /// The provider factory of the assembly: the static Instance of its DbProviderFactory.
        /// </summary>
        private static DbProviderFactory LoadFactory(Assembly assembly)
        {
            foreach (Type type in assembly.GetExportedTypes())
            {
                if (typeof(DbProviderFactory).IsAssignableFrom(type))
                {
                    return (DbProviderFactory)type.GetField("Instance", BindingFlags.Public | BindingFlags.Static).GetValue(null);
                }
            }
            throw new DeploymentException(StringResources.SQLiteRequired);
        }

        protected override DbConnection GetConnection(string connectionString)
        {
            DbConnection connection = Factory.CreateConnection();
            connection.ConnectionString = connectionString;
            return connection;
        }

        protected override string GetDatabase()
        {
            return ConnectionStringBuilder["Data Source"] as string;
        }

        /// <summary>
        /// A SQLite database is a file that opening it makes: there is nothing to run.
        /// </summary>
        protected override string GetCreateScript()
        {
            return string.Empty;
        }

        /// <summary>
        /// Opening the connection made the file, so no statement runs (an empty one is refused).
        /// </summary>
        protected override void CreateDatabase(DbCommand command)
        {
        }
    }
}
