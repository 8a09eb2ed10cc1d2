/*
 * Treats a single file at SourcePath as an item whose one child is that file's content. The key
 * path is the source path itself, and reading attributes only checks that the file can be read
 * without emitting any attributes. A read returns a read-mode content provider as the only child,
 * while adding a child returns a write-mode content provider for the same path, so only the child
 * carries data.
 */
namespace ChildItems
{
    /// @exclude
    internal class ChildWebConfigProvider : Deploy.DatabaseProviders.DatabaseProviderBase
    {
        public ChildWebConfigProvider(Providers4.ProviderInfo info, Deployment.Session.DeploymentContext context) :
                    base(info, context)
        {
        }
        /// @exclude
        protected override string KeyPath
        {
            get
            {
                return SourcePath;
            }
        }

        /// @exclude
        public override void GetAttributes(aab.AttributeWriter attributes)
        {
            // This call only checks read access, so this item reports no attributes of its own.
            FileContent.FileContentProvider.ValidateAccess(SourcePath, Severity.Level.Read,
                            SourcePath, Context);
        }

        /// <summary>
        /// The script file is the one child, read from the path.
        /// </summary>
        protected override System.Collections.Generic.IEnumerable<App.SqlScripts.SqlScriptProviderBase> GetActualChildObjects()
        {
            return new App.SqlScripts.SqlScriptProviderBase[] { new FileContent.FileContentProvider(Context, SourcePath, Severity.Level.Read) };
        }

        /// @exclude
        public override void Add(fy.SyncItem config, bool forceAdd) { }

        /// @exclude
        public override acp.ProviderBase AddChild(fy.SyncItem config, int depth, bool forceAdd)
        {
            return new FileContent.FileContentProvider(Context,
                        SourcePath, Severity.Level.Write);
        }
    }
}
