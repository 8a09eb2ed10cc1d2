/*
 * ReflectionOnlyLoadFrom returns another loader, whose GetName yields an IContextHolder.
 */
namespace Reflection {
    internal interface IAssemblyLoader {
        IAssemblyLoader ReflectionOnlyLoadFrom(string assemblyFile);
        Contexts.IContextHolder GetName();
    }
}
