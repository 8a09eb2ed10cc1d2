// Stand-in for the web server's hosting library (not available here): its namespace, which
// Deployment.Options.DeploymentOptions imports, and the site type the program names
// (App.IisVersions.IisVersionChecks loads it by typeof), with the members the program's wrappers
// (Web.Sites.SiteAdapter, App.Hosting.ApplicationCollectionWrapper, ApplicationAccess.ApplicationWrapper,
// VirtualDirectories.VirtualDirectoryAdapter) read and set: a site's name and applications, an
// application's name, folder and virtual directories.
using System.Collections.Generic;

namespace Microsoft.Web.Hosting
{
    public class Site
    {
        private readonly ApplicationCollection _applications = new ApplicationCollection();

        public string SiteName { get; set; }

        public ApplicationCollection Applications
        {
            get { return _applications; }
        }
    }

    public class ApplicationCollection : List<Application>
    {
    }

    public class Application
    {
        private readonly List<ApplicationVirtualDirectory> _virtualDirectories = new List<ApplicationVirtualDirectory>();

        public string ApplicationName { get; set; }

        public string PhysicalPath { get; set; }

        public List<ApplicationVirtualDirectory> VirtualDirectories
        {
            get { return _virtualDirectories; }
        }
    }

    public class ApplicationVirtualDirectory
    {
        public string ApplicationName { get; set; }

        public string PhysicalPath { get; set; }

        public string VirtualPath { get; set; }
    }
}
