/*
 * Collects connection-string keywords as constants. Many of them come in groups that SQL Server
 * connection strings accept as alternative spellings of one setting: Initial Catalog and Database;
 * Data Source, Server, Address, Addr and Network Address; User Id and Uid; Password and Pwd;
 * Integrated Security and Trusted_Connection; Connect Timeout and Connection Timeout.
 */
namespace Constants.ConnectionStrings
{
    internal static class ConnectionKeywords
    {
        internal const string InitialCatalogKey = "Initial Catalog";
        internal const string DatabaseKey = "Database";
        internal const string DataSourceKey = "Data Source";
        internal const string ServerKey = "Server";
        internal const string AddressKey = "Address";
        internal const string AddrKey = "Addr";
        internal const string NetworkAddressKey = "Network Address";
        internal const string UserIdKey = "User Id";
        internal const string UidKey = "Uid";
        internal const string UserKey = "User";
        internal const string UserNameKey = "UserName";
        internal const string PasswordKey = "Password";
        internal const string PwdKey = "Pwd";
        internal const string IntegratedSecurityKey = "Integrated Security";
        internal const string TrustedConnectionKey = "Trusted_Connection";
        internal const string AttachDbFilenameKey = "AttachDBFilename";
        internal const string ExtendedPropertiesKey = "extended properties";
        internal const string InitialFileNameKey = "Initial File Name";
        internal const string ConnectTimeoutKey = "Connect Timeout";
        internal const string ConnectionTimeoutKey = "Connection Timeout";
        /// <summary>
        /// provider and provider connection string are Entity Framework connection-string keywords,
        /// and the second wraps a complete inner connection string.
        /// </summary>
        internal const string ProviderKey = "provider";
        internal const string ProviderConnectionStringKey = "provider connection string";
        internal const string UserInstanceKey = "User Instance";
        internal const string MultipleActiveResultSetsKey = "MultipleActiveResultSets";
        internal const string PoolingKey = "Pooling";
    }
}
