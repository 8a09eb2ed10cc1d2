/*
 * Presents a hosting Application as a key/value configuration item: the application name is the
 * read-only key and the physical path is the read-write value.
 */
using Microsoft.Web.Hosting;
using Model.NamedSetting;

namespace ApplicationAccess
{
    /// <summary>
    /// Configuration item for Microsoft.Web.Hosting.Application.
    /// </summary>
    internal class ApplicationWrapper : ConfigItem
    {
        private Application _application;

        public ApplicationWrapper(Application application)
        {
            _application = application;
        }

        public string Key
        {
            get {return _application.ApplicationName;}
        }
        
        public string Value
        {
            get { return _application.PhysicalPath; }
            // Writes go straight through to the wrapped Application rather than to a copy held
            // here.
            set { _application.PhysicalPath = value; }
        }
    }

}
