/*
 * Child provider that switches each child off when it holds a project.json folder. Every child
 * that is an ax.ChildProviderBase is disabled if one of its direct subdirectories contains
 * "root/project.json", and enabled otherwise. Other children are returned untouched.
 */
using System.Collections.Generic;
using Deployment.Session;
using PathUtilities;
using Providers4;

namespace nn
{
    internal class ProjectRootChildProvider : ax.ChildProviderBase
    {
        #region for project.json
        internal const string ProjectJsonPath = "root/project.json";

        internal ProjectRootChildProvider(ProviderInfo info, DeploymentContext context, xq.ProviderFilter filter, string directoryPath)
            : base(info, context, filter, directoryPath, null, false)
        {
            // Passed through to the base so that filtering applies across all children during
            // traversal.
            FilterAllChildrenTraversal = true;
        }

        /// <summary>
        /// override the base's method
        /// </summary>
        /// <returns></returns>
        public override IEnumerable<acp.ProviderBase> GetChildProviders()
        {
            // Copies the base's children into a list. The list holds the same objects, so the
            // Enabled changes below show up on the returned children.
            List<acp.ProviderBase> Children = new List<acp.ProviderBase>(base.GetChildProviders());
            foreach (acp.ProviderBase entry in Children)
            {
                ax.ChildProviderBase objectEntry = entry as ax.ChildProviderBase;

                if(objectEntry != null)
                {
                    // Enabled is set both ways, so a child's earlier state is always overwritten
                    // for ax.ChildProviderBase children.
                    if (ContainsProjectRoot(objectEntry))
                    {
                        // this is a project.json folder
                        objectEntry.Enabled = false;
                    }
                    else
                    {
                        objectEntry.Enabled = true;
                    }
                }
            }
            return Children;
        }

        /// <summary>
        /// computes if the directoryPath contains a directory with project.json in it
        /// </summary>
        /// <param name="objectEntry"></param>
        /// <returns>true if it does</returns>
        private bool ContainsProjectRoot(ax.ChildProviderBase objectEntry)
        {
            // Only direct subdirectories are examined. For example, for a child directory "site"
            // with subdirectory "site/app", the check is whether "root/project.json" combined
            // under "site/app" exists. A child with no subdirectories gives false.
            string[] directorys = kr.DirectoryAccess.GetDirectories(objectEntry.DirectoryPath);

            for (int i = 0; i < directorys.Length; i++)
            {
                if(d.FileOperations.FileExists(PathHelper.CombinePaths(directorys[i], ProjectJsonPath)))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion
    }
}
