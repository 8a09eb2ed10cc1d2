using System;
using System.Web;

namespace DeploymentHandlers
{
    /// <summary>
    /// The remote agent as a System.Web handler: the web host registers it at the agent's address
    /// (dorvodex.axd) and hands it each request, which DeployRequestHandler serves.
    /// </summary>
    public class DeployHttpHandler : IHttpAsyncHandler
    {
        /// <summary>
        /// As dorvodex.exe's Main does: where the environment names no command interpreter (off
        /// Windows), runCommand's %COMSPEC% is the stand-in beside the program (stubs/cmd).
        /// </summary>
        static DeployHttpHandler()
        {
            if (Environment.GetEnvironmentVariable("COMSPEC") == null)
            {
                Environment.SetEnvironmentVariable("COMSPEC", System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(DeployHttpHandler).Assembly.Location), "cmd"));
            }
        }

        public bool IsReusable
        {
            get { return true; }
        }

        public IAsyncResult BeginProcessRequest(HttpContext context, AsyncCallback cb, object extraData)
        {
            return DeployRequestHandler.BeginDeploy(new HttpContextAdapters.HttpContextRequest(context), cb, extraData);
        }

        public void EndProcessRequest(IAsyncResult result)
        {
        }

        public void ProcessRequest(HttpContext context)
        {
            EndProcessRequest(BeginProcessRequest(context, null, null));
        }
    }
}
