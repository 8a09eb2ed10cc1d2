using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.XPath;
using aab;
using Access;
using ach;
using an;
using AppPools;
using ApplicationAccess;
using cg;
using Commands;
using d;
using dc;
using Deployment.Resources;
using Deployment.Session;
using Deployment.Sql2;
using DeploymentErrors3;
using FileStreams;
using fn;
using FtpTransport;
using Fusion;
using fy;
using gv;
using hf;
using IisMetadata;
using Keys;
using kr;
using Levels;
using lk;
using ml;
using mr;
using NativeMethods;
using nb;
using oo;
using Operations;
using pa;
using PathGuards;
using pe;
using Providers4;
using Sequences;
using SettingTypes;
using States;
using Streams;
using Stubs;
using SyncEngine;
using TargetAttributes;
using TransactedDatabase;
using Tracing3;
using tn;
using vr;
using Virtuals;
using xe;
using xq;
using yk;
using yp;
using yy;
using zz;
using DeploymentException = Microsoft.Web.Deployment.DeploymentException;

namespace App.Streams
{
    internal abstract class EnumeratorStreamBase : App.SqlScripts.SqlScriptProviderBase
    {
        /// <summary>
        /// The enumerator is owned by this object and is disposed once in Dispose; the stream
        /// adapter reads from the same enumerator, so only one stream can consume the lines.
        /// </summary>
        private IEnumerator<string> _lines;
        private string _separator;

        protected EnumeratorStreamBase(DeploymentContext context, IEnumerable<string> lines, string separator) : base(context)
        {
            _lines = lines.GetEnumerator();
            _separator = separator;
        }

        public override void GetAttributes(AttributeWriter writer)
        {
        }

        public override AccessFlags EntryFlags
        {
            get { return AccessFlags.HasStream; }
        }

        public override long StreamLength
        {
            // Length is reported as zero because the content is produced lazily and its size is
            // not known in advance.
            get { return 0L; }
        }

