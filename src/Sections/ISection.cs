/*
 * Imports a native dispatch-only section described entirely by strings: Id is read-only, while
 * Source, Target, Mode and Value can be read and set. Each value crosses as a BSTR, which the
 * interop layer converts to and from a managed string on every access, so each read returns a
 * fresh copy.
 */
using Flags;
using SectionGroups;
using ResultCodes;
using Permissions;
using Contexts;
using States;
using Steps;
using Access;
using Directives;
using Locations;
using Elements;
using Sections;
using Phases;
using Deployment;
using Native;
using SectionCollections;
using Levels;

namespace Sections
{
    
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("C5C04795-321C-4014-8FD6-D44658799393")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    internal interface ISection
    {
        
        /// <summary>
        /// Id has no setter, so managed code can read a section's identity but never assign it.
        /// </summary>
        string Id
        {
                [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
                get;
        }

        string Source
        {
                [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
                get;
                // Writes pass the managed string in as a BSTR; a null string arrives as a null
                // BSTR.
                [param: System.Runtime.InteropServices.InAttribute()]
                [param: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
                set;
        }

        string Target
        {
                [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
                get;
                [param: System.Runtime.InteropServices.InAttribute()]
                [param: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
                set;
        }

        /// <summary>
        /// Mode is plain text, not an enum, so nothing on the managed side limits which values are
        /// sent.
        /// </summary>
        string Mode
        {
                [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
                get;
                [param: System.Runtime.InteropServices.InAttribute()]
                [param: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
                set;
        }

        /// <summary>
        /// Value follows the same rules as the other writable properties: any string is accepted
        /// here and passed through unchecked.
        /// </summary>
        string Value
        {
                [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
                get;
                [param: System.Runtime.InteropServices.InAttribute()]
                [param: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
                set;
        }
    }
}
