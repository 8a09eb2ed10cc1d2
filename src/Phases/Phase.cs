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

namespace Phases
{
    
    /// <summary>
    /// Phases are numbered in run order from Idle (0) to Finished (8), so a numeric comparison
    /// shows whether one phase comes before another.
    /// </summary>
    public enum Phase : int
    {
        
        Idle = 0,
        
        Starting = 1,
        
        Preparing = 2,
        
        Copying = 3,
        
        Applying = 4,
        
        Configuring = 5,
        
        Verifying = 6,
        
        Completing = 7,
        
        Finished = 8,

        // The kinds of a parameter entry (SyncRules.SyncRule.Kind, parameters.xml
        // parameterEntry/@kind); Unknown is the kind of an entry that names none.

        Unknown = 9,

        XmlFile = 10,

        TextFile = 11,

        TextFilePosition = 12,

        DeploymentObjectAttribute = 13,

        ProviderPath = 14,

        Binding = 15,
    }
}
