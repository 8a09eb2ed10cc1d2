/*
 * Finds candidate install folders and the newest copy of an assembly. GetVsInstallDirectories
 * lists the HKLM subkeys under a key, keeps those whose names parse as a Version, and collects
 * their non-empty InstallDir values. FindHighestSqlAssemblyFromFileSystem looks for
 * version\assemblyName under a base path and under each directory returned for it, keeping the
 * highest file version starting from the best value passed in. Both methods swallow exceptions, so
 * a failure gives partial results instead of an error.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using NamedEntries;
using Ordering;
using Services;
using yx;

namespace App.Vs
{
    internal class DacResolver : Tooling.VsInstall.DacResolverBase
    {
        public List<string> GetVsInstallDirectories(string subKey, bool is32Bit)
        {
            EnvironmentInfo.TraceVerbose("[Start] DacResolver.GetVsInstallDirectories(subKey={0}, is32Bit={1});", subKey, is32Bit);
            List<string> subKeys = ServiceLocator.ThirdService.GetHKLMSubKeys(subKey, is32Bit);
            List<string> installDirectories = new List<string>();
            foreach (var s in subKeys)
            {
                try
                {
                    // Constructing a Version works as a filter: a name such as "Setup", or "14"
                    // without a minor part, throws and is skipped by the empty catch, while "14.0"
                    // passes.
                    Version tempVersion = new Version(s);
                    // Reads InstallDir from subKey\name, for example subKey "X" and name "14.0"
                    // give "X\14.0", using the same 32-bit view flag.
                    string temp = ServiceLocator.ThirdService.GetHKLMKeyValue(@subKey + "\\" + s, "InstallDir", is32Bit);
                    string installDirectory = temp;
                    installDirectory = temp;
                    if (!String.IsNullOrEmpty(installDirectory))
                    {
                        installDirectories.Add(installDirectory);
                        EnvironmentInfo.TraceVerbose("VS InstallDir: {0};", installDirectory);
                    }
                }
                catch { }
            }

            EnvironmentInfo.TraceVerbose("[End] DacResolver.GetVsInstallDirectories();");
            return installDirectories;
        }

        public NamedEntry FindHighestSqlAssemblyFromFileSystem(NamedEntry highest, string basePath, string version, string assemblyName)
        {
            try
            {
                EnvironmentInfo.TraceVerbose("[Start] DacResolver.FindHighestSqlAssemblyFromFileSystem(basePath={0});", basePath);
                List<string> pathsForSearch = new List<string>();
                pathsForSearch.Add(basePath);
                // The base path itself is searched first, then each directory that the file system
                // service returns for it.
                pathsForSearch.AddRange(ServiceLocator.FirstService.FileSystem.GetDirectories(basePath));

                foreach (string dir in pathsForSearch)
                {
                    string assemblyPath = Path.Combine(dir, version, assemblyName);
                    if (ServiceLocator.FirstService.SourceProvider.Exists(assemblyPath))
                    {
                        FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(assemblyPath);
                        EnvironmentInfo.TraceVerbose("Found {0}: Version={1};", assemblyPath, fileVersionInfo.FileVersion);
                        // All four file version parts are compared, so 15.0.4200.1 beats
                        // 15.0.4000.3.
                        IOrdered dbVersionForPath = new hl.VersionComparable(new Version(fileVersionInfo.FileMajorPart, fileVersionInfo.FileMinorPart, fileVersionInfo.FileBuildPart, fileVersionInfo.FilePrivatePart));
                        if (highest == null || (highest != null && dbVersionForPath.IsGreaterThan(highest.Value)))
                        {
                            highest = new NamedEntry(dbVersionForPath, assemblyPath);
                            EnvironmentInfo.TraceVerbose("Updated highest to {0};", highest);
                        }
                    }
                    else
                    {
                        EnvironmentInfo.TraceVerbose("Assembly doesn't exist: {0}; ", assemblyPath);
                    }
                }
            }
            catch
            { }

            // Reached after the loop or after any exception; in both cases the best entry found so
            // far, or the caller's original one, is returned.
            EnvironmentInfo.TraceVerbose("[End] DacResolver.FindHighestSqlAssemblyFromFileSystem(): highest={0};", highest);
            return highest;
        }
    }
}
