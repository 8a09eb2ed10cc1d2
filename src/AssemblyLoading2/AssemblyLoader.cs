namespace AssemblyLoading2
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using Microsoft.Web.Deployment;
    using Deployment.Resources;

    internal static class AssemblyLoader
    {
        public static Assembly LoadAssembly(string assemblyString)
        {
            Assembly asm;
            try
            {
                asm = Assembly.Load(assemblyString);
            }
            catch (Exception e)
            {
                // Only load failures caused by the name or the image are wrapped with their
                // HRESULT. Other exceptions propagate as they are.
                if (e is ArgumentNullException || e is ArgumentException || e is FileNotFoundException || e is FileLoadException || e is BadImageFormatException)
                {
                    throw new DeploymentException(e, StringResources.FailedToLoadLibrary, assemblyString, Marshal.GetHRForException(e));
                }

                throw;
            }

            return asm;
        }

        public static void ValidateAssemblyName(string assemblyString)
        {
            try
            {
                // Reads only the assembly name from the file, so a bad path or image fails here
                // without loading the assembly.
                AssemblyName.GetAssemblyName(assemblyString);
            }
            catch (Exception e)
            {
                throw new DeploymentException(e, StringResources.FailedToLoadLibrary, assemblyString, Marshal.GetHRForException(e));
            }
        }


        public static Assembly LoadAssemblyFile(string assemblyPath)
        {
            Assembly assembly;
            try
            {
                assembly = Assembly.LoadFile(assemblyPath);
            }
            catch (Exception e)
            {
                // Every exception from LoadFile is wrapped, together with its HRESULT.
                throw new DeploymentException(e, StringResources.FailedToLoadLibrary, assemblyPath, Marshal.GetHRForException(e));
            }

            return assembly;
        }

        /// <summary>
        /// Get the type name without the assembly part when the type is in the executing assembly
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string GetAssemblyIdentity(Type type)
        {
            string typeName;
            // Types from this assembly are identified by their full name alone. Others need the
            // assembly-qualified name to resolve later.
            if (type.Assembly == _executingAssembly)
                typeName = type.FullName;
            else
                typeName = type.AssemblyQualifiedName;

            return typeName;
        }

        static Assembly _executingAssembly = Assembly.GetExecutingAssembly();
    }
}