        public override Stream GetStream()
        {
            return new StringStreamAdapter(_lines, _separator);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (_lines != null)
                {
                    _lines.Dispose();
                    _lines = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}

namespace App.Backup
{
    internal class ContinueOnBackupFailureSetting : ProviderSettingBase
    {
        internal const string SettingName = "continueSyncOnBackupFailure";

        internal ContinueOnBackupFailureSetting(string providerName) : base(SettingName, providerName)
        {
        }

        public override string DisplayName
        {
            get { return StringResources.ContinueSyncOnBackupFailureProviderSettingInfoDescription; }
        }

        public override string Description
        {
            get { return StringResources.ContinueSyncOnBackupFailureProviderSettingInfoFriendlyName; }
        }
    }
}

namespace App.Attributes
{
    internal class SyncAttribute
    {
        private static MetaPropertyRegistry _registry = new MetaPropertyRegistry();

        private string _name;
        private uint _propertyId;
        private uint _userType;
        private sk.MetadataType _dataType;
        private Permissions2.PermissionFlags _attributes;
        private object _value;

        public SyncAttribute(uint propertyId, sk.MetadataType dataType, uint userType, Permissions2.PermissionFlags attributes, object value) : this(propertyId)
        {
            _dataType = dataType;
            _userType = userType;
            _attributes = attributes;
            _value = value;
        }

        public SyncAttribute(uint propertyId)
        {
            _propertyId = propertyId;
            _name = MessageCatalog.GetPropertyName(_propertyId);
        }

        private static string GetAttributeValue(SyncItem item, string attributeName)
        {
            ConfigAttribute attribute = item.Attributes[attributeName];
            if (attribute == null)
            {
                throw new DeploymentException(StringResources.InvalidDeploymentObjectAttribute, new object[] { attributeName, item.Name });
            }
            return attribute.GetValue<string>();
        }

        private static uint GetUIntAttribute(SyncItem item, string attributeName)
        {
            string text = GetAttributeValue(item, attributeName);
            uint result;
            if (!uint.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
            {
                throw new DeploymentException(StringResources.CannotConvertDeploymentObjectAttributeToType, new object[] { attributeName, item.Name, text, typeof(uint) });
            }
            return result;
        }

        private static T GetEnumAttribute<T>(SyncItem item, string attributeName)
        {
            string text = GetAttributeValue(item, attributeName);
            T result;
            try
            {
                result = (T)Enum.Parse(typeof(T), text);
            }
            catch (ArgumentException ex)
            {
                throw new DeploymentException(ex, StringResources.CannotConvertDeploymentObjectAttributeToType, new object[] { attributeName, item.Name, text, typeof(T) });
            }
            return result;
        }

        /// <summary>
        /// Rebuilds an attribute from a sync item. Every listed attribute must exist, or a
        /// DeploymentException naming it and the item is thrown; an unsupported data type is
        /// rejected the same way.
        /// </summary>
        public SyncAttribute(SyncItem item)
        {
            _name = GetAttributeValue(item, "name");
            _propertyId = GetUIntAttribute(item, "propertyId");
            _userType = GetUIntAttribute(item, "userType");
            _attributes = GetEnumAttribute<Permissions2.PermissionFlags>(item, "attributes");
            _dataType = GetEnumAttribute<sk.MetadataType>(item, "dataType");
            switch (_dataType)
            {
                case sk.MetadataType.DWord:
                    _value = GetUIntAttribute(item, "value");
                    return;
                case sk.MetadataType.String:
                case sk.MetadataType.ExpandString:
                    _value = GetAttributeValue(item, "value");
                    return;
                case sk.MetadataType.Binary:
                    // Binary values travel as base64 text; malformed input raises a
                    // FormatException rather than a DeploymentException.
                    _value = Convert.FromBase64String(GetAttributeValue(item, "value"));
                    return;
                case sk.MetadataType.MultiString:
                    // Text form carries entries separated by single nulls, so no terminator is
                    // trimmed here, unlike the base64 form read from XML.
                    _value = GetAttributeValue(item, "value").Split(new char[] { '\0' });
                    return;
                default:
                    throw new DeploymentException(StringResources.UnknownMetadataDataType, new object[] { _dataType });
            }
        }

        /// <summary>
        /// Rebuilds an attribute from XML with ids, types and flags as invariant-culture integers;
        /// parse failures surface as the framework's format exceptions.
        /// </summary>
        public SyncAttribute(XPathNavigator navigator)
        {
            // The name comes from the shared registry keyed by property id, not from the XML.
            _propertyId = uint.Parse(navigator.GetAttribute("id", string.Empty), CultureInfo.InvariantCulture);
            _name = MessageCatalog.GetPropertyName(_propertyId);
            _userType = uint.Parse(navigator.GetAttribute("ut", string.Empty), CultureInfo.InvariantCulture);
            _attributes = (Permissions2.PermissionFlags)uint.Parse(navigator.GetAttribute("attr", string.Empty), CultureInfo.InvariantCulture);
            string data = navigator.GetAttribute("data", string.Empty);
            _dataType = (sk.MetadataType)uint.Parse(navigator.GetAttribute("dt", string.Empty), CultureInfo.InvariantCulture);
            switch (_dataType)
            {
                case sk.MetadataType.DWord:
                    _value = uint.Parse(data, CultureInfo.InvariantCulture);
                    return;
                case sk.MetadataType.String:
                    _value = data;
                    return;
                case sk.MetadataType.Binary:
                    _value = Convert.FromBase64String(data);
                    return;
                case sk.MetadataType.ExpandString:
                    _value = data;
                    return;
                case sk.MetadataType.MultiString:
                    byte[] bytes = Convert.FromBase64String(data);
                    char[] chars = Encoding.Unicode.GetChars(bytes);
                    // The payload is UTF-16 text ending in two null characters, the terminator of
                    // the last entry and of the list, so both are cut before splitting on '\0'.
                    _value = new string(chars, 0, chars.Length - 2).Split(new char[] { '\0' });
                    return;
                default:
                    throw new DeploymentException(StringResources.UnknownMetadataDataType, new object[] { _dataType });
            }
        }

        public static MetaPropertyRegistry MessageCatalog
        {
            get { return _registry; }
        }

        public string Name
        {
            get { return _name; }
        }

        public uint PropertyId
        {
            get { return _propertyId; }
        }

        public uint UserType
        {
            get { return _userType; }
        }

        public sk.MetadataType DataType
        {
            get { return _dataType; }
        }

        public Permissions2.PermissionFlags Attributes
        {
            get { return _attributes; }
        }

        public object Value
        {
            get { return _value; }
            set { _value = value; }
        }

        /// <summary>
        /// Produces the form read back by the XPathNavigator constructor: DWord as text, Binary and
        /// MultiString as base64.
        /// </summary>
        public string SerializeValue()
        {
            switch (_dataType)
            {
                case sk.MetadataType.DWord:
                    return _value.ToString();
                case sk.MetadataType.String:
                case sk.MetadataType.ExpandString:
                    return (string)_value;
                case sk.MetadataType.Binary:
                    return Convert.ToBase64String((byte[])_value);
                case sk.MetadataType.MultiString:
                    string[] values = (string[])_value;
                    // One slot is reserved for the final list terminator; each entry adds its own
                    // length plus one separator. For entries "a" and "bc" the length is 1 + 2 + 3
                    // = 6.
                    int length = 1;
                    foreach (string value in values)
                    {
                        length += value.Length + 1;
                    }
                    char[] chars = new char[length];
                    int position = 0;
                    foreach (string value in values)
                    {
                        value.CopyTo(0, chars, position, value.Length);
                        position += value.Length;
                        chars[position++] = '\0';
                    }
                    // Writes the closing second null, so the encoded form matches what the
                    // XPathNavigator constructor strips off.
                    chars[position] = '\0';
                    return Convert.ToBase64String(Encoding.Unicode.GetBytes(chars));
                default:
                    return null;
            }
        }

        /// <summary>
        /// Joins entries with single nulls and no trailing terminator, unlike SerializeValue; this
        /// is the form the SyncItem constructor splits back apart.
        /// </summary>
        public string SerializeValueText()
        {
            switch (_dataType)
            {
                case sk.MetadataType.DWord:
                    return _value.ToString();
                case sk.MetadataType.String:
                case sk.MetadataType.ExpandString:
                    return (string)_value;
                case sk.MetadataType.Binary:
                    return Convert.ToBase64String((byte[])_value);
                case sk.MetadataType.MultiString:
                    StringBuilder builder = new StringBuilder();
                    foreach (string value in (string[])_value)
                    {
                        if (builder.Length != 0)
                        {
                            builder.Append('\0');
                        }
                        builder.Append(value);
                    }
                    return builder.ToString();
                default:
                    return null;
            }
        }
    }
}

namespace App.Assemblies
{
    internal class AssemblyEnumerator : IDisposable
    {
        private string _assemblyName;
        private IAssemblyEnum _enumerator;
        private wb.IAssemblyName _currentName;

        internal AssemblyEnumerator(string assemblyName)
        {
            _assemblyName = assemblyName;
            // A negative HRESULT from either native call, or a null enumerator, becomes the
            // matching managed exception.
            int result = FusionNativeMethods.CreateAssemblyNameObject(out _currentName, _assemblyName, wi.AssemblyNameFlags.ParseDisplayName, IntPtr.Zero);
            if (result >= 0)
            {
                result = FusionNativeMethods.CreateAssemblyEnum(out _enumerator, IntPtr.Zero, _currentName, rx.IFusionContext.GlobalCache, IntPtr.Zero);
            }
            if (result < 0 || _enumerator == null)
            {
                throw Marshal.GetExceptionForHR(result);
            }
        }

        internal bool AdvanceAssembly()
        {
            // Any failure or a null name ends the enumeration; there is no distinction between the
            // end of the list and an error.
            if (_enumerator.GetNextAssembly(IntPtr.Zero, out _currentName, 0) < 0 || _currentName == null)
            {
                return false;
            }
            return true;
        }

        internal string DisplayName
        {
            get
            {
                // Display name buffer of 1024 characters; size is passed by reference for the
                // native call.
                StringBuilder builder = new StringBuilder(1024);
                int size = 1024;
                int result = _currentName.GetDisplayName(builder, ref size, 167);
                if (result < 0)
                {
                    throw Marshal.GetExceptionForHR(result);
                }
                return builder.ToString();
            }
        }

        internal wb.IAssemblyName CurrentName
        {
            get { return _currentName; }
        }

        /// <summary>
        /// Fields are cleared before release so a second Dispose releases nothing twice.
        /// </summary>
        public void Dispose()
        {
            wb.IAssemblyName currentName = _currentName;
            if (currentName != null)
            {
                _currentName = null;
                Marshal.ReleaseComObject(currentName);
            }
            IAssemblyEnum enumerator = _enumerator;
            if (enumerator != null)
            {
                _enumerator = null;
                Marshal.ReleaseComObject(enumerator);
            }
        }
    }
}

namespace App.Tracing2
{
    internal abstract class TraceEventBase : TraceEvent
    {
        private string _eventName;
        private SequenceKind _source;

        internal TraceEventBase(SequenceKind source, string eventName) : this(TraceLevel.Verbose, source, eventName)
        {
        }

        internal TraceEventBase(TraceLevel level, SequenceKind source, string eventName) : base(level)
        {
            _eventName = eventName;
            _source = source;
        }

        public string EventName
        {
            get { return _eventName; }
        }

        public SequenceKind Source
        {
            get { return _source; }
        }

        protected override void CollectEventData()
        {
            AddEventData("name", EventName);
        }
    }
}

namespace App.Acl
{
    internal class SetAclAccessSetting : DeploymentSetting
    {
        internal const string SetAclAccessName = "setAclAccess";

        internal SetAclAccessSetting() : base(SetAclAccessName, "setAcl")
        {
        }

        public override Type ValueType
        {
            get { return typeof(System.Security.AccessControl.FileSystemRights); }
        }

        public override string DisplayName
        {
            get { return StringResources.SetAclAccessSettingDescription; }
        }

        public override string Description
        {
            get { return StringResources.FriendlyNameSetAclAccessSetting; }
        }
    }
}

namespace App.IisFilters
{
    internal class IisFilterPath
    {
        private bool _isAspNetFilter;
        private string[] _segments;
        private string _path;
        private string _aspNetVersion;

        public IisFilterPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("path");
            }
            _path = path;
            // Requires at least three backslash-separated segments so both a file name and a
            // parent folder exist.
            _segments = _path.Split(new char[] { '\\' });
            if (_segments.Length >= 3)
            {
                string fileName = _segments[_segments.Length - 1];
                if (fileName.Equals("aspnet_filter.dll", StringComparison.OrdinalIgnoreCase) || fileName.Equals("aspnet_isapi.dll", StringComparison.OrdinalIgnoreCase))
                {
                    _isAspNetFilter = true;
                    string versionFolder = _segments[_segments.Length - 2];
                    // A folder such as "v4.0.30319" yields version "v4.0"; the leading 'v' is kept
                    // and only the first two dot parts are used.
                    if (versionFolder.StartsWith("v", StringComparison.OrdinalIgnoreCase))
                    {
                        string[] versionParts = versionFolder.Split(new char[] { '.' });
                        if (versionParts.Length >= 2)
                        {
                            StringBuilder builder = new StringBuilder(versionParts[0].Substring(0));
                            builder.Append(".");
                            builder.Append(versionParts[1]);
                            _aspNetVersion = builder.ToString();
                        }
                    }
                }
            }
        }

        internal bool IsAspNetFilter
        {
            get { return _isAspNetFilter; }
        }

        internal string AspNetVersion
        {
            get { return _aspNetVersion; }
        }
    }
}

namespace App.Databases
{
    internal class DatabaseProvider : SqlDeploymentBase
    {
        public DatabaseProvider(ProviderInfo info, DeploymentContext context) : base(info, context)
        {
            UseWindowsAuth = true;
        }

