/*
 * Numbers log severities in rising order, followed by change and action kinds that continue the
 * same sequence.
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

namespace Levels
{
    
    
    internal enum LogLevel : int
    {
        
        Trace = 0,
        
        Debug = 1,
        
        Info = 2,
        
        Warning = 3,
        
        Error = 4,
        
        Fatal = 5,

        /// <summary>
        /// Values from 6 on are not severities, so a test such as level &gt;= Warning also matches
        /// 6 through 14.
        /// </summary>
        NotSpecified = 6,

        Created = 7,

        DataChanged = 8,

        RenamedFrom = 9,

        RenamedTo = 10,

        Deleted = 11,

        Add = 12,

        Update = 13,

        Delete = 14,
    }
}
