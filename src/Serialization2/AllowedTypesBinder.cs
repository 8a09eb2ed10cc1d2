namespace Serialization2
{
    using System;
    using System.Collections.Generic;               // GenericEqualityComparer<T>
    using System.Collections.Specialized;           // StringDictionary
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters.Binary;
    using Microsoft.Web.Deployment;

    // Custom binder that limits the types the formatters may deserialize
    public class AllowedTypesBinder : SerializationBinder
    {
        private static readonly string _deploymentAssemblyName = Assembly.GetExecutingAssembly().FullName;

        /// <summary>
        /// Allows only a fixed set of types; every other type makes deserialization fail with an
        /// ArgumentException.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            // Own types must come from this assembly, the generic helper types from mscorlib.
            if ((string.Equals(assemblyName, _deploymentAssemblyName, StringComparison.Ordinal) &&
                (string.Equals(typeName, "Microsoft.Web.Deployment.FileNameAndReferenceNumber", StringComparison.Ordinal)
                || typeName.StartsWith("Microsoft.Web.Deployment.SynchronizedDictionary`2", StringComparison.Ordinal)))
                || (string.Equals(assemblyName, typeof(object).Assembly.FullName, StringComparison.Ordinal) &&
                (typeName.StartsWith("System.Collections.Generic.GenericEqualityComparer`1", StringComparison.Ordinal)
                || typeName.StartsWith("System.Collections.Generic.KeyValuePair`2", StringComparison.Ordinal))))
            {
                // The type is resolved with the assembly name the stream supplies; each of its
                // generic arguments must be a primitive type, a string or an allowed type itself.
                Type type = System.Type.GetType(typeName + ", " + assemblyName, true);
                foreach (Type argument in type.GetGenericArguments())
                {
                    if (!argument.IsPrimitive && argument != typeof(string))
                    {
                        BindToType(argument.Assembly.FullName, argument.FullName);
                    }
                }
                return type;
            }

            // Any other type must not be deserialized
            throw new ArgumentException("Unexpected type", "typeName");
        }
    }
}
