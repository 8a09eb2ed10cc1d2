/*
 * Imports a read-only COM interface that describes an assembly: flags, the parts of a full
 * assembly name (name, culture, public key token, architecture, version), file path, description
 * and type name.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;

namespace Interop.SqlProperties
{
    [ComImport]
    [Guid("EAFE4895-A929-41EA-B14D-613E23F62B71")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface ISqlAssemblyInfo
    {
        uint Flags { get; }
        string AssemblyName { [return: MarshalAs(UnmanagedType.BStr)] get; }
        string Culture { [return: MarshalAs(UnmanagedType.BStr)] get; }
        string PublicKeyToken { [return: MarshalAs(UnmanagedType.BStr)] get; }
        string ProcessorArchitecture { [return: MarshalAs(UnmanagedType.BStr)] get; }
        string Version { [return: MarshalAs(UnmanagedType.BStr)] get; }
        string FilePath { [return: MarshalAs(UnmanagedType.BStr)] get; }
        string Description { [return: MarshalAs(UnmanagedType.BStr)] get; }
        string TypeName { [return: MarshalAs(UnmanagedType.BStr)] get; }
        /// <summary>
        /// ExtraData arrives as a SAFEARRAY of VARIANTs, so each element is an object whose runtime
        /// type depends on what the native side stored.
        /// </summary>
        object[] ExtraData { [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)] get; }
    }
}
