/*
 * Imports a native dispatch-only collection interface whose items are Factories.IInstanceFactory
 * objects, reached from managed code through a runtime wrapper that forwards Count and the
 * indexer.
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

namespace Elements
{
    
    
    /// <summary>
    /// The GUID must match the native interface's IID, or casting a COM object to this interface
    /// fails.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("D6C7CD8F-BB8D-4F96-B591-D3A5F1320269")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    internal interface IElementCollection
    {
        
        /// <summary>
        /// Gets the number of items in the collection.
        /// </summary>
        uint Count
        {
            // Unsigned, so a loop counter compared against it should be uint or converted first.
            get;
        }
        
        /// <summary>
        /// Gets the item at a specified index position.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerNameAttribute("Item")]
        Factories.IInstanceFactory this[object p0]
        {
                [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
                get;
        }
    }
}
