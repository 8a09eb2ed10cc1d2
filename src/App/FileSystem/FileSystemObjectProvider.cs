/*
 * Represents a directory entry in a sync tree. Its change type (add, update or delete) decides
 * both the attributes it reports and what Add does on disk or on an FTP server. A root instance is
 * built with a length and no parent. AddChild builds dirPath and filePath children that share Info
 * and Context and read their change type from the item's changeType attribute. GetAttributes
 * reports that change type, errors and security descriptors; Add then dispatches on the change
 * type, sending FTP paths to FtpHelper and local paths to the base class.
 */
using System;
using System.IO;
using System.Text;
using aab;
using d;
using Deployment.Resources;
using Deployment.Session;
using FtpTransport;
using fy;
using hf;
using kr;
using Levels;
using nb;
using pe;
using Providers4;
using xq;
using DeploymentException = Microsoft.Web.Deployment.DeploymentException;

namespace App.FileSystem
{
    internal class FileSystemObjectProvider : ProviderFilter
    {
        /// <summary>
        /// Set once in the constructor, when this path or the parent's full path is an FTP path, so
        /// every child of an FTP entry is FTP too.
        /// </summary>
        private bool _isFtp;
        private long _length;
        /// <summary>
        /// Drives both GetAttributes and Add. For children it comes from the parsed changeType
        /// attribute, so it is always a LogLevel member.
        /// </summary>
        private LogLevel _changeType;

        /// <summary>
        /// Root constructor: with no parent, GetAttributes writes no changeType, and the descriptor
        /// walk climbs through the ancestors.
        /// </summary>
        internal FileSystemObjectProvider(ProviderInfo info, DeploymentContext context, string path, LogLevel changeType, long length) : this(info, context, null, path, changeType)
        {
            _length = length;
        }

        /// <summary>
        /// Passing a parent marks a child entry: it reports changeType, and its descriptor walk
        /// stops after its own path.
        /// </summary>
        internal FileSystemObjectProvider(ProviderInfo info, DeploymentContext context, ProviderFilter parent, string path, LogLevel changeType) : base(info, context, parent, path, new ProviderFolder(path))
        {
            _changeType = changeType;
            if (Paths2.PathHelper.IsFtpPath(path) || parent != null && Paths2.PathHelper.IsFtpPath(parent.FullPath))
            {
                _isFtp = true;
            }
        }

        public override void GetAttributes(AttributeWriter writer)
        {
            if (Parent != null)
            {
                // AddChild parses this text back with Enum.Parse, so it must stay the exact enum
                // member name.
                writer.Add(new AttributeData("changeType", _changeType.ToString(), AttributeKind.Hidden));
                if (!Context.HasPackage)
                {
                    // Outside a package, an error is reported when a non-delete entry has no
                    // directory or a delete entry still has one.
                    if (_changeType != LogLevel.Delete && !DirectoryAccess.Exists(FullPath) || _changeType == LogLevel.Delete && DirectoryAccess.Exists(FullPath))
                    {
                        writer.AddError(new DeploymentException(StringResources.DirectoryNotFoundException, new object[] { FullPath }));
                    }
                }
                else
                {
                    writer.AddError(new DeploymentException(StringResources.DirectoryNotFoundException, new object[] { FullPath }));
                }
            }
            // Delete entries report no security descriptors at all.
            if (_changeType != LogLevel.Delete)
            {
                try
                {
                    if (!Context.IsDryRun)
                    {
                        // The dry-run check selects the branch below; here an empty DACL text and
                        // no parent descriptors are written.
                        writer.Add(new AttributeData("securityDescriptor", "D:"));
                        writer.Add(new AttributeData("parentSecurityDescriptors", string.Empty, AttributeKind.Hidden));
                    }
                    else
                    {
                        string path = FullPath;
                        // Level 1 is the entry's own path; levels 2 and up are its ancestors.
                        int level = 1;
                        StringBuilder parentDescriptors = new StringBuilder();
                        // Walks up from the full path, storing the first descriptor as
                        // securityDescriptor and the rest as base64 entries joined by nulls. The
                        // walk stops at a UNC root or, for child entries, after the entry itself.
                        while (path != null)
                        {
                            string parentPath = null;
                            // Example for a root entry C:\a\b: descriptors are read for C:\a\b,
                            // then C:\a, then C:. The first becomes securityDescriptor and the
                            // other two are joined into parentSecurityDescriptors. C: has no
                            // backslash, so parentPath stays null and the loop ends.
                            int separatorIndex = path.LastIndexOf('\\');
                            if (separatorIndex != -1)
                            {
                                parentPath = path.Substring(0, separatorIndex);
                                if (PathUtilities.PathHelper.IsUncRoot(parentPath) || Parent != null)
                                {
                                    parentPath = null;
                                }
                            }
                            string descriptor = Convert.ToBase64String(FileOperations.GetSecurityDescriptor(path, Context.CopyBuffer));
                            if (level == 1)
                            {
                                writer.Add(new AttributeData("securityDescriptor", descriptor));
                            }
                            else
                            {
                                if (parentDescriptors.Length > 0)
                                {
                                    // The separator goes only between entries, so a single
                                    // ancestor yields just its base64 text.
                                    parentDescriptors.Append('\0');
                                }
                                parentDescriptors.Append(descriptor);
                            }
                            level++;
                            path = parentPath;
                        }
                        // Written even when empty, which always happens for child entries because
                        // their walk ends at level 1.
                        writer.Add(new AttributeData("parentSecurityDescriptors", parentDescriptors.ToString(), AttributeKind.Hidden));
                    }
                }
                catch (DeploymentException)
                {
                    // Deployment errors pass through unchanged; other failures are wrapped with
                    // the directory path.
                    throw;
                }
                catch (Exception ex)
                {
                    throw new DeploymentException(ex, StringResources.DirectoryNotFoundException, new object[] { FullPath });
                }
            }
        }

