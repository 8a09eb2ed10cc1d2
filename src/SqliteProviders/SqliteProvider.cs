/*
 * Describes the SQLite database provider to the provider framework. It supplies a fixed key, the
 * connection-string attribute that holds the file path, display texts from string resources, and a
 * sample connection string. Create is the factory hook that builds the working provider for a
 * given ProviderInfo and DeploymentContext.
 */
using acp;
using DatabaseProviders;
using Deployment.Resources;
using Deployment.Session;
using mr;
using Providers4;

namespace SqliteProviders
{
    /// <summary>
    /// Implementation of the database provider for SQLite.
    /// </summary>
    [ProviderAttribute]
    internal class SqliteProvider : DatabaseProviderBase
    {
        /// <summary>
        /// Name used to reference the provider
        /// </summary>
        public const string SqliteProviderKey = "dbSqlite";

        /// <summary>
        /// Name of the provider used in the provider manifest
        /// </summary>
        public override string Name
        {
            // Returns the SqliteProviderKey constant, so the name and the key are always the same
            // text.
            get { return SqliteProviderKey; }
        }

        /// <summary>
        /// Name of the connection string attribute that holds the path.
        /// </summary>
        protected override string PathAttributeName
        {
            get
            {
                return "path";
            }
        }

        /// <summary>
        /// Display name of the provider used in UI or CLI listings
        /// </summary>
        public override string Description
        {
            get
            {
                return StringResources.ProviderFriendlyNameSqliteProvider;
            }
        }

        /// <summary>
        /// Display text that decribes the scenario that the provider is used for.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                return StringResources.SqliteProviderDescription;
            }
        }

        /// <summary>
        /// Typical connection string associated with this provider in the form key = value;.pairs
        /// </summary>
        public override string SiteName
        {
            get
            {
                // A fixed template of key=value pairs separated by semicolons, not a string built
                // from settings.
                return @"Data Source=filename;Version=3;Password=password;";
            }
        }

        /// <summary>
        /// Create a new SQLite Provider
        /// </summary>
        /// <param name="providerSettings">Settings to be applied to the provider instance</param>
        /// <param name="basekey">Deployment context of the provider instance</param>
        /// <returns>New provider instance</returns>
        protected override ProviderBase Create(ProviderInfo providerSettings, 
                                               DeploymentContext basekey)
        {
            // The global:: qualifier starts the lookup at the root namespace, so the same-named
            // type in App.Sqlite is built rather than this class. It receives both arguments
            // unchanged.
            return new global::App.Sqlite.SqliteProvider(providerSettings, basekey);
        }

    }
}
