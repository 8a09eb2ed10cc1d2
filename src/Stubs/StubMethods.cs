using System.Data.Common;

namespace Stubs
{
    /// <summary>
    /// The calls into the SQL CE engine, which this machine lacks: a stand-in that keeps an
    /// embedded database (Data Source=file.sdf) as a SQLite file of that name, reached through
    /// the SQLite provider of un.SqliteDatabaseCreator.
    /// </summary>
    class StubMethods
    {
        /// <summary>
        /// Makes the empty database file the connection string names.
        /// </summary>
        internal static void Initialize(string connectionString)
        {
            using (DbConnection connection = OpenConnection(connectionString))
            {
                connection.Open();
            }
        }

        /// <summary>
        /// A connection (not yet open) to the database file the connection string names.
        /// </summary>
        internal static DbConnection OpenConnection(string connectionString)
        {
            return new un.SqliteDatabaseCreator(connectionString).GetConnection();
        }
    }
}
