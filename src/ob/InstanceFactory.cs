using System;
using System.Reflection;

namespace ob
{
    /// <summary>
    /// Makes the extension types the engine finds by attribute or by name (rules, links, skip
    /// directives, object resolvers), with their non-public constructors too.
    /// </summary>
    internal static class InstanceFactory
    {
        internal static bool HasAttribute<T>(Type type) where T : Attribute
        {
            return type.GetCustomAttributes(typeof(T), false).Length > 0;
        }

        internal static T CreateFromType<T>(Type type)
        {
            return CreateInstance<T>(type, new object[0]);
        }

        /// <summary>
        /// Finds the type by its name, in this assembly first, then as an assembly-qualified name.
        /// </summary>
        internal static T CreateFromTypeName<T>(string typeName, params object[] args)
        {
            Type type = typeof(InstanceFactory).Assembly.GetType(typeName, false) ?? Type.GetType(typeName, true);
            return CreateInstance<T>(type, args);
        }

        internal static T CreateInstance<T>(Type type, object[] args)
        {
            return (T)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
        }

        internal static Type ResolveType(Assembly assembly, string typeName)
        {
            return assembly.GetType(typeName, true);
        }
    }
}