        public override void GetAttributes(AttributeWriter writer)
        {
            ae.SqlCeRuntime.EnsureLoaded();
            writer.Add(new AttributeData("databaseName", DatabaseName, AttributeKind.Hidden));
            // The database name must be a fully qualified path; anything else fails attribute
            // collection.
            if (!Paths2.PathHelper.IsFullyQualified(DatabaseName))
            {
                string message = StringFormatter.Format(StringResources.PathMustBeRooted, new object[] { DatabaseName });
                throw new ri.EncryptionException(KeyCode.PathNotRooted, message, message);
            }
        }

        public override void Add(SyncItem item, bool whatIf)
        {
            if (whatIf)
            {
                return;
            }
            AzureDetector.EnsureNotAzure();
            CreateDatabase(item);
        }

        public override void Update(SyncItem item, bool whatIf)
        {
            Add(item, whatIf);
        }

        private void CreateDatabase(SyncItem item)
        {
            // Any existing database file is deleted before a new one is initialised, so its
            // contents are not kept.
            RecreateDatabaseFile();
            DatabaseSettings.Reset();
            AllowDataChanges = true;
        }

        private void RecreateDatabaseFile()
        {
            try
            {
                if (FileOperations.FileExists(DatabaseName))
                {
                    FileOperations.DeleteFile(DatabaseName);
                }
                StubMethods.Initialize(DatabaseSettings.ConnectionString);
            }
            catch (Exception ex)
            {
                // On failure schema changes are turned off before the error is rethrown as a
                // wrapped exception.
                AllowSchemaChanges = false;
                throw new DeploymentWrapperException(ex, StringResources.CannotCreateDatabase, new object[] { DatabaseName });
            }
        }

