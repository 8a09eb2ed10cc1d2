// Stand-in for the Windows fusion.dll, compiled into the program: an assembly name (fusion's
// IAssemblyName) as a display name "Name, Version=..., Culture=..., PublicKeyToken=...", parsed
// from a (partial) name or read from an assembly's folder in Mono's GAC.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Interop.AssemblyCache;

namespace Fusion
{
    internal class MonoGacName : IAssemblyName
    {
        private const int NotImplemented = unchecked((int)0x80004001);
        private const int InsufficientBuffer = unchecked((int)0x8007007A);

        internal string Name;
        internal string Version;
        internal string Culture;
        internal string PublicKeyToken;

        /// <summary>
        /// The file of the assembly in the GAC, for a name read from its folder.
        /// </summary>
        internal string FilePath;

        internal MonoGacName(string displayName)
        {
            string[] parts = (displayName ?? string.Empty).Split(',');
            Name = parts[0].Trim();
            for (int i = 1; i < parts.Length; i++)
            {
                string[] pair = parts[i].Split(new[] { '=' }, 2);
                string value = pair.Length == 2 ? pair[1].Trim() : null;
                switch (pair[0].Trim().ToLowerInvariant())
                {
                    case "version": Version = value; break;
                    case "culture": Culture = value; break;
                    case "publickeytoken": PublicKeyToken = value; break;
                }
            }
        }

        /// <summary>
        /// The name of the assembly in a GAC folder, &lt;gac&gt;/&lt;name&gt;/&lt;version&gt;_&lt;culture&gt;_&lt;token&gt;.
        /// </summary>
        internal MonoGacName(string name, string folder)
        {
            string[] parts = System.IO.Path.GetFileName(folder).Split('_');
            Name = name;
            Version = parts[0];
            Culture = parts.Length > 1 && parts[1].Length > 0 ? parts[1] : "neutral";
            PublicKeyToken = parts.Length > 2 ? parts[2] : "null";
            FilePath = System.IO.Path.Combine(folder, name + ".dll");
            if (!File.Exists(FilePath))
            {
                FilePath = System.IO.Path.Combine(folder, name + ".exe");
            }
        }

        /// <summary>
        /// True when the name, and each part this (partial) name gives, are the other's.
        /// </summary>
        internal bool Matches(MonoGacName other)
        {
            return Same(Name, other.Name) && (Version == null || Same(Version, other.Version))
                && (Culture == null || Same(Culture, other.Culture)) && (PublicKeyToken == null || Same(PublicKeyToken, other.PublicKeyToken));
        }

        private static bool Same(string first, string second)
        {
            return string.Equals(first, second, StringComparison.OrdinalIgnoreCase);
        }

        internal string DisplayName
        {
            get
            {
                StringBuilder name = new StringBuilder(Name);
                if (Version != null)
                {
                    name.Append(", Version=").Append(Version);
                }
                if (Culture != null)
                {
                    name.Append(", Culture=").Append(Culture);
                }
                if (PublicKeyToken != null)
                {
                    name.Append(", PublicKeyToken=").Append(PublicKeyToken);
                }
                return name.ToString();
            }
        }

        /// <summary>
        /// The flags argument is ignored, so every part the name holds is always written; fusion's
        /// GetDisplayName uses it to choose which parts appear.
        /// </summary>
        public int GetDisplayName(StringBuilder displayName, ref int displayNameSize, int flags)
        {
            string name = DisplayName;
            if (displayName == null || displayNameSize <= name.Length)
            {
                displayNameSize = name.Length + 1;
                return InsufficientBuffer;
            }
            displayName.Length = 0;
            displayName.Append(name);
            displayNameSize = name.Length + 1;
            return 0;
        }

        /// <summary>
        /// SetProperty and GetProperty only return the NotImplemented code, as do GetName,
        /// GetVersion, IsEqual and Clone below, while fusion's IAssemblyName sets and reads the
        /// name's parts, compares names and copies them.
        /// </summary>
        public int SetProperty(int propertyId, IntPtr propertyValue, int propertySize) { return NotImplemented; }

        public int GetProperty(int propertyId, IntPtr propertyValue, ref int propertySize) { return NotImplemented; }

        /// <summary>
        /// Returns success without doing anything, while fusion's Finalize stops the name from
        /// being changed further.
        /// </summary>
        int IAssemblyName.Finalize() { return 0; }

        public int Reserved(ref Guid refIid, object unknown1, object unknown2, string reservedText, long reservedValue, IntPtr reservedPointer, int reservedSize, out IntPtr result)
        {
            result = IntPtr.Zero;
            return NotImplemented;
        }

        public int GetName(ref int bufferSize, StringBuilder buffer) { return NotImplemented; }

        public int GetVersion(out int versionHigh, out int versionLow)
        {
            versionHigh = versionLow = 0;
            return NotImplemented;
        }

        public int IsEqual(IAssemblyName other, int flags) { return NotImplemented; }

        public int Clone(out IAssemblyName clone)
        {
            clone = null;
            return NotImplemented;
        }
    }
}
