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

namespace Permissions
{
    
    
    /// <summary>
    /// Each permission is its own bit, so they combine. None is the empty set and
    /// default(PermissionFlags).
    /// </summary>
    [System.FlagsAttribute()]
    public enum PermissionFlags : int
    {
        
        None = 0,
        
        Read = 1,
        
        Write = 2,
        
        Execute = 4,
        
        Delete = 8,
        
        /// <summary>
        /// Admin is a separate bit and does not imply Read, Write, Execute or Delete.
        /// </summary>
        Admin = 16,
    }
}
