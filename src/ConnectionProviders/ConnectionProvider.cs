namespace ConnectionProviders
{
    using System.Xml.XPath;

    public class ConnectionProvider : WebDeployment.HandlerProvider
    {
        public ConnectionProvider(
            string name,
            string descr,
            string serviceUrl,
            string siteName,
            string appPath,
            string username,
            string password)
            : base(name, new yj.SkipRuleWriter(descr, serviceUrl, siteName, appPath, username, password))
        {
        }

        /// <summary>
        /// The provider settings are read from XML through the navigator instead of being passed as
        /// separate values.
        /// </summary>
        internal ConnectionProvider(string name, XPathNavigator navigator)
            : base(name, new yj.SkipRuleWriter(navigator))
        {
        }

        /// <summary>
        /// Reuses the name already held by the attribute writer.
        /// </summary>
        internal ConnectionProvider(yj.SkipRuleWriter attributes)
            : base(attributes.ProviderName, attributes)
        {
        }
    }
}
