/*
 * Mutually exclusive outcome codes, not flags, so values are compared rather than combined.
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

namespace ResultCodes
{
    
    public enum ResultCode : int
    {
        /// <summary>
        /// Zero, so a default-initialized ResultCode reads as Success.
        /// </summary>
        Success = 0,
        
        Warning = 1,
        
        Failure = 2,
        
        Skipped = 3,
        
        SetParam = 4,
    }
}
