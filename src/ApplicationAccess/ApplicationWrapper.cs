using Microsoft.Web.Hosting;
using yp;

namespace ApplicationAccess
{
    /// <summary>
    /// Configuration item for Microsoft.Web.Hosting.Application.
    /// </summary>
    internal class ApplicationWrapper : ConfigItem
    {
        private Application _application;

        /// <summary>
        /// Wraps an existing application, so setting PhysicalPath changes that object directly.
        /// </summary>
        public ApplicationWrapper(Application application)
        {
            _application = application;
        }

        public string ApplicationName
        {
            get {return _application.ApplicationName;}
        }
        
        public string PhysicalPath
        {
            get { return _application.PhysicalPath; }
            set { _application.PhysicalPath = value; }
        }
    }

}
