using System;
using System.Security.Principal;

namespace Services.IisAdmin
{
    /// <summary>
    /// A simple interface to IIS configuration API.
    /// </summary>
    public interface IIisAdmin
    {
        /// <summary>
        /// <para>Given a site ID, returns the default content path (the path to the root app).</para>
        /// </summary>
        /// <param name="pSiteSlotId">Canonical id of the site slot, e.g.
        /// "MyWebSite--Production"</param>
        /// <param name="pAccessType">Type of access requested, e.g. "Read" or "Write".</param>
        /// <param name="pWasAuthenticated">Specifies whether the access was authenticated. This
        /// parameter is set by the vdir provider on exit.</param>
        string GetPathFromSiteSlotId(string pSiteSlotId, ServerConfiguration.ConfigurationPaths pAccessType, out bool pWasAuthenticated);
        /// <summary>
        /// <para>Given a virtual directory or application, returns the physical path.</para>
        /// </summary>
        /// <param name="pVDirPath">A virtual path. It must be either a site "/LM/w3svc/x" or an
        /// application "/LM/w3svc/x/ROOT".</param>
        string GetPhysicalPath(string pVDirPath);
        /// <summary>
        /// <para>Recycles the application pool associated with a given application
        /// path.</para>
        /// </summary>
        /// <param name="pSiteSlotId">Canonical id of the site slot, e.g.
        /// "MyWebSite--Production"</param>
        /// <param name="pAccessType">Type of access requested, e.g. "Read" or "Write".</param>
        /// <param name="pMode">Identifies what kind of application pool to recycle: Classic, DotNet, or unspecified (guess).</param>
        /// <param name="pOption">Specifies how to recycle web applications running in worker
        /// processes: individual or shared.</param>
        void RecycleAppPool(string pSiteSlotId, Shapes.Shape pAccessType, int pMode, Deployment.Session.DeploymentContext pOption);
        /// <summary>
        /// <para>Done for content replace to create an IIS application at a specified sub
        /// path.</para>
        /// </summary>
        /// <param name="vdirPath">
        /// The path of either the site ("/LM/W3SVC/<siteid>") or the application
        /// ("/LM/W3SVC/<siteid>/path1/app2").</param>
        /// <param name="relativeSubPath">The relative path segment of the application always relative to the virtual 
        /// directory specified in vdirPath. Must not contain a leading slash.</param>
        void CreateApplication(string vdirPath, string relativeSubPath);
        /// <summary>
        /// <para>Done for content replace to delete an IIS application at a specified sub
        /// path.</para>
        /// </summary>
        /// <param name="vdirPath">
        /// The path of either the site ("/LM/W3SVC/<siteid>") or
        /// the application ("/LM/W3SVC/<siteid>/path1/app1").</param>
        /// <param name="relativeSubPath">The relative path segment of the application always relative to the virtual 
        /// directory specified in vdirPath. Must not contain a leading slash.</param>
        void DeleteApplication(string vdirPath, string relativeSubPath);
        /// <summary>
        /// Returns the identity that the site slot's application pool runs as. IdentityReference is
        /// the common base of NTAccount and SecurityIdentifier, so check the concrete type or call
        /// Translate to get the form an access rule needs. The slot id uses the same canonical form
        /// as the other members, e.g. "MyWebSite--Production". Unlike GetPathFromSiteSlotId and
        /// RecycleAppPool, no access type is passed and no authentication result is reported back.
        /// </summary>
        System.Security.Principal.IdentityReference GetAppPoolIdentity(string pSiteSlotId);
        /// <summary>
        /// <para>Gets the connection string to the server hosting the site and app package store for the site.</para>
        /// </summary>
        /// <returns>Returns the connection string.</returns>
        string GetHostingDbServerConnectionString();
        /// <summary>
        /// <para>Sets a value of the application pool property in IIS metabase.</para>
        /// </summary>
        /// <param name="pSiteSlotId">Canonical id of the site slot, e.g.
        /// "MyWebSite--Production"</param>
        /// <param name="propertyName">Name of the property to set.</param>
        /// <param name="propertyValue">Value of the property to set.</param>
        void SetPropertyForAppPool(string pSiteSlotId, string propertyName, string propertyValue);
        /// <summary>
        /// <para>Gets a value of the application pool property in IIS metabase.</para>
        /// </summary>
        /// <param name="pSiteSlotId">Canonical id of the site slot, e.g.
        /// "MyWebSite--Production"</param>
        /// <param name="propertyName">Name of the property to get.</param>
        string GetPropertyForAppPool(string pSiteSlotId, string propertyName);
        /// <summary>
        /// Determines whether an application exists.
        /// </summary>
        /// <param name="siteName">The site name.</param>
        /// <param name="appPath">The application path.</param>
        /// <returns>
        ///     <c>true</c> if the application exists; otherwise, <c>false</c>.
        /// </returns>
        bool AppExists(string siteName, string appPath);
    }
}
