using System.Data.SqlClient;

namespace cr
{
    /// <summary>
    /// A connection to a SQL Server that the management objects (SMO) are made over.
    /// </summary>
    internal class SqlSessionHandle
    {
        private readonly SqlConnection _connection;

        internal SqlSessionHandle(SqlConnection connection)
        {
            _connection = connection;
        }

        internal string ConnectionString
        {
            get { return _connection.ConnectionString; }
        }

        /// <summary>
        /// Ends the session: its connection is closed.
        /// </summary>
        internal void Close()
        {
            _connection.Close();
        }
    }
}
