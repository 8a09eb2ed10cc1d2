using System;
using System.Collections.Generic;
using aab;
using Deployment.Resources;
using Deployment.Session;
using Microsoft.Web.Deployment;
using Microsoft.Win32;
using nb;
using pe;
using Providers4;
using RegistryProviders;

namespace jw
{
    /// <summary>
    /// The regKey object: a registry key. Its key is the full path as given
    /// (HKEY_CURRENT_USER\Software\A) for the root of a sync and the subkey's name for a child; its
    /// children are its values (regValue) and its subkeys (regKey). The static OpenKey calls open
    /// a key by its full path for the other registry providers.
    /// </summary>
    internal class RegistryHelper : acp.ProviderBase
    {
        private readonly RegistryHelper _parent;
        private readonly string _name;

        internal RegistryHelper(ProviderInfo info, DeploymentContext context, RegistryHelper parent, string name)
            : base(info, context)
        {
            _parent = parent;
            _name = name;
        }

        public override string ProviderName
        {
            get { return "regKey"; }
        }

        /// <summary>
        /// The key's full path: the parent's full path joined with the name, or the name as given
        /// for the root.
        /// </summary>
        internal virtual string KeyPath
        {
            get { return _parent == null ? _name : _parent.KeyPath + "\\" + _name; }
        }

        /// <summary>
        /// The path below the root of the sync: empty for the root, "Sub" and "Sub\Deeper" below.
        /// </summary>
        public override string Path
        {
            get
            {
                if (_parent == null)
                {
                    return string.Empty;
                }
                return _parent.Path.Length == 0 ? _name : _parent.Path + "\\" + _name;
            }
        }

        public override AttributeData CreateKeyAttributeData()
        {
            return new AttributeData("path", _name, AttributeKind.WildCardPath);
        }

        public override dk.ObjectResolver GetObjectResolver()
        {
            return new RegistryPaths.RegistryPathResolver();
        }

        /// <summary>
        /// A key that is not there reports an error; a key has no attributes beyond its name.
        /// </summary>
        public override void GetAttributes(AttributeWriter writer)
        {
            using (RegistryKey key = OpenKey(KeyPath, false))
            {
                if (key == null)
                {
                    writer.AddError(new DeploymentException(StringResources.InvalidRegistryKey, KeyPath));
                }
            }
        }

        /// <summary>
        /// The values, then the subkeys, each by name; none for a key that is not there.
        /// </summary>
        public override IEnumerable<acp.ProviderBase> GetChildProviders()
        {
            List<acp.ProviderBase> children = new List<acp.ProviderBase>();
            using (RegistryKey key = OpenKey(KeyPath, false))
            {
                if (key == null)
                {
                    return children;
                }
                string[] valueNames = key.GetValueNames();
                Array.Sort(valueNames, StringComparer.OrdinalIgnoreCase);
                foreach (string valueName in valueNames)
                {
                    object value = key.GetValue(valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                    string[] strings = value as string[];
                    if (strings != null)
                    {
                        // Mono's registry reads an empty string of a multi-string back as null.
                        value = Array.ConvertAll(strings, s => s ?? string.Empty);
                    }
                    children.Add(new RegistryValueProvider(Info, Context, this, valueName, value, key.GetValueKind(valueName)));
                }
                string[] subKeyNames = key.GetSubKeyNames();
                Array.Sort(subKeyNames, StringComparer.OrdinalIgnoreCase);
                foreach (string subKeyName in subKeyNames)
                {
                    children.Add(new RegistryHelper(Info, Context, this, subKeyName));
                }
            }
            return children;
        }

        /// <summary>
        /// Creates the key.
        /// </summary>
        public override void Add(fy.SyncItem source, bool whatIf)
        {
            if (whatIf)
            {
                return;
            }
            using (OpenKey(KeyPath, true, true, true))
            {
            }
        }

        /// <summary>
        /// Removes the key with whatever is still in it.
        /// </summary>
        public override void Delete(bool whatIf)
        {
            if (whatIf)
            {
                return;
            }
            string path = KeyPath;
            int lastSlash = path.LastIndexOf('\\');
            using (RegistryKey parent = OpenKey(path.Substring(0, lastSlash), true, false, false))
            {
                if (parent != null)
                {
                    parent.DeleteSubKeyTree(path.Substring(lastSlash + 1), false);
                }
            }
        }

        /// <summary>
        /// A regKey source makes a subkey and a regValue source a value, both named by the
        /// source's key; any other kind is not taken.
        /// </summary>
        public override acp.ProviderBase AddChild(fy.SyncItem source, int position, bool whatIf)
        {
            string name = source.KeyAttribute.GetValue<string>();
            if (source.Name == "regKey")
            {
                return new RegistryHelper(Info, Context, this, name);
            }
            if (source.Name == "regValue")
            {
                return new RegistryValueProvider(Info, Context, this, name, null, RegistryValueKind.Unknown);
            }
            return null;
        }

        /// <summary>
        /// Opens a key by its full path for reading; a key that is not there gives null, or throws
        /// when throwIfMissing is set.
        /// </summary>
        internal static RegistryKey OpenKey(string path, bool throwIfMissing)
        {
            return OpenKey(path, false, false, throwIfMissing);
        }

        /// <summary>
        /// Opens a key by its full path, its first part naming the hive (HKEY_LOCAL_MACHINE,
        /// HKEY_CURRENT_USER, HKEY_CLASSES_ROOT, HKEY_USERS or HKEY_CURRENT_CONFIG). With create set
        /// a missing key is made; otherwise it gives null, or throws when throwIfMissing is set.
        /// </summary>
        internal static RegistryKey OpenKey(string path, bool writable, bool create, bool throwIfMissing)
        {
            int slash = path.IndexOf('\\');
            string hiveName = slash < 0 ? path : path.Substring(0, slash);
            string subPath = slash < 0 ? string.Empty : path.Substring(slash + 1).TrimEnd('\\');
            RegistryHive hive;
            switch (hiveName.ToUpperInvariant())
            {
                case "HKEY_LOCAL_MACHINE": hive = RegistryHive.LocalMachine; break;
                case "HKEY_CURRENT_USER": hive = RegistryHive.CurrentUser; break;
                case "HKEY_CLASSES_ROOT": hive = RegistryHive.ClassesRoot; break;
                case "HKEY_USERS": hive = RegistryHive.Users; break;
                case "HKEY_CURRENT_CONFIG": hive = RegistryHive.CurrentConfig; break;
                default: throw new DeploymentException(StringResources.InvalidRegistryKey, path);
            }
            RegistryKey root = RegistryKey.OpenBaseKey(hive, RegistryView.Default);
            if (subPath.Length == 0)
            {
                return root;
            }
            using (root)
            {
                RegistryKey key = create ? root.CreateSubKey(subPath) : root.OpenSubKey(subPath, writable);
                if (key == null && throwIfMissing)
                {
                    throw new DeploymentException(StringResources.InvalidRegistryKey, path);
                }
                return key;
            }
        }
    }
}
