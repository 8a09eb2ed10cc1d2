// Stand-in for the web server's hosting library (not available here): its namespace, which
// Deployment.Options.DeploymentOptions imports, with the site type the program names
// (App.IisVersions.IisVersionChecks loads it by typeof). No member of it is called yet.
namespace Microsoft.Web.Hosting
{
    public class Site
    {
    }
}
