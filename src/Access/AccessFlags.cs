/*
 * Combinable access bits: besides None, each member is one power of two from 1 to 16384, except
 * AllowSameKind and Stream, which are built from File and HasStream.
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

namespace Access
{
    
    [System.FlagsAttribute()]
    public enum AccessFlags : int
    {
        
        None = 0,
        
        Read = 1,
        
        Write = 2,
        
        Execute = 4,
        Administrator = 8,
        /// <summary>
        /// Both AllowSameKind and Stream equal 640 (128 | 512), so a stored value cannot tell the
        /// two names apart.
        /// </summary>
        AllowSameKind = File | HasStream,
        Continue = 32,
        Delete = 64,
        File = 128,
        FullSql = 256,
        HasStream = 512,
        Hidden = 1024,
        IsExplicit = 2048,
        Mergeable = 4096,
        ReadOnly = 8192,
        SkipChildMatching = 16384,
        Stream = File | HasStream,
    }
}
