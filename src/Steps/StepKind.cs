/*
 * Numbers step kinds from 1, with no member for 0.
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

namespace Steps
{
    
    
    internal enum StepKind : int
    {
        
        /// <summary>
        /// Starting at 1 means default(StepKind) is 0, which matches no name and fails
        /// Enum.IsDefined.
        /// </summary>
        First = 1,
        
        Second = 2,
        
        Third = 3,
        
        Fourth = 4,
        
        Fifth = 5,
        
        Sixth = 6,

        ApplicationPool = 7,

        Role = 8,
    }
}
