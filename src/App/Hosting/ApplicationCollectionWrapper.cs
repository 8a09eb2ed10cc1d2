/*
 * Adapts a Microsoft.Web.Hosting ApplicationCollection to the config-item and virtual-directory
 * interfaces. Enumeration wraps each application in an ApplicationWrapper.
 * GetApplicationsVirtualDirectories flattens every application's virtual directories into one list
 * of VirtualDirectoryAdapter objects. Both build the full list before returning, so each call
 * walks the whole collection again and creates new wrappers.
 */
using System.Collections;
using System.Collections.Generic;
using ApplicationAccess;
using Model.NamedSetting;
using Virtuals;
using yy;

namespace App.Hosting
{
    internal class ApplicationCollectionWrapper : IVirtualDirectoryProvider, IConfigItemCollection<ConfigItem>, IEnumerable<ConfigItem>, IEnumerable
    {
        private Microsoft.Web.Hosting.ApplicationCollection _applications;

        public ApplicationCollectionWrapper(Microsoft.Web.Hosting.ApplicationCollection applications)
        {
            _applications = applications;
        }

        public IEnumerator<ConfigItem> GetEnumerator()
        {
            // Items are copied into a list so the returned enumerator does not read the live
            // collection.
            List<ConfigItem> items = new List<ConfigItem>();
            foreach (Microsoft.Web.Hosting.Application application in _applications)
            {
                items.Add(new ApplicationWrapper(application));
            }
            return items.GetEnumerator();
        }

        /// <summary>
        /// The virtual directories of the applications, in their order.
        /// </summary>
        public IEnumerable<Model.PathInfo.IVirtualDirectory> GetApplicationsVirtualDirectories()
        {
            List<Model.PathInfo.IVirtualDirectory> directories = new List<Model.PathInfo.IVirtualDirectory>();
            foreach (Microsoft.Web.Hosting.Application application in _applications)
            {
                // Directories are grouped application by application. For example, applications
                // with one and two directories give three adapters, starting with the first
                // application's directory.
                foreach (Microsoft.Web.Hosting.ApplicationVirtualDirectory directory in application.VirtualDirectories)
                {
                    directories.Add(new VirtualDirectories.VirtualDirectoryAdapter(directory));
                }
            }
            return directories;
        }

        /// <summary>
        /// The non-generic enumerator delegates to the generic one, so both yield the same
        /// sequence.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
