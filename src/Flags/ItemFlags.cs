/*
 * Combinable option bits with gaps in the sequence; AllOptions gathers the five defined bits.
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

namespace Flags
{
    [System.FlagsAttribute()]
    internal enum ItemFlags : int
    {
        
        OptionA = 1,
        
        OptionB = 2,
        
        OptionC = 4,
        
        OptionD = 32,
        
        OptionE = 128,
        
        /// <summary>
        /// 167 = 1 + 2 + 4 + 32 + 128, the OR of OptionA through OptionE.
        /// </summary>
        AllOptions = 167,
    }
}
