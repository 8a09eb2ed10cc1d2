/*
 * Syncs one assembly into the global assembly cache, or onto a file path, under the provider name
 * gacAssembly. On a source, GetAttributes checks the path and, when it is only an assembly name,
 * resolves it to the single file ListAssemblies reports. It records through isAbsolutePath whether
 * a full path was given. On a destination, Add and Update both lead to InstallFrom, which runs
 * once per instance and either copies a file or installs into the cache. It reads the source's
 * file directly when the source is this provider, and otherwise goes through a temporary copy of
 * the source's stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Web.Deployment;

namespace App.Gac
{
    class GacInstallProvider : acp.ProviderBase
    {
        internal GacInstallProvider(Providers4.ProviderInfo entryPointEntry, Deployment.Session.DeploymentContext cachedConnectionState, string path) : base(entryPointEntry, cachedConnectionState)
        {
            // Environment variables are expanded once here, so a path holding %SystemRoot% is
            // checked and opened in its expanded form.
            this.path = Environment.ExpandEnvironmentVariables(path);
        }

        internal const string PathAttributeName = "path";
        internal const string GacInstallProviderName = "GacInstallProvider";
        internal const string IsAbsolutePathAttributeName = "isAbsolutePath";

        private string path;

        // True once a name has been resolved to its file in the cache: the path is then absolute,
        // but the source still named an assembly.
        private bool resolvedFromName;

        // True once this destination has installed its source: it never reads as existing, so one
        // sync adds it again (the manifest, then the engine), from a stream already read.
        private bool installed;

        #region IAttributeEntryPoint Members

        public override void GetAttributes(aab.AttributeWriter attributes)
        {
            if (String.IsNullOrEmpty(this.path))
            {
                throw new xe.DeploymentBaseException(Deployment.Resources.StringResources.InvalidObjectPath, string.Empty);
            }

            // A package context is refused outright with FileNotFound_FileName naming the path.
            if (this.Context.HasPackage)
            {
                throw new DeploymentException(Deployment.Resources.StringResources.FileNotFound_FileName, (Object)this.AssemblyPath);
            }

            bool isAbsolutePath = false;
            if (Paths2.PathHelper.IsFullyQualified(this.AssemblyPath))
            {
                // A full path counts as absolute only when the caller gave it. E.g. after "MyLib"
                // has been resolved to a file in the cache, a second call sees a full path yet
                // still reports false, and still checks the strong name.
                isAbsolutePath = !this.resolvedFromName;
                if (!AssemblyCache2.GacUtilities.VerifyStrongName(this.AssemblyPath))
                {
                    throw new xe.DeploymentBaseException(Deployment.Resources.StringResources.AssemblyToBeGacedMustBeSigned, this.AssemblyPath);
                }
            }
            else
            {
                // An assembly name must resolve to exactly one file: none throws
                // FailedToLoadLibrary and more than one throws MultiModuleAssemblyNotSupported.
                List<string> fullFilePath = AssemblyCache2.GacUtilities.ListAssemblies(this.AssemblyPath);
                if (fullFilePath.Count == 0)
                {
                    throw new xe.DeploymentBaseException(Deployment.Resources.StringResources.FailedToLoadLibrary, this.AssemblyPath);
                }

                if (fullFilePath.Count > 1)
                {
                    throw new xe.DeploymentBaseException(Deployment.Resources.StringResources.MultiModuleAssemblyNotSupported);
                }

                this.path = fullFilePath[0];
                this.resolvedFromName = true;
            }

            attributes.Add(new nb.AttributeData(GacInstallProvider.IsAbsolutePathAttributeName, isAbsolutePath));
        }

        public override nb.AttributeData CreateKeyAttributeData()
        {
            // The key is the current path, which after GetAttributes is the resolved file rather
            // than the name.
            return new nb.AttributeData(GacInstallProvider.PathAttributeName, this.path, pe.AttributeKind.FileOrDirectory);
        }

        public override string ProviderName
        {
            get
            {
                return "gacAssembly";
            }
        }

        public override Access.AccessFlags EntryFlags
        {
            get
            {
                return Access.AccessFlags.Stream;
            }
        }

        public override Stream GetStream()
        {
            try
            {
                return FileStreams.FileStreamFactory.OpenFileStream(this.AssemblyPath, FileMode.Open, FileAccess.Read);
            }
            catch (Exception ex)
            {
                throw new xe.DeploymentBaseException("Unable to get stream", ex);
            }
        }

        public override void Update(fy.SyncItem sourceExtendedAttributes, bool whatIf)
        {
            if (whatIf)
            {
                // A what-if pass changes nothing and leaves the installed flag unset, so a later
                // real pass still installs.
                return;
            }

            this.InstallFrom(sourceExtendedAttributes);
        }

        private void InstallFrom(fy.SyncItem sourceExtendedAttributes)
        {
            if (this.installed)
            {
                return;
            }
            this.installed = true;
            bool isSourcePathAbsolute = false;
            ml.ConfigAttribute attributeData;
            // A source without the attribute is treated as not absolute.
            if (sourceExtendedAttributes.Attributes.TryGetValue(GacInstallProvider.IsAbsolutePathAttributeName, out attributeData))
            {
                isSourcePathAbsolute = attributeData.GetValue<bool>();
            }

            GacInstallProvider sourceEntryPoint = sourceExtendedAttributes.Provider as GacInstallProvider;
            if (sourceEntryPoint != null)
            {
                // A destination whose path is fully qualified gets a plain overwriting file copy,
                // unless the source reported an absolute path; then the file goes into the cache.
                // E.g. source "MyLib" (false) to destination C:\lib\MyLib.dll is a copy.
                if (Paths2.PathHelper.IsFullyQualified(this.AssemblyPath) && (!isSourcePathAbsolute))
                {
                    File.Copy(sourceEntryPoint.AssemblyPath, this.AssemblyPath, true);
                }
                else
                {
                    AssemblyCache2.GacUtilities.InstallToGac(sourceEntryPoint.AssemblyPath, this.Context);
                }
            }
            else
            {
                // Any other source is read as a stream.
                string fileName = System.IO.Path.GetFileNameWithoutExtension(this.AssemblyPath);
                string extension = System.IO.Path.GetExtension(sourceExtendedAttributes.KeyAttribute.GetValue<string>());
                // The temp file keeps the assembly's name and the extension of the source's file
                // (a name has none), and the using block removes it afterwards.
                using (App.Temp.TempFileWriter tempFile = new App.Temp.TempFileWriter(fileName, extension))
                {
                    using (Stream tempFileStream = tempFile.GetWriteStream())
                    {
                        using (Stream sourceStream = sourceExtendedAttributes.GetStream())
                        {
                            // The write stream is closed before the copy or install below reads
                            // the temporary file.
                            global::Streams.StreamHelper.CopyStreamWithBuffer(sourceStream, tempFileStream, this.Context.CopyBuffer);
                        }
                    }

                    if (Paths2.PathHelper.IsFullyQualified(this.AssemblyPath) && (!isSourcePathAbsolute))
                    {
                        File.Copy(tempFile.FilePath, this.AssemblyPath, true);
                    }
                    else
                    {
                        AssemblyCache2.GacUtilities.InstallToGac(tempFile.FilePath, this.Context);
                    }
                }
            }
        }

        public override void Add(fy.SyncItem sourceExtendedAttributes, bool whatIf)
        {
            if (whatIf)
            {
                return;
            }

            this.InstallFrom(sourceExtendedAttributes);
        }

        #endregion

        private string AssemblyPath
        {
            get { return this.path; }
        }
    }
}
