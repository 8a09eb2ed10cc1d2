using System;
using System.Xml.XPath;

namespace kd
{
    /// <summary>
    /// What an archive folder's session writes: the folder, the resolvers of the object kinds it
    /// holds, the source machine's system information and the declared parameters, and where its
    /// errors are logged.
    /// </summary>
    internal class DeploymentContext : IDisposable
    {
        private readonly string _path;
        private readonly ArchiveLog _logSource;
        private readonly dk.ObjectResolverCollection _resolver;
        private readonly qk.AccessControlList _managedParameters;

        internal DeploymentContext(string path, Deployment.Session.DeploymentContext context, dk.ObjectResolverCollection resolver, qk.AccessControlList parameters)
        {
            _path = path;
            _managedParameters = parameters;
            _logSource = new ArchiveLog(context);
            _resolver = resolver;
        }

        /// <summary>
        /// The archive folder.
        /// </summary>
        public string Path
        {
            get { return _path; }
        }

        public ArchiveLog LogSource
        {
            get { return _logSource; }
        }

        public dk.ObjectResolverCollection Resolver
        {
            get { return _resolver; }
        }

        /// <summary>
        /// The source machine's getSystemInfo, written as systemInfo.xml; null when none is known.
        /// </summary>
        public XPathNavigator ManagedSystemInfo { get; set; }

        /// <summary>
        /// The declared parameters, written as parameters.xml when there are any.
        /// </summary>
        public qk.AccessControlList ManagedParameters
        {
            get { return _managedParameters; }
        }

        /// <summary>
        /// Set once the archive document has been handed to a session.
        /// </summary>
        public bool IsRecorded { get; set; }

        /// <summary>
        /// The context holds no open files: the session writes and closes each file it commits.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
