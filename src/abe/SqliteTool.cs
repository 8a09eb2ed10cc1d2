using System;
using System.IO;
using Deployment.Resources;
using Microsoft.Web.Deployment;

namespace abe
{
    /// <summary>
    /// The sqlite command-line tool that dumps a SQLite database as a script.
    /// </summary>
    internal static class SqliteTool
    {
        /// <summary>
        /// The tool's path: the registry's SqliteDumpPath, else sqlite3 found on the PATH (sqlite3.exe
        /// on Windows); null when neither is there.
        /// </summary>
        internal static string QueryToolName
        {
            get
            {
                string path = a.ConnectionLimits.SqliteDumpPath;
                if (!string.IsNullOrEmpty(path))
                {
                    return Environment.ExpandEnvironmentVariables(path);
                }
                string name = jc.RuntimeContext.IsNonWindowsPlatform ? "sqlite3" : "sqlite3.exe";
                foreach (string folder in (Environment.GetEnvironmentVariable("PATH") ?? string.Empty).Split(Path.PathSeparator))
                {
                    if (folder.Length > 0 && File.Exists(Path.Combine(folder, name)))
                    {
                        return Path.Combine(folder, name);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// A destination given no connection string cannot be written.
        /// </summary>
        internal static void ReportMissingConnectionString()
        {
            throw new DeploymentException(StringResources.InvalidConnectionStringOrAbsolutePath, string.Empty);
        }
    }
}
