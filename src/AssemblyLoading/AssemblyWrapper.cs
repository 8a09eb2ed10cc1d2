/*
 * Wraps a reflection Assembly behind the IAssemblyLoader interface. ReflectionOnlyLoadFrom loads a
 * file into the reflection-only context and returns a new wrapper holding it. GetName turns the
 * held assembly's name into a version provider.
 */
using System;
using System.Reflection;

namespace AssemblyLoading
{
    class AssemblyWrapper : global::Reflection.IAssemblyLoader
    {
        Assembly _assembly;
        public AssemblyWrapper()
        {

        }

        public AssemblyWrapper(Assembly assembly)
        {
            _assembly = assembly;
        }
        public global::Reflection.IAssemblyLoader ReflectionOnlyLoadFrom(string fileLocation)
        {
            return new AssemblyWrapper(Assembly.ReflectionOnlyLoadFrom(fileLocation));
        }

        public Contexts.IContextHolder GetName()
        {
            // The parameterless constructor leaves _assembly null, so GetName works only on a
            // wrapper built with an assembly, such as one returned by ReflectionOnlyLoadFrom, and
            // throws otherwise.
            if (_assembly != null)
            {
                return new Versioning.AssemblyVersionProvider(_assembly.GetName());
            }
            else
            {
                throw new Exception("_assembly is null");
            }
        }
    }
}
