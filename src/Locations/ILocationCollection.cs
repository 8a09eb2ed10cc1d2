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

namespace Locations
{
    
    
    /// <summary>
    /// A collection of locations.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("832A32F7-B3EA-4B8C-B260-9A2923001184")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    internal interface ILocationCollection
    {
        
        /// <summary>
        /// Gets the number of items in the collection.
        /// </summary>
        uint Count
        {
            // Count is unsigned, so an empty collection reports 0 and never a negative value.
            get;
        }
        
        /// <summary>
        /// Gets the item at a specified index position.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerNameAttribute("Item")]
        Interop.ConfigManagement.IConfigManager this[object p0]
        {
                // The key is a VARIANT and may be a location path or an index.
                [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
                get;
        }
        
        /// <summary>
        /// Adds an item to the collection.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        Interop.ConfigManagement.IConfigManager AddLocation([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string p0);
        
        /// <summary>
        /// Removes an item from the collection.
        /// </summary>
        void DeleteLocation([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object p0);
    }
}
