/*
 * Requires implementers to expose one Ordering.IOrdered node that callers can read but, with no
 * setter declared, cannot replace.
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

namespace Contexts
{
    
    
    internal interface IContextHolder
    {
        
        Ordering.IOrdered Node
        {
            get;
        }
    }
}