        public override acp.ProviderBase AddChild(SyncItem item, int index, bool whatIf)
        {
            // Both item kinds build the same child type. The key attribute supplies the path, and
            // a changeType value that is not a LogLevel name makes Enum.Parse throw.
            if (item.Name == "dirPath")
            {
                return new FileSystemObjectProvider(Info, Context, this, item.KeyAttribute.GetValue<string>(), (LogLevel)Enum.Parse(typeof(LogLevel), item.Attributes["changeType"].GetValue<string>()));
            }
            if (item.Name == "filePath")
            {
                return new FileSystemObjectProvider(Info, Context, this, item.KeyAttribute.GetValue<string>(), (LogLevel)Enum.Parse(typeof(LogLevel), item.Attributes["changeType"].GetValue<string>()));
            }
            return null;
        }

        public override void Add(SyncItem item, bool whatIf)
        {
            // A what-if run changes nothing, on disk or on FTP.
            if (whatIf)
            {
                return;
            }
            // An FTP directory needs its parent's path to be created or removed, so a root-level
            // FTP entry is rejected.
            if (_isFtp && Parent == null)
            {
                throw new DeploymentException("Cannot add a child directory when the parent is null");
            }
            // FTP helpers take forward-slash paths.
            string parentPath = Parent != null ? Parent.FullPath.Replace('\\', '/') : null;
            // Add creates a local directory only when it is missing and leaves an existing one
            // untouched.
            if (_changeType == LogLevel.Add)
            {
                if (_isFtp)
                {
                    FtpHelper.CreateDirectory(Context, parentPath, FolderName, true);
                    return;
                }
                if (!DirectoryAccess.Exists(FullPath))
                {
                    base.Add(item, whatIf);
                }
                return;
            }
            // Update creates the directory when it is missing rather than failing.
            if (_changeType == LogLevel.Update)
            {
                if (_isFtp)
                {
                    FtpHelper.CreateDirectory(Context, parentPath, FolderName, true);
                    return;
                }
                // An existing local directory goes through the base Update instead.
                if (DirectoryAccess.Exists(FullPath))
                {
                    base.Update(item, whatIf);
                    return;
                }
                base.Add(item, whatIf);
                return;
            }
            // Delete removes a local directory only while it still exists, so deleting an absent
            // directory is not an error. Any other change type does nothing.
            if (_changeType == LogLevel.Delete)
            {
                if (_isFtp)
                {
                    FtpHelper.RemoveDirectory(Context, parentPath, FolderName, true);
                    return;
                }
                if (DirectoryAccess.Exists(FullPath))
                {
                    base.Delete(whatIf);
                }
            }
        }

        private long Length
        {
            get { return _length; }
        }
    }
}
