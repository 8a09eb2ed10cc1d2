// Stand-in for the Windows fusion.dll, compiled into the program: the enumeration of the
// assemblies in Mono's GAC (fusion's IAssemblyEnum) whose names match a (partial) name.
using System;
using System.Collections.Generic;
using System.IO;
using Interop.AssemblyCache;

namespace Fusion
{
    internal class MonoGacEnum : IAssemblyEnum
    {
        private readonly List<MonoGacName> _names = new List<MonoGacName>();
        private int _next;

        internal MonoGacEnum(MonoGacName filter)
        {
            foreach (string gac in MonoGac.Folders)
            {
                string folder = System.IO.Path.Combine(gac, filter.Name);
                if (!Directory.Exists(folder))
                {
                    continue;
                }
                foreach (string entry in Directory.GetDirectories(folder))
                {
                    MonoGacName name = new MonoGacName(System.IO.Path.GetFileName(folder), entry);
                    if (filter.Matches(name) && File.Exists(name.FilePath))
                    {
                        _names.Add(name);
                    }
                }
            }
        }

        /// <summary>
        /// The next name, or S_FALSE (1) and null at the end.
        /// </summary>
        public int GetNextAssembly(IntPtr appContext, out IAssemblyName assemblyName, int flags)
        {
            if (_next >= _names.Count)
            {
                assemblyName = null;
                return 1;
            }
            assemblyName = _names[_next++];
            return 0;
        }

        public int Reset()
        {
            _next = 0;
            return 0;
        }

        public int Clone(out IAssemblyEnum assemblyEnum)
        {
            MonoGacEnum clone = (MonoGacEnum)MemberwiseClone();
            assemblyEnum = clone;
            return 0;
        }
    }
}
