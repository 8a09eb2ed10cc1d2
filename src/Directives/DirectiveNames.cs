/*
 * Two string constants for skip directives that differ only by a trailing s, so code matching
 * names must use the exact one it expects.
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

namespace Directives
{
    
    internal static class DirectiveNames
    {
        
        internal const string SkipDirectives = "skipDirectives";
        
        internal const string SkipDirective = "skipDirective";
    }
}
