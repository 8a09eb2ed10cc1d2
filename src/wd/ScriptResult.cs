using System;
using System.Collections.Generic;
using System.IO;
using Deployment.Resources;
using Deployment.Session;

namespace wd
{
    /// <summary>
    /// A database's generated script, the sqlScript child of its database: its statements, each
    /// followed by the batch separator, in a temporary file of the sync; or the error that kept
    /// it from being made.
    /// </summary>
    internal class ScriptResult : FileContent.FileContentProvider
    {
        internal ScriptResult(DeploymentContext context, IEnumerable<string> script, string separator)
            : this(context, ur.TempFile.Create(".sql", context).FilePath)
        {
            using (StreamWriter writer = new StreamWriter(FileStreams.FileStreamFactory.OpenFileStream(_path, FileMode.Create, FileAccess.Write)))
            {
                foreach (string statement in script)
                {
                    writer.Write(statement);
                    writer.Write(separator);
                }
            }
        }

        internal ScriptResult(DeploymentContext context, string database, Exception error)
            : this(context, string.Empty)
        {
            Error = error as Microsoft.Web.Deployment.DeploymentException ?? error as Deployment2.DeploymentErrorException
                ?? new Deployment2.DeploymentErrorException(Keys.KeyCode.SmoScriptFailed, error, StringResources.FailedToGenerateScriptUsingSMO, database);
        }

        private ScriptResult(DeploymentContext context, string path)
            : base(context, path, Severity.Level.Physical)
        {
            _path = path;
        }

        private readonly string _path;

        /// <summary>
        /// The error the script could not be made for, or null.
        /// </summary>
        internal Exception Error { get; private set; }
    }
}