        public override acp.ProviderBase AddChild(SyncItem item, int index, bool whatIf)
        {
            // The file is recreated and the connection opened only for the first child; later
            // children reuse the same connection.
            if (SyncOptions == null)
            {
                RecreateDatabaseFile();
                SyncOptions = TransactedConnection.GetOrCreate(Context, DatabaseSettings, false);
            }
            return new za.SqlScriptExecutor(Context, SyncOptions, CommandDelimiter, RemoveCommandDelimiter, 0, true);
        }
    }
}

namespace App.Libraries
{
    internal static class NativeLibraryLoader
    {
        public static IntPtr LoadNativeLibrary(string path)
        {
            IntPtr handle = NativeFileApi.LoadLibraryW(path);
            if (handle == IntPtr.Zero)
            {
                // The last Win32 error is read right after the failed load so no other call can
                // overwrite it.
                throw new DeploymentBaseException(Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error()), StringResources.FailedToLoadLibrary, new object[] { path });
            }
            return handle;
        }
    }
}

namespace App.Errors
{
    internal class IgnoreErrorsSetting : IntListSetting
    {
        private const string SettingName = "ignoreErrors";

        internal IgnoreErrorsSetting(string providerName) : base(SettingName, providerName)
        {
        }

        public override string DisplayName
        {
            get { return StringResources.DescriptionIgnoreErrorsSetting; }
        }

