/*
 * A plain record of five fields laid out in declared order for native interop, since structs
 * default to sequential layout.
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

namespace Native
{
    
    internal struct NativeRecord
    {
        
        public int Type;
        
        public int Flags;
        
        public long Size;
        
        /// <summary>
        /// Marshaled as a pointer to a null-terminated UTF-16 string.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
        public string DisplayText;
        
        public int Index;
    }
}
