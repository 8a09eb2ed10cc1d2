// Stand-in for the Windows fusion.dll, compiled into the program: the global assembly cache
// (fusion's IAssemblyCache) as Mono's GAC. Its folders are <prefix>/lib/mono/gac for each prefix
// of MONO_GAC_PREFIX, then Mono's own (beside the framework's folder); an assembly is installed
// into the first with Mono's `gacutil -i <file> -root <folder above mono/gac>`, which refuses a
// file without a strong name.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Interop.AssemblyInstaller;

namespace Fusion
{
    internal class MonoGac : IAssemblyCache
    {
        private const int NotImplemented = unchecked((int)0x80004001);
        private const int Failed = unchecked((int)0x80004005);
        private const int FileNotFound = unchecked((int)0x80070002);
        private const int BadFormat = unchecked((int)0x8007000B);

        internal static List<string> Folders
        {
            get
            {
                List<string> folders = new List<string>();
                string prefixes = Environment.GetEnvironmentVariable("MONO_GAC_PREFIX");
                if (!string.IsNullOrEmpty(prefixes))
                {
                    foreach (string prefix in prefixes.Split(System.IO.Path.PathSeparator))
                    {
                        if (prefix.Length > 0)
                        {
                            folders.Add(System.IO.Path.Combine(prefix, "lib", "mono", "gac"));
                        }
                    }
                }
                string framework = System.IO.Path.GetDirectoryName(typeof(object).Assembly.Location);
                folders.Add(System.IO.Path.GetFullPath(System.IO.Path.Combine(framework, "..", "gac")));
                return folders;
            }
        }

        /// <summary>
        /// The path of the assembly the display name names (in the info's DisplayText), or
        /// ERROR_FILE_NOT_FOUND.
        /// </summary>
        public int QueryAssemblyInfo(int flags, string assemblyName, ref Native.NativeRecord assemblyInfo)
        {
            IAssemblyEnum names = new MonoGacEnum(new MonoGacName(assemblyName));
            Interop.AssemblyCache.IAssemblyName name;
            if (names.GetNextAssembly(IntPtr.Zero, out name, 0) != 0)
            {
                return FileNotFound;
            }
            assemblyInfo.DisplayText = ((MonoGacName)name).FilePath;
            assemblyInfo.Index = assemblyInfo.DisplayText.Length + 1;
            assemblyInfo.Size = new FileInfo(assemblyInfo.DisplayText).Length;
            return 0;
        }

        /// <summary>
        /// Installs the file with gacutil: ERROR_BAD_FORMAT for a file that is no assembly, E_FAIL
        /// when gacutil refuses it.
        /// </summary>
        public int InstallAssembly(int flags, string manifestFilePath, IntPtr reference)
        {
            try
            {
                System.Reflection.AssemblyName.GetAssemblyName(manifestFilePath);
            }
            catch (BadImageFormatException)
            {
                return BadFormat;
            }
            catch (IOException)
            {
                return FileNotFound;
            }
            string root = System.IO.Path.GetDirectoryName(System.IO.Path.GetDirectoryName(Folders[0]));
            ProcessStartInfo start = new ProcessStartInfo("gacutil", "-i \"" + manifestFilePath + "\" -root \"" + root + "\"");
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            using (Process gacutil = Process.Start(start))
            {
                gacutil.StandardOutput.ReadToEnd();
                gacutil.StandardError.ReadToEnd();
                gacutil.WaitForExit();
                return gacutil.ExitCode == 0 ? 0 : Failed;
            }
        }

        public int UninstallAssembly(int flags, string assemblyName, IntPtr reference, out int disposition)
        {
            disposition = 0;
            return NotImplemented;
        }

        public int Reserved(int flags, IntPtr reserved, out object item, string assemblyName)
        {
            item = null;
            return NotImplemented;
        }

        public int Reserved(out object enumerator)
        {
            enumerator = null;
            return NotImplemented;
        }
    }
}
