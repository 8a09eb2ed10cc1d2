/*
 * Imports a read-only COM interface with a numeric build number and six BSTR string properties.
 * Getter order fixes the vtable slots, so a new member can only go after ProductLevel.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;

namespace Interop.SqlInfo
{
    [ComImport]
    [Guid("4DFA1DF3-8900-4BC7-BBB5-D1A458C52410")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface ISqlInfo
    {
        uint BuildNumber { get; }
        string ServerName { [return: MarshalAs(UnmanagedType.BStr)] get; }
        string InstanceName { [return: MarshalAs(UnmanagedType.BStr)] get; }
        string EditionName { [return: MarshalAs(UnmanagedType.BStr)] get; }
        string ProductVersion { [return: MarshalAs(UnmanagedType.BStr)] get; }
        string Collation { [return: MarshalAs(UnmanagedType.BStr)] get; }
        string ProductLevel { [return: MarshalAs(UnmanagedType.BStr)] get; }
    }
}
