/*
 * Represents one file reached over FTP during a deployment. Its attributes, content stream,
 * deletion and upload all go through FtpHelper, using the entry's Context and RelativeFilePath. If
 * no listing data was passed in, it is fetched lazily on the first attribute read. Write
 * operations do nothing when whatIf is set. When parent metadata exists, they address the file by
 * the parent's LocalContentPath plus the bare file name, not by the full relative path.
 */
using System;
using System.IO;
using Attributes;
using AttributeValues;
using AttributeWriters;
using Deployment.Resources;
using Deployment.Session;
using FileEntries;
using Filters;
using FtpTransport;
using ProviderEntries;
using Providers4;
using SyncItems;
using Values;

namespace Deployment.FileEntries
{
    class DeploymentFileEntry : ProviderEntry
    {
        /// <summary>
        /// Listing data for the file; may start null and is then filled on demand by GetAttributes.
        /// </summary>
        private FileEntry _entryData;

        internal DeploymentFileEntry(ProviderInfo provider, DeploymentContext context, string id, ProviderFilter filter) : this(provider, context, id, filter, null)
        {
        }

        internal DeploymentFileEntry(ProviderInfo provider, DeploymentContext context, string id, ProviderFilter filter, FileEntry entryData) : base(provider, context, filter, id, (FileSystem4.FileEntry)entryData, false)
        {
            _entryData = entryData;
        }

        public FileEntry EntryData
        {
            get { return _entryData; }
        }

        /// <summary>
        /// Only size and last-write time come from the listing. The attributes value is always
        /// Archive, and the security descriptor is the fixed text D:. Any failure other than a
        /// DeploymentException, including a failed listing lookup, is rewrapped as a file-not-found
        /// DeploymentException that names RelativeFilePath.
        /// </summary>
        public override void GetAttributes(AttributeWriter writer)
        {
            try
            {
                if (EntryData == null)
                {
                    _entryData = FtpHelper.GetListedItem(Context, RelativeFilePath);
                }
                
                writer.Add(new AttributeData("size", EntryData.Size2));
                writer.Add(new AttributeData("attributes", (ValueBase)new AttributeValue(FileAttributes.Archive)));

                writer.Add(new AttributeData("lastWriteTime", EntryData.LastWriteTime2));
                writer.Add(new AttributeData("securityDescriptor", "D:"));
            }
            catch (Microsoft.Web.Deployment.DeploymentException)
            {
                throw;
            }
            catch(Exception e)
            {
                throw new Microsoft.Web.Deployment.DeploymentException(e, StringResources.FileNotFound_FileName, new object[] { RelativeFilePath });
            }
        }

        public override string DisplayPath
        {
            get
            {
                if (ParentMetadata != null)
                {
                    // Example: parent path site/img and file name a.png give site/img/a.png.
                    return ParentMetadata.RelativePath + "/" + RelativeFileName;
                }
                return RelativeFileName;
            }
        }

        public override System.IO.Stream GetStream()
        {
            return FtpHelper.OpenDownloadStream(Context, RelativeFilePath);
        }

        public override void Delete(bool whatIf)
        {
            if (whatIf)
            {
                return;
            }
         
            string fileName = Path.GetFileName(RelativeFilePath);
            if (ParentMetadata != null)
            {
                // With parent metadata, the parent folder and the file name are passed separately;
                // otherwise the whole relative path goes first and the name argument is empty.
                FtpHelper.DeleteFile(Context, ParentMetadata.LocalContentPath, fileName, false);
            }
            else
            {
                FtpHelper.DeleteFile(Context, RelativeFilePath, string.Empty, false);
            }
        }

        /// <summary>
        /// An update re-uploads the whole stream, exactly as Add does.
        /// </summary>
        public override void Update(SyncItem flowObject, bool whatIf)
        {
            Add(flowObject, whatIf);
        }

        public override void Add(SyncItem flowObject, bool whatIf)
        {
            if (whatIf)
            {
                return;
            }
           
            string fileName = Path.GetFileName(RelativeFilePath);
            if (ParentMetadata != null)
            {
                FtpHelper.UploadFile(Context, ParentMetadata.LocalContentPath, fileName, flowObject.GetStream());
            }
            else
            {
                FtpHelper.UploadFile(Context, RelativeFilePath, string.Empty, flowObject.GetStream());
            }
        }
    }
}