        public override string Description
        {
            get { return StringResources.FriendlyNameIgnoreErrorsSetting; }
        }

        public static int[] GetIgnoreErrorCodes(ProviderInfo info)
        {
            return IntListSetting.LoadIntList(SettingName, info);
        }

        public static bool ContainsIgnoredCode(int code, int[] codes)
        {
            return IntListSetting.ContainsValue(code, codes);
        }
    }
}

namespace App.FileSystem
{
    internal class FileSystemObjectProvider : ProviderFilter
    {
        private bool _isFtp;
        private long _length;
        private LogLevel _changeType;

        internal FileSystemObjectProvider(ProviderInfo info, DeploymentContext context, string path, LogLevel changeType, long length) : this(info, context, null, path, changeType)
        {
            _length = length;
        }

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
                        int level = 1;
                        StringBuilder parentDescriptors = new StringBuilder();
                        // Walks up from the full path, storing the first descriptor as
                        // securityDescriptor and the rest as base64 entries joined by nulls. The
                        // walk stops at a UNC root or, for child entries, after the entry itself.
                        while (path != null)
                        {
                            string parentPath = null;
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
                                    parentDescriptors.Append('\0');
                                }
                                parentDescriptors.Append(descriptor);
                            }
                            level++;
                            path = parentPath;
                        }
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
            if (item.Name == "dirPath")
            {
                return new FileSystemObjectProvider(Info, Context, this, item.KeyAttribute.GetValue<string>(), (LogLevel)Enum.Parse(typeof(LogLevel), item.Attributes["changeType"].GetValue<string>()));
            }
            if (item.Name == "filePath")
            {
                return new dw.FileProvider(Info, Context, this, item.KeyAttribute.GetValue<string>(), (LogLevel)Enum.Parse(typeof(LogLevel), item.Attributes["changeType"].GetValue<string>()));
            }
            return null;
        }

        public override void Add(SyncItem item, bool whatIf)
        {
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
                if (DirectoryAccess.Exists(FullPath))
                {
                    base.Update(item, whatIf);
                    return;
                }
                base.Add(item, whatIf);
                return;
            }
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

namespace App.Hosting
{
    internal class ApplicationCollectionWrapper : IVirtualDirectoryProvider, IConfigItemCollection<ConfigItem>, IEnumerable<ConfigItem>, IEnumerable
    {
        private Microsoft.Web.Hosting.ApplicationCollection _applications;

