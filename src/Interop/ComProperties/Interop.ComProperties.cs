/*
 * Imports a COM interface with two read-only properties. VersionLabel arrives as a BSTR that
 * interop turns into a managed string, and getter order fixes the slots.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime;

namespace Interop.ComProperties
{
    [ComImport]
    [Guid("0716CAF8-7D05-4A46-8099-77594BE91394")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IConfigSection
    {
        string VersionLabel { [return: MarshalAs(UnmanagedType.BStr)] get; }
        uint VersionNumber { get; }
    }
}
