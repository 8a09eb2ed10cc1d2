/*
 * Abstract base for providers that deploy a single SQL script file. It builds the manifest that
 * describes the file from its path.
 */
using Microsoft.Web.Deployment;
using System.IO;
using Deployment.Resources;
using FileMetadata;
using ProviderContexts;
using Providers4;

namespace SqlProviders
{
    internal abstract class SqlScriptProviderBase : yb.ProviderBase, Manifests.IManifestFactory
    {
        protected abstract string PathAttributeName
        {
            get;
        }

        public dd.IManifestObject CreateManifestObject(ProviderInfo info, ProviderContext context)
        {
            dd.IManifestObject manifest = new dd.IManifestObject(info, this.Name);

            // Subclasses choose the key attribute's name through PathAttributeName; the
            // attribute's value is the script path.
            manifest.KeyAttribute = new nb.AttributeData(this.PathAttributeName, info.Name);
            FileEntry fileAttributes = context.GetFileSystem(info.Name);
            
            // A path that resolves to a directory is reported as a missing file.
            if((fileAttributes.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
            {
                throw new DeploymentException(StringResources.FileNotFound_FileName, info.Name);
            }

            // The sqlScript child records size and lastWriteTime, and its StreamRelativePath is
            // set to the script path.
            dd.IManifestObject fileSize = new dd.IManifestObject(null, "sqlScript");
            fileSize.Attributes.Add(new nb.AttributeData("size", fileAttributes.Size));
            fileSize.Attributes.Add(new nb.AttributeData("lastWriteTime", fileAttributes.LastWriteTime));
            fileSize.Flags = Access.AccessFlags.Continue;
            fileSize.StreamRelativePath = info.Name;

            manifest.Children.Add(fileSize);
            return manifest;
        }
    }
}
