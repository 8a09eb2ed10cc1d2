namespace Deployment.Connections2
{
    /// <summary>
    /// A connection string an application's configuration holds: its provider name, name, value
    /// and the pattern of the file it is in.
    /// </summary>
    internal class ConnectionStringEntry
    {
        internal ConnectionStringEntry(string providerName, string name, string connectionString, string filePattern)
        {
            ProviderName = providerName;
            Name = name;
            ConnectionString = connectionString;
            FilePattern = filePattern;
        }

        internal string ProviderName { get; private set; }

        internal string Name { get; private set; }

        internal string ConnectionString { get; private set; }

        internal string FilePattern { get; private set; }
    }
}
