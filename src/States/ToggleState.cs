/*
 * Two states with aliases: Source shares 0 with Off, and Destination and Default share 1 with On.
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

namespace States
{
    
    
    internal enum ToggleState : int
    {
        
        Off = 0,
        
        On = 1,

        Source = Off,

        Destination = On,

        /// <summary>
        /// Default is 1, while default(ToggleState) is 0.
        /// </summary>
        Default = Destination,
    }
}
