/*
 * Imports a native dispatch-only section group that forms a tree: the indexer returns further
 * groups of the same type, Sections exposes the group's own ISectionCollection, and
 * AddSectionGroup and DeleteSectionGroup change the children. Path can only be read, while Name
 * can be read and set.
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

namespace SectionGroups
{
    
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("0DD8A158-EBE6-4008-A1D9-B7ECC8F1104B")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    internal interface ISectionGroup
    {
        uint Count
        {
                get;
        }

        /// <summary>
        /// Returns ISectionGroup itself, so walking nested groups repeats this same indexing at
        /// every level.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerNameAttribute("Item")]
        ISectionGroup this[object p0]
        {
                [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
                get;
        }

        /// <summary>
        /// Sections live in this separate ISectionCollection, since the group's own indexer yields
        /// only ISectionGroup.
        /// </summary>
        SectionCollections.ISectionCollection Sections
        {
                [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
                get;
        }

        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        ISectionGroup AddSectionGroup([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string p0);
        
        /// <summary>
        /// The argument is marshaled as a VARIANT, so its key type is checked natively rather than
        /// by the compiler.
        /// </summary>
        void DeleteSectionGroup([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object p0);

        string Path
        {
                [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
                get;
        }

        string Name
        {
                [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
                get;
                // The new name is copied into a BSTR for the call; Path has no setter here.
                [param: System.Runtime.InteropServices.InAttribute()]
                [param: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
                set;
        }
    }
}