        public ApplicationCollectionWrapper(Microsoft.Web.Hosting.ApplicationCollection applications)
        {
            _applications = applications;
        }

        public IEnumerator<ConfigItem> GetEnumerator()
        {
            // Items are copied into a list so the returned enumerator does not read the live
            // collection.
            List<ConfigItem> items = new List<ConfigItem>();
            foreach (Microsoft.Web.Hosting.Application application in _applications)
            {
                items.Add(new ApplicationWrapper(application));
            }
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

namespace App.ApplicationSync
{
    [Provider]
    internal class CreateAppProvider : yb.ProviderBase
    {
        public const string CreateAppName = "createApp";

        public override string Name
        {
            get { return CreateAppName; }
        }

        protected override acp.ProviderBase Create(ProviderInfo info, DeploymentContext context)
        {
            // A path exists when reading from a package or when a name was given.
            bool hasPath = context.HasPackage || !string.IsNullOrEmpty(info.Name);
            return ct.AppProviderFactory.Create(hasPath, info.Name, context, info.Target);
        }

        public override DeploymentSetting[] GetSupportedSettings()
        {
            List<DeploymentSetting> settings = new List<DeploymentSetting>();
            settings.AddRange(AppPoolSetting.GetAllSettings());
            return settings.ToArray();
        }

        public override string DisplayName
        {
            get { return StringResources.CreateAppProviderDescription; }
        }

        public override string SiteName
        {
            get { return "Default Web Site/My Application"; }
        }

        public override string CommandLine
        {
            get
            {
                StringBuilder builder = new StringBuilder();
                builder.Append("dorvodex.exe -verb:sync -source:");
                builder.Append(Name);
                builder.Append(" -dest:");
                builder.Append(Name);
                builder.Append("=");
                builder.Append('"');
                builder.Append(SiteName);
                builder.Append('"');
                return builder.ToString();
            }
        }

        public override string Description
        {
            get { return StringResources.ProviderFriendlyNameCreateApp; }
        }

        public override Permissions.PermissionFlags ProviderKind
        {
            get { return Permissions.PermissionFlags.Administrator | Permissions.PermissionFlags.Create; }
        }
    }
}

namespace App.Paths
{
    internal class PathEntry
    {
        private DeployOptions _pathReference;
        private string _path;

        internal PathEntry(string path, DeployOptions pathReference)
        {
            _pathReference = pathReference;
            _path = path;
        }

        internal string Path
        {
            get { return _path; }
        }

        internal DeployOptions PathReference
        {
            get { return _pathReference; }
        }
    }
}

namespace App.SqlScripts
{
    internal abstract class SqlScriptProviderBase : acp.ProviderBase
    {
        internal const string SqlScriptName = "sqlScript";
        internal const string SizeName = "size";
        internal const string LastWriteTimeName = "lastWriteTime";

        protected SqlScriptProviderBase(DeploymentContext context) : base(context)
        {
        }

        public override string ProviderName
        {
            get { return SqlScriptName; }
        }

        public override AttributeData CreateKeyAttributeData()
        {
            return null;
        }

        public override string GetAddMessage(string name)
        {
            name = name ?? string.Empty;
            return StringFormatter.Format(StringResources.AddingDatabaseScriptMessage, new object[] { name });
        }

        public override string GetAddChildMessage(string parentName, string name)
        {
            return GetAddMessage(name);
        }

        public override string GetUpdateMessage(string name)
        {
            return GetAddMessage(name);
        }
    }
}

namespace App.SystemInfoCache
{
    internal static class SystemInfoCache2
    {
        internal static OperatingSystemInfo GetOrLoadSystemInfo(SyncContext context, ToggleState state)
        {
            // The result is cached per side in the sync context; a null result is also stored, but
            // then read as a miss and fetched again next time.
            OperatingSystemInfo systemInfo = (OperatingSystemInfo)context.GetState(state.ToString());
            if (systemInfo == null)
            {
                SyncItem item;
                if (state == ToggleState.Source)
                {
                    item = context.SourceObject;
                }
                else
                {
                    item = context.DestinationObject;
                }
                XPathNavigator navigator = (XPathNavigator)item.Invoke("GetSystemInfo", new object[0]);
                if (navigator != null)
                {
                    systemInfo = new OperatingSystemInfo(navigator);
                }
                context.SetState(state.ToString(), systemInfo);
            }
            return systemInfo;
        }
    }
}
