// Stand-in for the Windows fusion.dll (the global assembly cache), compiled into the program: off
// Windows the three fusion calls hand back managed objects over Mono's GAC (MonoGac) instead of
// calling the native library; on Windows they call fusion.dll.
using System;
using Interop.AssemblyCache;
using Interop.AssemblyInstaller;

namespace Fusion
{
    internal static partial class FusionNativeMethods
    {
        public static int CreateAssemblyCache(out IAssemblyCache assemblyCache, int reserved)
        {
            if (jc.RuntimeContext.IsNonWindowsPlatform)
            {
                assemblyCache = new MonoGac();
                return 0;
            }
            return NativeCreateAssemblyCache(out assemblyCache, reserved);
        }

        public static int CreateAssemblyEnum(out IAssemblyEnum assemblyEnum, IntPtr appContext, IAssemblyName assemblyName, Model.BitFlags.IFusionContext context, IntPtr reserved)
        {
            if (jc.RuntimeContext.IsNonWindowsPlatform)
            {
                assemblyEnum = new MonoGacEnum((MonoGacName)assemblyName);
                return 0;
            }
            return NativeCreateAssemblyEnum(out assemblyEnum, appContext, assemblyName, context, reserved);
        }

        public static int CreateAssemblyNameObject(out IAssemblyName assemblyName, string name, Model.FrameModes.AssemblyNameFlags flags, IntPtr reserved)
        {
            if (jc.RuntimeContext.IsNonWindowsPlatform)
            {
                assemblyName = new MonoGacName(name);
                return 0;
            }
            return NativeCreateAssemblyNameObject(out assemblyName, name, flags, reserved);
        }
    }
}
