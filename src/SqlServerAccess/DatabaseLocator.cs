/*
 * Looks up databases on a SQL server through SMO by reflection. The SMO Server object is built
 * once, lazily, from the session's connection string, then a named entry is taken from its
 * Databases collection and wrapped with the name.
 */
using System;
using cr;
using yx;
using Deployment.Smo;

namespace SqlServerAccess
{
    /// <summary>
    /// Looks up databases on a SQL Server
    /// </summary>
    internal class DatabaseLocator
    {
        private SqlSessionHandle _sqlServer;
        private object _smoServerObject;

        internal DatabaseLocator(SqlSessionHandle sqlServer)
        {
            _sqlServer = sqlServer;
        }

        internal SmoObjectWrapper GetDatabase(string name)
        {
            // Reading SmoServerObject here is what triggers creation of the server object on the
            // first lookup.
            object smoDatabaseObject = EnvironmentInfo.GetReflectionObject(EnvironmentInfo.ServerType, "Databases", name, SmoServerObject);
            return new SmoObjectWrapper(name, smoDatabaseObject);
        }

        private object SmoServerObject
        {
            get
            {
                // If creation throws, the field stays null, so the next lookup tries to create the
                // server object again.
                if (_smoServerObject == null)
                {
                    try
                    {
                        _smoServerObject = Activator.CreateInstance(EnvironmentInfo.ServerType, _sqlServer.ConnectionString);
                    }
                    catch (Exception exception)
                    {
                        // Any failure is rethrown as a load exception naming the SMO Server type.
                        throw EnvironmentInfo.CreateLoadException(exception, "Microsoft.SqlServer.Management.Smo.Server");
                    }
                }
                return _smoServerObject;
            }
        }
    }
}
