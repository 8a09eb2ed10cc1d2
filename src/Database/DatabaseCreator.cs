using System;
using System.Data.Common;
using ConnectionStrings2;
using Deployment.Resources;
using DeploymentErrors3;

namespace Database
{
    abstract class DatabaseCreator
    {
        protected DatabaseCreator() { }

        // Build a connection string from the database-specific builder object,
        // and then create a connection object for that connection string.
        public virtual DbConnection GetConnection()
        {
            return GetConnection(ConnectionString);
        }

        // Attempt to create the database using the connection string without the database name.
        // Timeout is the amount of time (in seconds) to wait for the query to execute.
        public void EnsureDatabase(int timeout)
        {
            // The result still carries the server and credentials but none of the keys that name a
            // database, so the open succeeds even when the target database does not exist yet.
            string connectionString = GetDatabaseNameFromConnection();

            try
            {
                using (DbConnection connection = GetConnection(connectionString))
                {
                    connection.Open();

                    using (DbCommand command = connection.CreateCommand())
                    {
                        command.CommandTimeout = timeout;

                        // Subclasses may override CreateDatabase to run more than one statement on
                        // this same command and timeout.
                        CreateDatabase(command);
                    }
                }
            }
            catch (DbException ex)
            {
                throw new DeploymentWrapperException(ex, StringResources.CannotCreateDatabase, DatabaseName);
            }
        }

        protected virtual void CreateDatabase(DbCommand command)
        {
            command.CommandText = GetCreateScript();
            command.ExecuteNonQuery();
        }

        // Attempt to connect to the database using the specified connection string.
        public void TestConnection()
        {
            try
            {
                using (DbConnection connection = GetConnection())
                {
                    connection.Open();
                }
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                throw new DeploymentWrapperException(ex, StringResources.CannotConnectToDatabase, DatabaseName);
            }
            catch (DbException ex)
            {
                throw new DeploymentWrapperException(ex, StringResources.CannotConnectToDatabase, DatabaseName);
            }
        }

        // The connection string should be the same, but scrub the database name (if it exists)
        // from the connection string, just in case.
        public string GetDatabaseNameFromConnection()
        {
            string[] keysToRemove = new string[]{ "Database", "Initial Catalog", "AttachDBFilename" };
            return ConnectionStringHelper.RemoveConnectionStringKeys(ConnectionString, keysToRemove);
        }

        // Connection string of the instance represented by this helper.
        public string ConnectionString
        {
            get
            {
                return ConnectionStringBuilder.ConnectionString;
            }
        }

        // Builder that manages a connection string for this instance.
        public DbConnectionStringBuilder ConnectionStringBuilder
        {
            get
            {
                return _connectionStringBuilder;
            }
        }

        // Database represented by this instance.
        public string DatabaseName
        {
            get
            {
                // GetDatabase is called again on every read while it keeps returning null or
                // empty; a non-empty result is cached for the life of the instance.
                if (string.IsNullOrEmpty(_database))
                {
                    _database = GetDatabase();
                }
                return _database;
            }
        }

        // Forgets the database name read so far, for a database that was made again.
        public void Reset()
        {
            _database = null;
        }

        // Sets the connection string builder to the specified value.
        protected void SetConnectionStringBuilder(DbConnectionStringBuilder builder)
        {
            _connectionStringBuilder = builder;
        }

        // Abstract methods implemented by database-specific helper subclasses.
        protected abstract DbConnection GetConnection(String connectionString);
        protected abstract String GetDatabase();
        protected abstract String GetCreateScript();

        DbConnectionStringBuilder _connectionStringBuilder;
        string _database;
    }
}
