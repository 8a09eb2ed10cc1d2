/*
 * Exposes the files of a schema folder as child providers named filePath. GetAttributes must run
 * first: it reads the folder path from the context's credentials, opens the folder and stores
 * both. SchemaFolder wraps those stored values in a new filter on each access, and AddChild and
 * GetChildProviders both use it. Failures while opening the folder are turned into
 * DeploymentExceptions.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using aab;
using acp;
using Deployment.Resources;
using Deployment.Session;
using FileSyncProviders;
using fy;
using hf;
using nb;
using Providers4;

namespace ConfigSchema
{
    internal class AppHostSchemaProvider : ProviderBase
    {
        public const string SchemaName = "appHostSchema";

        private ProviderFolder _schemaFolder;
        private string _pathToSchemaFile;

        public AppHostSchemaProvider(ProviderInfo info, DeploymentContext context)
            : base(info, context)
        {
        }

        public override AttributeData CreateKeyAttributeData()
        {
            return null;
        }

        public override string ProviderName
        {
            get { return SchemaName; }
        }

        public override void GetAttributes(AttributeWriter attrs)
        {
            // Writes no attributes; its job is to open the folder and record the path that the
            // other members rely on.
            _pathToSchemaFile = Context.Credentials.SchemaPath;
            try
            {
                _schemaFolder = new ProviderFolder(_pathToSchemaFile);
                _schemaFolder.Open();
            }
            catch (SecurityException ex)
            {
                // A security failure is reported as the file not being found, and the message
                // names the path.
                throw new Microsoft.Web.Deployment.DeploymentException(ex, StringResources.FileNotFound_FileName, _pathToSchemaFile);
            }
            catch (DirectoryNotFoundException dEx)
            {
                throw new Microsoft.Web.Deployment.DeploymentException(StringResources.NoAppHostConfigSystem, dEx);
            }
        }

        /// <summary>
        /// Overriden add child.
        /// </summary>
        /// <returns>null if child cannot be created</returns>
        public override ProviderBase AddChild(SyncItem sourceObject, int index, bool addInDeployTo)
        {
            if (sourceObject.Name == "filePath")
            {
                // Only filePath items map to a child, which is built over the folder filter from
                // the item's path attribute.
                return new FileAttributeSource(null, Context, SchemaFolder, sourceObject.Attributes["path"].GetValue<string>());
            }
            return null;
        }

        /// <summary>
        /// The schema folder's files, each keyed by its name below the folder.
        /// </summary>
        public override IEnumerable<ProviderBase> GetChildProviders()
        {
            return SchemaFolder.GetChildProviders().Where(child => child.ProviderName == "filePath");
        }

        private xq.ProviderFilter SchemaFolder
        {
            // Builds a new filter on each access from _schemaFolder and _pathToSchemaFile, which
            // stay null until GetAttributes has run.
            get { return new xq.ProviderFilter(Info, Context, null, _pathToSchemaFile, _schemaFolder); }
        }
    }
}
