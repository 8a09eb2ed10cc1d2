/*
 * COM callback interface, IUnknown-based, whose one method receives a changed section's settings
 * physical path and name as BSTRs.
 */
using System;
using System.Runtime.InteropServices;

namespace ComEvents
{
    [ComImport()]
    [Guid("09829352-87C2-418D-8D79-4133969A489D")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface ISectionChangeSink
    {
        void OnSectionChanges([In][MarshalAs(UnmanagedType.BStr)] string settingsPhysicalPath, [In][MarshalAs(UnmanagedType.BStr)] string sectionName);
    }
}
