/*
 * Creates, restores and deletes site backup archives and reports their details as sync attributes.
 * GetAttributes parses the provider path into a site, a backup file name or a manifest path, loads
 * the site's backup settings into session and writes the attributes. Update and Delete act on
 * those same fields, so they depend on GetAttributes having run first. Update takes one of three
 * routes: back up what a streamed manifest lists, back up the site through a one-entry iisApp
 * manifest, or restore a named archive as a package synced to the site. GetStream opens the
 * manifest file and Dispose closes it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using aab;
using Access;
using acp;
using adk;
using an;
using App.IisVersions;
using App.Regex;
using App.TraceMessages;
using BackupConfig;
using d;
using Deployment.Options;
using Deployment.Resources;
using Deployment.Session;
using Deployment.Settings;
using Deployment.Sync;
using Deployment.SyncParameters;
using Deployment2;
using FileStreams;
using fy;
using IisPaths;
using ip;
using Keys;
using Limits;
using mf;
using ml;
using nb;
using ou;
using pe;
using PathUtilities;
using Phases;
using qc;
using ri;
using Session;
using Streams;
using SyncReporting;
using Tracing3;
using WebDeployment;
using xe;
using zg;

namespace Deployment.Providers.BackupManager
{
    /// <summary>
    /// Creates, restores, reports on and deletes site backups.
    /// </summary>
    internal class BackupManagerProvider : ProviderBase
    {
        /// <summary>
        /// Raw provider path; GetAttributes parses it, and it is used unchanged as the key
        /// attribute.
        /// </summary>
        private string path;
        /// <summary>
        /// Opened by GetStream and closed in Dispose.
        /// </summary>
        private Stream manifestStream;
        /// <summary>
        /// Rules for the restore sync, filtered by CreateRuleSet.
        /// </summary>
        private ProviderCollection backupRules;
        /// <summary>
        /// Read from the connectionString setting; needed only when the restored package holds a
        /// database.
        /// </summary>
        private string connectionString;
        /// <summary>
        /// When true, GetAttributes replaces any parsed file name with the one
        /// GetLatestBackupFileName picks.
        /// </summary>
        private bool useLatest;
        public const string BackupManagerName = "backupManager";
        /// <summary>
        /// Attribute name under which GetAttributes reports the manifest path. Its presence on the
        /// item makes Update build a backup from the manifest.
        /// </summary>
        internal const string manifestFilePath = "manifestFilePath";
        /// <summary>
        /// Matches backup archive names such as "dorvodex_1.zip" at the end of a path; the match
        /// value includes any text between the first "dorvodex_" and ".zip".
        /// </summary>
        private const string BackupFilePattern = "dorvodex_.*\\.zip$";

        internal ProviderCollection BackupRules
        {
            get { return backupRules; }
            set { backupRules = value; }
        }

        /// <summary>
        /// sitePath, backupFileName and manifestPath are filled by ParseBackupPath in
        /// GetAttributes; backupFilePath is the resolved archive path used for a restore.
        /// </summary>
        private string sitePath = string.Empty;
        private string backupFileName = string.Empty;
        private string backupFilePath = string.Empty;
        private string manifestPath = string.Empty;
        /// <summary>
        /// Backup settings for the site, replaced by LoadSettings and possibly by CanCreateBackup.
        /// Its TertiaryText is the folder combined with backup file names.
        /// </summary>
        private SessionState session = new SessionState();

        internal BackupManagerProvider(Providers4.ProviderInfo providerInfo, DeploymentContext context)
            : base(providerInfo, context)
        {
            path = providerInfo.Native.Path;
            ComponentSetting setting = null;
            // The cast assumes the setting holds a string.
            if (Info.Target.TryGetItem("connectionString", out setting))
            {
                connectionString = (string)setting.Value;
            }
            if (Info.Target.TryGetItem("useLatest", out setting))
            {
                // A null value is treated as false, because unboxing null to bool would throw.
                if (setting.Value == null)
                {
                    useLatest = false;
                    return;
                }
                useLatest = (bool)setting.Value;
            }
        }

        /// <summary>
        /// Splits a backup path into archive name, manifest path and site. As a source, an empty
        /// path yields three empty strings, and a path ending in .xml becomes the manifest with no
        /// site. Any other source path gets its site from SplitSiteAndPath, plus a file name when
        /// it matches the archive pattern. As a destination the path is required and is always
        /// split for a site.
        /// </summary>
        internal void ParseBackupPath(string backupPath, bool isDestination, out string fileName, out string manifest, out string site)
        {
            fileName = string.Empty;
            manifest = string.Empty;
            site = string.Empty;
            string relativePath;
            if (!isDestination)
            {
                if (string.IsNullOrEmpty(backupPath))
                {
                    return;
                }
                // The unanchored pattern makes the value start at the first dorvodex_, so Default
                // Web Site/dorvodex_3.zip gives dorvodex_3.zip.
                Match match = RegexHelper.MatchSafe(backupPath, BackupFilePattern);
                if (match.Success)
                {
                    fileName = match.Value;
                }
                else
                {
                    match = RegexHelper.MatchSafe(backupPath, "\\.xml$");
                    if (match.Success)
                    {
                        // The whole path is kept, as in C:\backups\list.xml, and no site is
                        // parsed.
                        manifest = backupPath;
                        return;
                    }
                }
                IisPathResolver.SplitSiteAndPath(backupPath, out site, out relativePath);
                return;
            }

            if (string.IsNullOrEmpty(backupPath))
            {
                throw new EncryptionException(KeyCode.InvalidBackupArgument, StringResources.BackupManualPathCannotBeNullOrEmpty, StringResources.BackupManualPathCannotBeNullOrEmpty);
            }
            Match backupMatch = RegexHelper.MatchSafe(backupPath, BackupFilePattern);
            if (backupMatch.Success)
            {
                fileName = backupMatch.Value;
            }
            IisPathResolver.SplitSiteAndPath(backupPath, out site, out relativePath);
        }

        public override void GetAttributes(AttributeWriter writer)
        {
            // Having a package means this instance is the destination, which changes how the path
            // is parsed.
            ParseBackupPath(path, Context.HasPackage, out backupFileName, out manifestPath, out sitePath);
            // A source path naming neither a site nor a manifest produces no attributes.
            if (!Context.HasPackage && string.IsNullOrEmpty(sitePath) && string.IsNullOrEmpty(manifestPath))
            {
                return;
            }

            if (!string.IsNullOrEmpty(sitePath))
            {
                try
                {
                    session = BackupUtility.LoadSettings(Context, sitePath);
                }
                catch (Exception ex)
                {
                    // This amounts to having a package or running on IIS 7 or newer. Otherwise a
                    // failed settings load just ends with no attributes.
                    if (Context.HasPackage || (!Context.HasPackage && IisVersionChecks.IsIis7OrNewer))
                    {
                        ThrowAsProviderError(ex);
                    }
                    return;
                }
                // useLatest is applied only after the site's settings have loaded, because the
                // backup folder comes from them.
                if (useLatest)
                {
                    backupFileName = GetLatestBackupFileName();
                }
            }

            if (!string.IsNullOrEmpty(backupFileName))
            {
                writer.Add(new AttributeData("fileName", backupFileName, AttributeKind.Normal));
            }

            // Source side: the archive must exist, since GetBackupFilePath throws otherwise, and
            // its size is reported as BackupSizeBytes.
            if (!Context.HasPackage)
            {
                if (!string.IsNullOrEmpty(backupFileName))
                {
                    backupFilePath = GetBackupFilePath(session.TertiaryText, backupFileName);
                    FileSystem4.FileEntry backupFile = new FileSystem4.FileEntry(backupFilePath);
                    writer.Add(new AttributeData("BackupSizeBytes", backupFile.FileSize, AttributeKind.Normal));
                }
                if (string.IsNullOrEmpty(manifestPath))
                {
                    return;
                }
                writer.Add(new AttributeData(manifestFilePath, manifestPath, AttributeKind.Normal));
                return;
            }

            // The destination side needs a site to back up or restore into.
            if (string.IsNullOrEmpty(sitePath))
            {
                throw new EncryptionException(KeyCode.InvalidBackupArgument, StringResources.BackupManualSitePathNeeded, StringResources.BackupManualSitePathNeeded);
            }
            if (!string.IsNullOrEmpty(backupFileName))
            {
                // Resolving here fails early when the named archive is missing.
                backupFilePath = GetBackupFilePath(session.TertiaryText, backupFileName);
            }
            // Marks the attributes as coming from the destination.
            writer.Add(new AttributeData("isDestination", true));
        }

        /// <summary>
        /// Never returns; it rethrows any exception as an EncryptionException, taking the first
        /// branch whose type matches. DeployException keeps its code and message, and
        /// DeploymentClientServerException keeps its client and server messages under
        /// BackupSettingsUnavailable. DeploymentErrorException keeps only its code, and anything
        /// else gets BackupSettingsUnavailable with the generic message.
        /// </summary>
        internal static void ThrowAsProviderError(Exception ex)
        {
            DeployException deployException = ex as DeployException;
            if (deployException != null)
            {
                throw new EncryptionException(ex, deployException.ErrorCode, deployException.Message, deployException.Message);
            }
            Microsoft.Web.Deployment.DeploymentClientServerException clientServerException = ex as Microsoft.Web.Deployment.DeploymentClientServerException;
            if (clientServerException != null)
            {
                throw new EncryptionException(ex, KeyCode.BackupSettingsUnavailable, clientServerException.ClientMessage, clientServerException.Message);
            }
            DeploymentErrorException errorException = ex as DeploymentErrorException;
            if (errorException != null)
            {
                throw new EncryptionException(ex, errorException.ErrorCode, StringResources.FailedToReadBackupSettings, StringResources.FailedToReadBackupSettings);
            }
            throw new EncryptionException(ex, KeyCode.BackupSettingsUnavailable, StringResources.FailedToReadBackupSettings, StringResources.FailedToReadBackupSettings);
        }

        private string GetLatestBackupFileName()
        {
            // A parsed file name is dropped in favour of the listed one, with an info trace saying
            // so.
            if (!string.IsNullOrEmpty(backupFileName))
            {
                Context.Trace(new TraceMessage(TraceLevel.Info, StringFormatter.Format(StringResources.BackupManagerProviderIgnoringFileName, new object[] { backupFileName, "useLatest" })));
            }
            IList<FileSystem2.FileEntry> backups = BackupUtility.GetBackups(session.TertiaryText);
            // A null or empty list means there is nothing to use, so ObjectNotFound is thrown.
            if (backups == null || backups.Count == 0)
            {
                throw new EncryptionException(KeyCode.ObjectNotFound, StringResources.BackupManagerProviderNoBackupsFound, StringResources.BackupManagerProviderNoBackupsFound);
            }
            // Takes the label of the first entry, in the order BackupUtility.GetBackups returns
            // them.
            return backups[0].Label;
        }

        private static string GetBackupFilePath(string backupFolder, string fileName)
        {
            string filePath = PathHelper.CombinePaths(backupFolder, fileName);
            // When the file is not seen, reading its attributes surfaces the reason. Access denied
            // becomes an error-level ObjectNotFound and a missing file a plain ObjectNotFound,
            // both naming the file in the user message.
            if (!FileOperations.FileExists(filePath))
            {
                string message = StringFormatter.Format(StringResources.CannotFindBackupFile, new object[] { fileName });
                try
                {
                    FileOperations.GetAttributes(filePath);
                }
                catch (UnauthorizedAccessException ex)
                {
                    EncryptionException error = new EncryptionException(ex, KeyCode.ObjectNotFound, message, ex.Message);
                    error.TraceLevelSetting = TraceLevel.Error;
                    throw error;
                }
                catch (FileNotFoundException ex)
                {
                    throw new EncryptionException(ex, KeyCode.ObjectNotFound, message, ex.Message);
                }
            }
            return filePath;
        }

        public override void Add(SyncItem item, bool whatIf)
        {
            // Adding and updating run the same operation.
            Update(item, whatIf);
        }

        public override void Update(SyncItem item, bool whatIf)
        {
            // Each side gets its own options clone with traces forwarded to this provider's
            // options; the source uses the item's trace level.
            DeploymentOptions sourceOptions = BackupUtility.CloneOptions(Context.Options, null);
            sourceOptions.TraceMessage += OnTraceMessage;
            sourceOptions.TraceLevel = item.Context.Options.TraceLevel;
            SyncResults results = null;
            DeploymentOptions destinationOptions = BackupUtility.CloneOptions(Context.Options, null);
            destinationOptions.TraceMessage += OnTraceMessage;
            destinationOptions.TraceLevel = Context.Options.TraceLevel;
            // Built on every route, but only the restore route uses it.
            SyncRuleSet ruleSet = CreateRuleSet(BackupRules, whatIf);

            ConfigAttribute manifestAttribute;
            if (item.Attributes.TryGetValue(manifestFilePath, out manifestAttribute))
            {
                // A manifest asks for a new backup, so an accompanying file name, which would mean
                // a restore, is rejected.
                if (!string.IsNullOrEmpty(backupFileName))
                {
                    throw new DeployException(KeyCode.InvalidBackupArgument, StringResources.BackupManualFailWithFileOnDestination, StringResources.BackupManualFailWithFileOnDestination);
                }
                byte[] buffer = Context.CopyBuffer;
                string manifest;
                using (Stream source = item.GetStream())
                using (MemoryStream stream = new MemoryStream())
                {
                    StreamHelper.CopyStreamWithBuffer(source, stream, buffer);
                    // Rewinds after copying; otherwise ReadToEnd starts at the end and returns an
                    // empty manifest.
                    stream.Position = 0L;
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        manifest = reader.ReadToEnd();
                    }
                }
                results = CreateBackup(sourceOptions, manifest, whatIf);
            }
            else if (string.IsNullOrEmpty(backupFileName))
            {
                Context.Trace(new TraceMessage(TraceLevel.Info, StringResources.BackupManualCreatingUsingDefaultIISApp));
                List<ManifestEntry> entries = new List<ManifestEntry>();
                // The enum name IisApp is the provider name in the one-entry manifest for
                // sitePath.
                TimeoutLimit providerKind = TimeoutLimit.IisApp;
                entries.Add(new ManifestEntry(providerKind.ToString(), sitePath));
                string manifest = BackupUtility.BuildManifest(entries).ToString();
                results = CreateBackup(sourceOptions, manifest, whatIf);
            }
            else
            {
                try
                {
                    // The archive is opened as a package and synced to sitePath with automatic
                    // kind detection.
                    using (SyncItem package = DeploymentProviderRegistry.GetObjectByKindWithOptions(TimeoutLimit.Package, backupFilePath, sourceOptions))
                    {
                        AddConnectionStringParameter(package, connectionString);
                        Context.Trace(new TraceMessage(TraceLevel.Info, StringFormatter.Format(StringResources.BackupManagerProviderRestoringBackup, new object[] { backupFileName })));
                        results = package.SyncTo(TimeoutLimit.Auto, sitePath, destinationOptions, ruleSet);
                    }
                }
                catch (Exception ex)
                {
                    // Deployment exceptions pass through unchanged; any other failure becomes
                    // BackupRestoreFailed naming the archive.
                    if (ex is Microsoft.Web.Deployment.DeploymentException || ex is DeploymentBaseException)
                    {
                        throw;
                    }
                    string message = StringFormatter.Format(StringResources.FailedToRestoreBackup, new object[] { backupFileName });
                    throw new DeployException(ex, KeyCode.BackupRestoreFailed, message, message);
                }
            }

            // Counts from whichever route ran are added to the context's summary.
            if (results != null)
            {
                Context.Summary.AddBytesCopied(results.BytesCopied);
                Context.Summary.AddObjectsAdded(results.ObjectsAdded);
                Context.Summary.AddObjectsUpdated(results.ObjectsUpdated);
                Context.Summary.AddObjectsDeleted(results.ObjectsDeleted);
            }
        }

        private SyncResults CreateBackup(DeploymentOptions options, string manifest, bool whatIf)
        {
            SyncResults results = null;
            // settings.Path receives the manifest text itself, not a file path.
            ProviderSettings settings = new ProviderSettings(TimeoutLimit.Manifest);
            ComponentSetting skipInvalid;
            // skipInvalid is set only if the manifest provider offers that setting.
            if (settings.Components.TryGetItem("skipInvalid", out skipInvalid))
            {
                skipInvalid.Value = true;
            }
            settings.Path = manifest;
            using (SyncItem source = DeploymentProviderRegistry.GetObjectFromProviderOptions(settings, options))
            {
                // Reset before the check, because CanCreateBackup gets session by reference and
                // may replace it.
                session.IsActive = false;
                if (BackupUtility.CanCreateBackup(source, true, ref session, true))
                {
                    Context.Trace(new TraceMessage(TraceLevel.Info, StringResources.BackupBeingCreated));
                    results = BackupUtility.CreateBackup(source, session, whatIf);
                }
                else
                {
                    // A refusal is reported as backups turned off when the settings store says so,
                    // otherwise as an unknown reason.
                    if (!BackupSettingsStore.TurnedOn)
                    {
                        throw new DeployException(KeyCode.BackupCreationFailed, StringResources.BackupManualFailedBecauseTurnedOff, StringResources.BackupManualFailedBecauseTurnedOff);
                    }
                    throw new DeployException(KeyCode.BackupCreationFailed, StringResources.BackupManualFailedUnknownReason, StringResources.BackupManualFailedUnknownReason);
                }
            }
            return results;
        }

        private SyncRuleSet CreateRuleSet(ProviderCollection rules, bool whatIf)
        {
            SyncRuleSet ruleSet = new SyncRuleSet();
            // With a collection given, the set's rules are cleared and every rule except those
            // named BackupRule, in any case, is kept. With null, the set is left as constructed.
            if (rules != null)
            {
                ruleSet.Rules.Clear();
                foreach (HandlerProvider rule in rules)
                {
                    if (!string.Equals(rule.ProviderName, "BackupRule", StringComparison.OrdinalIgnoreCase))
                    {
                        ruleSet.Rules.Add(rule);
                    }
                }
            }
            // WhatIf is applied in both cases.
            ruleSet.WhatIf = whatIf;
            return ruleSet;
        }

        /// <summary>
        /// Points the package's single database provider at the given connection string. The first
        /// database child adds a parameter whose ProviderPath entry matches that child's provider
        /// name and any path. A second database child throws, and a missing connection string
        /// throws only once a database child is found.
        /// </summary>
        private void AddConnectionStringParameter(SyncItem package, string dbConnectionString)
        {
            bool databaseFound = false;
            foreach (SyncItem child in package.GetChildren())
            {
                if (DeploymentProviderRegistry.IsDatabaseProvider(child.Name))
                {
                    if (!databaseFound)
                    {
                        databaseFound = true;
                        if (string.IsNullOrEmpty(dbConnectionString))
                        {
                            throw new Microsoft.Web.Deployment.DeploymentClientServerException(StringResources.BackupRequiresConnectionString, StringResources.BackupRequiresConnectionString);
                        }
                        SyncParameter parameter = new SyncParameter("dbConnectionStringParam", "db connection string parameter", dbConnectionString, string.Empty);
                        SyncRules.SyncRule entry = new SyncRules.SyncRule(Phase.ProviderPath, child.Name, ".*", string.Empty);
                        parameter.AddEntry(entry);
                        package.Parameters.Add(parameter);
                    }
                    else
                    {
                        throw new Microsoft.Web.Deployment.DeploymentClientServerException(StringResources.BackupDoesNotSupportMultipleDatabases, StringResources.BackupDoesNotSupportMultipleDatabases);
                    }
                }
            }
        }

        private void OnTraceMessage(object sender, TraceEvent e)
        {
            // Forwards traces raised through the cloned options to this provider's options.
            Context.Options.WriteTrace(e);
        }

        public override Stream GetStream()
        {
            // With no manifest, an empty stream is returned rather than an error.
            if (string.IsNullOrEmpty(manifestPath))
            {
                return Stream.Null;
            }
            if (!FileOperations.FileExists(manifestPath))
            {
                string message = StringFormatter.Format(StringResources.BackupManualFailedCouldNotFindManifest, new object[] { manifestPath });
                throw new DeployException(KeyCode.InvalidBackupArgument, message, message);
            }
            // Kept in a field so Dispose can close it.
            manifestStream = FileStreamFactory.OpenFile(manifestPath, FileMode.Open);
            return manifestStream;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && manifestStream != null)
            {
                manifestStream.Close();
            }
        }

        public override void Delete(bool whatIf)
        {
            // A what-if delete removes nothing.
            if (whatIf)
            {
                return;
            }
            try
            {
                // The archive is looked up in the backup folder from session, and any failure
                // becomes BackupDeleteFailed naming the file.
                FileOperations.DeleteFile(PathHelper.CombinePaths(session.TertiaryText, backupFileName));
            }
            catch (Exception ex)
            {
                string message = StringFormatter.Format(StringResources.FailedToDeleteBackup, new object[] { backupFileName });
                throw new DeployException(ex, KeyCode.BackupDeleteFailed, message, message);
            }
        }

        public override string ProviderName
        {
            get { return BackupManagerName; }
        }

        public override AccessFlags EntryFlags
        {
            // Only administrators may use this provider.
            get { return AccessFlags.Administrator; }
        }

        public override AttributeData CreateKeyAttributeData()
        {
            return new AttributeData("path", path, AttributeKind.Key);
        }
    }
}
