using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml.Linq;
using adk;
using App.TraceMessages;
using BackupConfig;
using Deployment.Options;
using Deployment.Resources;
using Deployment.Session;
using Deployment.Sync;
using fy;
using Keys;
using Limits;
using Session;
using SyncReporting;
using zg;

namespace qc
{
    /// <summary>
    /// A site's backups: packages named dorvodex_N.zip in the site's backup folder, the newest
    /// with the highest N, at most numberOfBackups of them kept.
    /// </summary>
    internal static class BackupUtility
    {
        private const string BackupFilePrefix = "dorvodex_";

        /// <summary>
        /// The site's backup settings, with its backup folder (backupPath, environment variables
        /// expanded) in TertiaryText.
        /// </summary>
        internal static SessionState LoadSettings(DeploymentContext context, string site)
        {
            SessionState settings = BackupSettingsStore.GetSettings(site).Clone();
            if (!string.IsNullOrEmpty(settings.SecondaryText))
            {
                settings.TertiaryText = Environment.ExpandEnvironmentVariables(settings.SecondaryText);
            }
            return settings;
        }

        /// <summary>
        /// The backups in the folder, the newest first; none when the folder does not exist.
        /// </summary>
        internal static IList<FileSystem2.FileEntry> GetBackups(string folder)
        {
            List<FileSystem2.FileEntry> backups = new List<FileSystem2.FileEntry>();
            if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
            {
                foreach (string file in Directory.GetFiles(folder, BackupFilePrefix + "*.zip"))
                {
                    backups.Add(new FileSystem4.FileEntry(file));
                }
            }
            backups.Sort((a, b) => GetNumber(b.Label).CompareTo(GetNumber(a.Label)));
            return backups;
        }

        private static long GetNumber(string fileName)
        {
            long number;
            long.TryParse(Path.GetFileNameWithoutExtension(fileName).Substring(BackupFilePrefix.Length), NumberStyles.None, CultureInfo.InvariantCulture, out number);
            return number;
        }

        /// <summary>
        /// A copy of the options through their own serialization: the same rules for links, skip
        /// directives and defaults, on this machine, its traces sent to the handler given.
        /// </summary>
        internal static DeploymentOptions CloneOptions(DeploymentOptions options, EventHandler<Tracing3.TraceEvent> traceHandler)
        {
            StreamingContext streamingContext = new StreamingContext(StreamingContextStates.Clone);
            SerializationInfo info = new SerializationInfo(typeof(DeploymentOptions), new FormatterConverter());
            options.GetObjectData(info, streamingContext);
            DeploymentOptions clone = (DeploymentOptions)Activator.CreateInstance(typeof(DeploymentOptions), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { info, streamingContext }, CultureInfo.InvariantCulture);
            if (traceHandler != null)
            {
                clone.TraceMessage += traceHandler;
            }
            return clone;
        }

        /// <summary>
        /// The manifest of the entries: one element a provider, its path an attribute.
        /// </summary>
        internal static XElement BuildManifest(List<ManifestEntry> entries)
        {
            XElement manifest = new XElement("manifest");
            foreach (ManifestEntry entry in entries)
            {
                manifest.Add(new XElement(entry.Kind, new XAttribute("path", entry.Path)));
            }
            return manifest;
        }

        /// <summary>
        /// Whether a backup may be made with the settings: backups turned on for the server and
        /// enabled for the site. A site with no backup folder may not; with throwOnFailure that is
        /// an error rather than a refusal.
        /// </summary>
        internal static bool CanCreateBackup(SyncItem source, bool manual, ref SessionState settings, bool throwOnFailure)
        {
            if (!BackupSettingsStore.TurnedOn || !settings.IsLocked)
            {
                return false;
            }
            if (string.IsNullOrEmpty(settings.TertiaryText))
            {
                if (throwOnFailure)
                {
                    throw new DeployException(KeyCode.BackupCreationFailed, StringResources.NoBackupPathDefined, StringResources.NoBackupPathDefined);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Syncs the source into a new package in the site's backup folder, then deletes the
        /// oldest backups past numberOfBackups.
        /// </summary>
        internal static SyncResults CreateBackup(SyncItem source, SessionState settings, bool whatIf)
        {
            string folder = settings.TertiaryText;
            IList<FileSystem2.FileEntry> backups = GetBackups(folder);
            long number = backups.Count == 0 ? 1 : GetNumber(backups[0].Label) + 1;
            Directory.CreateDirectory(folder);
            SyncRuleSet ruleSet = new SyncRuleSet();
            ruleSet.WhatIf = whatIf;
            SyncResults results = source.SyncTo(TimeoutLimit.Package, Path.Combine(folder, BackupFilePrefix + number.ToString(CultureInfo.InvariantCulture) + ".zip"), source.Context.Options, ruleSet);
            if (!whatIf)
            {
                backups = GetBackups(folder);
                for (int i = backups.Count - 1; i >= settings.Priority; i--)
                {
                    source.Context.Trace(new TraceMessage(TraceLevel.Info, StringResources.BackupsBeingDeleted, backups[i].Label));
                    File.Delete(backups[i].FilePath);
                }
            }
            return results;
        }
    }
}
