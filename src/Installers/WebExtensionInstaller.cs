/*
 * Installer base class for extension assemblies. When a derived installer runs, the assembly that
 * holds the derived type is registered as an empty registry subkey under a fixed extensibility key
 * in HKEY_LOCAL_MACHINE, named by the assembly's full name. That subkey is removed again on
 * uninstall or rollback. The four abstract properties leave the extension's names and category to
 * the derived class.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.Reflection;
using abs;
using Microsoft.Win32;
using Packages;

namespace Installers
{
    public abstract class WebExtensionInstaller : Installer, IPackageInfo
    {
        private const string ExtensibilityKeyPath = "Software\\Microsoft\\IIS Extensions\\DorvoDex\\3\\Extensibility";

        public abstract string ProviderName { get; }

        public abstract string DisplayName { get; }

        public abstract string Description2 { get; }

        public abstract string Category { get; }

        public sealed override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);
            RegisterExtension(false);
        }

        public sealed override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);
            RegisterExtension(true);
        }

        /// <summary>
        /// Rollback is handled as a full uninstall, so a failed install leaves no registration
        /// behind.
        /// </summary>
        public sealed override void Rollback(IDictionary savedState)
        {
            Uninstall(savedState);
        }

        private void RegisterExtension(bool uninstall)
        {
            Assembly assembly = GetType().Assembly;
            // When the derived type lives in this same assembly, nothing is registered. Only
            // installers defined in other assemblies register.
            if (assembly == Assembly.GetExecutingAssembly())
            {
                return;
            }

            if (assembly.GlobalAssemblyCache)
            {
                UpdateRegistration(ExtensibilityKeyPath, assembly.FullName, uninstall);
                // An architecture-neutral assembly in a 64-bit process is also registered under
                // Wow6432Node. That path is built by dropping the leading eight characters (the
                // SOFTWARE segment, matched by length only) and prefixing SOFTWARE\\Wow6432Node. A
                // 32-bit process on 64-bit Windows writes only the first path.
                if (RuntimeEnvironment.Is64Bit || RuntimeEnvironment.IsWow32OnWin64)
                {
                    AssemblyName assemblyName = new AssemblyName(assembly.FullName);
                    if (assemblyName.ProcessorArchitecture == ProcessorArchitecture.MSIL || assemblyName.ProcessorArchitecture == ProcessorArchitecture.None)
                    {
                        if (RuntimeEnvironment.Is64Bit)
                        {
                            string wowKeyPath = string.Concat("SOFTWARE\\Wow6432Node", ExtensibilityKeyPath.Remove(0, "SOFTWARE".Length));
                            UpdateRegistration(wowKeyPath, assembly.FullName, uninstall);
                        }
                    }
                }
            }
        }

        private void UpdateRegistration(string keyPath, string name, bool uninstall)
        {
            RegistryKey key;
            if (uninstall)
            {
                key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyPath, true);
            }
            else
            {
                key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(keyPath);
            }

            using (key)
            {
                if (uninstall)
                {
                    if (key != null)
                    {
                        try
                        {
                            // DeleteSubKeyTree throws ArgumentException when the subkey is absent.
                            // The exception is swallowed, so uninstalling something that was never
                            // registered still succeeds. A missing parent key leaves key null, and
                            // using accepts null.
                            key.DeleteSubKeyTree(name);
                        }
                        catch (ArgumentException)
                        {
                        }
                    }
                    return;
                }

                // The subkey is created and closed at once; its existence is the whole
                // registration.
                using (key.CreateSubKey(name))
                {
                }
            }
        }
    }
}
