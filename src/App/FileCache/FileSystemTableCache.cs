/*
 * Keeps, for one volume, a table from file reference number to an entry holding a directory's
 * name, its parent's number and a flag that is true for directories whose subdirectories were
 * walked here, so that GetFullPath can turn a number back into a path. GetOrCreate keeps one
 * instance per drive letter in FileSystemTableFactory.fileSystemTableArray. Building an instance
 * loads any saved table, records every ancestor of the given path, walks the directory's subtree
 * and saves. ApplyChange updates the table from journal entries. When ShouldPersist is set, the
 * table is saved compressed to a per-machine, per-volume file under CacheFolder.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32.SafeHandles;
using Microsoft.Web.Deployment;

namespace App.FileCache
{
    sealed class FileSystemTableCache
    {
        private abg.aop<ulong, SettingsModel.SettingsEntry> table;
        string cacheFilePath;
        static string cacheFolder;
        static bool? shouldPersist;

        /// <summary>
        /// The order matters: Load needs the file path, and loading before Refresh lets Refresh
        /// skip subtrees the saved table already marks as walked.
        /// </summary>
        private FileSystemTableCache(string path)
        {
            table = new abg.aop<ulong, SettingsModel.SettingsEntry>();
            this.InitializeCacheFilePath(path);
            this.Load();
            this.Refresh(path);
        }

        private void Save()
        {
            // Nothing is written when ShouldPersist is false; the folder is created on the first
            // save.
            if (ShouldPersist)
            {
                if (!System.IO.Directory.Exists(CacheFolder))
                {
                    System.IO.Directory.CreateDirectory(CacheFolder);
                }

                global::Streams.StreamHelper.SaveCompressedObject(this.CacheFilePath, table);
            }
        }

        private void Load()
        {
            if (ShouldPersist)
            {
                if (d.FileOperations.FileExists(CacheFilePath))
                {
                    try
                    {
                        table = (abg.aop<ulong, SettingsModel.SettingsEntry>)global::Streams.StreamHelper.LoadCompressedObject(CacheFilePath);
                    }
                    catch (System.Runtime.Serialization.SerializationException)
                    {
                        // An unreadable file is deleted and the table stays the empty one made by
                        // the constructor, so the next Save writes a fresh file.
                        d.FileOperations.DeleteFile(CacheFilePath);
                    }
                }
            }
        }

        private void Refresh(string path)
        {
            // Trailing backslashes are removed so GetParent returns the real parent, e.g.
            // C:\Sites\App\ becomes C:\Sites\App with parent C:\Sites.
            path = path.TrimEnd(new char[] { '\\' });
            System.IO.DirectoryInfo directoryInfo = System.IO.Directory.GetParent(path);
            if (directoryInfo != null)//path is not a drive root
            {
                this.AddAncestors(directoryInfo.FullName);
            }
            this.AddDirectory(path);
            Save();
        }

        /// <summary>
        /// Walks from the given directory up to the root, adding each one with the walked flag
        /// false; the root is recorded with parent number 0.
        /// </summary>
        private void AddAncestors(string directoryPath)
        {
            while (!string.IsNullOrEmpty(directoryPath))
            {
                ulong fileReferenceNumber = this.GetFileReferenceNumber(directoryPath);
                System.IO.DirectoryInfo parent = System.IO.Directory.GetParent(directoryPath);
                ulong parentFileReferenceNumber = 0;
                System.IO.DirectoryInfo directoryInfo = new System.IO.DirectoryInfo(directoryPath);
                if (parent != null)
                {
                    parentFileReferenceNumber = GetFileReferenceNumber(parent.FullName);
                }

                table.Add(fileReferenceNumber, new SettingsModel.SettingsEntry(directoryInfo.Name, parentFileReferenceNumber, false));

                directoryPath = parent == null ? string.Empty : parent.FullName;
            }
        }

        private void AddDirectory(string directoryPath)
        {
            ulong fileReferenceNumber = GetFileReferenceNumber(directoryPath);
            System.IO.DirectoryInfo parent = System.IO.Directory.GetParent(directoryPath);
            ulong parentFileReferenceNumber = 0;
            System.IO.DirectoryInfo directoryInfo = new System.IO.DirectoryInfo(directoryPath);
            if (parent != null)
            {
                parentFileReferenceNumber = GetFileReferenceNumber(parent.FullName);
            }

            SettingsModel.SettingsEntry cachedValues = table.AddOrReplace(fileReferenceNumber, new SettingsModel.SettingsEntry(directoryInfo.Name, parentFileReferenceNumber, true));
            // Children are walked only when the directory was not in the table or was known only
            // as an ancestor; a directory already walked is not rescanned, so later changes below
            // it must come through ApplyChange.
            if ((cachedValues == null) || (!cachedValues.Enabled))//wasn't in cache before or wasn't enumed before
            {
                this.AddChildren(directoryPath, this.GetFileReferenceNumber(directoryPath));
            }
        }

        private void AddChildren(string directoryPath, ulong parentFileReferenceNumber)
        {
            // Only entries that exist as directories are recorded; files are skipped. Recursion
            // goes one call deeper per directory level and stops below any directory the table
            // already marks as walked.
            IEnumerator<string> enumerator = lk.NativeFileApi.EnumerateEntries(directoryPath).GetEnumerator();
            using (enumerator)
            {
                while (enumerator.MoveNext())
                {
                    string path = enumerator.Current;
                    if (!String.IsNullOrEmpty(path) && (System.IO.Directory.Exists(path)))
                    {
                        ulong fileReferenceNumber = GetFileReferenceNumber(path);
                        System.IO.DirectoryInfo directoryInfo = new System.IO.DirectoryInfo(path);
                        SettingsModel.SettingsEntry cachedValues = table.AddOrReplace(fileReferenceNumber, new SettingsModel.SettingsEntry(directoryInfo.Name, parentFileReferenceNumber, true));
                        if ((cachedValues == null) || (!cachedValues.Enabled))//wasn't in cache before or wasn't enumed before
                        {
                            AddChildren(path, fileReferenceNumber);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Only deletions, new names after a rename, and creations change the table; any other
        /// change type is ignored. The rename and create cases take the name from srcPath joined
        /// with the entry's path, and the parent number from the journal entry.
        /// </summary>
        public void ApplyChange(Deployment.Journaling.JournalEntry entry, string srcPath)
        {
            if (entry.ChangeType == (Levels.LogLevel)Deployment.Journaling.LocalUSNReason.FileDeleted)
            {
                table.Remove((ulong)entry.FileReferenceNumber);
            }
            else if (entry.ChangeType == (Levels.LogLevel)Deployment.Journaling.LocalUSNReason.RenameNewName)
            {
                System.IO.DirectoryInfo directoryInfo = new System.IO.DirectoryInfo(Paths2.PathHelper.CombineWindowsPath(srcPath, entry.Path));
                table.Replace((ulong)entry.FileReferenceNumber, new SettingsModel.SettingsEntry(directoryInfo.Name, (ulong)entry.ParentFileReferenceNumber));
            }
            else if (entry.ChangeType == (Levels.LogLevel)Deployment.Journaling.LocalUSNReason.FileCreate)
            {
                System.IO.DirectoryInfo directoryInfo = new System.IO.DirectoryInfo(Paths2.PathHelper.CombineWindowsPath(srcPath, entry.Path));
                table.Add((ulong)entry.FileReferenceNumber, new SettingsModel.SettingsEntry(directoryInfo.Name, (ulong)entry.ParentFileReferenceNumber));
            }
        }

        private ulong GetFileReferenceNumber(string directoryPath)
        {
            return lk.NativeFileApi.GetFileReferenceNumber(directoryPath);
        }
        /// <summary>
        /// Builds the path from the leaf outward: each step prepends the entry's Key and moves to
        /// the entry stored under its Sequence. It stops when the lookup yields null, then trims
        /// surrounding white space.
        /// </summary>
        public string GetFullPath(ulong fileReferenceNumber)
        {
            SettingsModel.SettingsEntry entry = table[fileReferenceNumber];
            string path = string.Empty;
            while (entry != null)
            {
                path = Paths2.PathHelper.CombineWindowsPath(entry.Key, path);
                entry = table[entry.Sequence];
            }

            return path.Trim();
        }

        internal string CacheFilePath { get { return this.cacheFilePath; } }

        private void InitializeCacheFilePath(string path)
        {
            // The file name joins the machine name, the volume key of the path's root and
            // serializedData.bin, so each machine and volume keep separate files.
            this.cacheFilePath = Paths2.PathHelper.CombineWindowsPath(CacheFolder, string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}.{1}.serializedData.bin", System.Environment.MachineName, lk.NativeFileApi.GetVolumeKey(System.IO.Path.GetPathRoot(path))));
        }

        /// <summary>
        /// Keys volumes by drive letter: D:\web\site gives "D", keeping the letter's case; a path
        /// without a drive letter throws DeploymentException.
        /// </summary>
        internal static string GetVolumeKey(string path)
        {
            if (!Paths2.PathHelper.HasDriveLetter(path))
            {
                throw new DeploymentException(Deployment.Resources.StringResources.PathMustBeRooted);
            }

            char drive = System.IO.Path.GetPathRoot(path)[0];
            return drive.ToString();
        }

        internal static string CacheFolder
        {
            get
            {
                // Computed once under the application data folder and kept in the static field.
                if (string.IsNullOrEmpty(cacheFolder))
                {
                    cacheFolder = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), @"dorvodex\Datacache");
                }
                return cacheFolder;
            }
        }
        internal static FileSystemTableCache GetOrCreate(string path)
        {
            FileSystemTableCache journalScanner;
            string key = GetVolumeKey(path);
            // A first request for a drive builds and registers a new instance; a later one reuses
            // it and refreshes it with the new path, which also saves it.
            if (!Microsoft.Web.Deployment.FileSystemTable.FileSystemTableFactory.fileSystemTableArray.TryGetValue(key, out journalScanner))
            {
                journalScanner = new FileSystemTableCache(path);
                Microsoft.Web.Deployment.FileSystemTable.FileSystemTableFactory.fileSystemTableArray.Add(key, journalScanner);
            }
            else//already in hashtable, so process any outer jouns now
            {
                journalScanner.Refresh(path);
            }

            return journalScanner;
        }

        internal void Flush()
        {
            this.Save();
        }
        internal static bool ShouldPersist
        {
            get
            {
                // Read from ConnectionLimits.SerializeFrns on first use and then fixed for the
                // life of the process.
                if (!shouldPersist.HasValue)
                {
                    shouldPersist = a.ConnectionLimits.SerializeFrns;
                }

                return shouldPersist.Value;
            }
        }


    }
}
