/*
 * Supplies the MySQL parts of the database-creating base class. Connections and connection-string
 * builders come from the MySQL loader, the database name is read from the builder's Database key,
 * and the create script is built from that name.
 */
namespace MySqlProviders3
{
	using System;
	using System.Data.Common;

	class MySqlDatabaseProvider : Database.DatabaseCreator
	{
		public MySqlDatabaseProvider(string connectionString)
		{
			SetConnectionStringBuilder(CreateBuilder(connectionString));
		}
		protected override DbConnection GetConnection(string connectionString)
		{
			return MySqlProviders2.MySqlProviderLoader.CreateConnection2(connectionString);
		}
		public static DbConnectionStringBuilder CreateBuilder(string connectionString)
		{
			return MySqlProviders2.MySqlProviderLoader.BuildConnectionStringBuilder(connectionString, Deployment.Resources.StringResources.InvalidConnectionStringOrAbsolutePath);
		}
		protected override string GetDatabase()
		{
			return ConnectionStringBuilder["Database"] as string;
		}
		protected override string GetCreateScript()
		{
			// Backticks in the name are doubled so it stays one quoted identifier. A null name
			// gives an empty identifier.
			return an.StringFormatter.FormatInvariant("CREATE DATABASE IF NOT EXISTS `{0}`", new object[] { (DatabaseName ?? String.Empty).Replace("`", "``") });
		}
	}
}
