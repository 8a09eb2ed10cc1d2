/*
 * Public bit flags for permissions and scopes; every member except None is a distinct power of two
 * from 1 to 268435456, so any combination fits in an int.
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

namespace Permissions
{
    
    
    [System.FlagsAttribute()]
    public enum PermissionFlags : int
    {
        
        None = 0,
        
        Read = 1,
        
        Write = 2,
        
        Execute = 4,
        
        /// <summary>
        /// Shares names with AccessFlags but not values (Delete is 8 here, 64 there), so casting
        /// between the two through int changes the meaning.
        /// </summary>
        Delete = 8,
        
        Admin = 16,
        /// <summary>
        /// Admin and Administrator are separate bits, 16 and 32.
        /// </summary>
        Administrator = 32,
        AppPool = 64,
        Application = 128,
        Certificates = 256,
        Configuration = 512,
        Create = 1024,
        Database = 2048,
        Declared = 4096,
        ExistingDirectory = 8192,
        FcgiExtensions = 16384,
        General = 32768,
        HarmfulDelete = 65536,
        IisApplication = 131072,
        Inherit = 262144,
        LocalProvider = 524288,
        Package = 1048576,
        ProviderOptionsHideIisOptions = 2097152,
        ReadOnly = 4194304,
        Server = 8388608,
        ServerSettings = 16777216,
        SmartTransform = 33554432,
        Support = 67108864,
        Web = 134217728,
        WebSiteOrChild = 268435456,
    }
}
