/*
 * Imports a native dispatch-only collection of ISection items that can be counted, indexed, added
 * to by name and removed from; the GUID must match the native IID for a cast to succeed.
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

namespace SectionCollections
{
    
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("B7D381EE-8860-47A1-8AF4-1F33B2B1F325")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    internal interface ISectionCollection
    {
        
        uint Count
        {
            get;
        }
        
        /// <summary>
        /// The key is an object passed as a VARIANT, so the native side, not the compiler, decides
        /// what kind of key it accepts.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerNameAttribute("Item")]
        Sections.ISection this[object p0]
        {
                [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
                get;
        }
        
        /// <summary>
        /// The name goes in as a BSTR and the new section comes back as an interface pointer
        /// wrapped for managed use.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        Sections.ISection AddSection([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string p0);
        
        void DeleteSection([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object p0);
    }
}
