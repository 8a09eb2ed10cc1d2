using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using Deployment;
using Deployment.Resources;
using Deployment2;
using Keys;

namespace Microsoft.Web.Deployment
{
    /// <summary>
    /// The binders and the surrogate that Serialization.SerializationHelper uses to read back the
    /// Base-64 objects exchanged between the tool and the remote agent. The serializable classes
    /// record their assembly as DeployConstants.DeployAssemblyFullName; on reading, that name is
    /// forwarded to the assembly that runs now.
    /// </summary>
    internal static class Base64EncodingHelper
    {
        private static readonly string CurrentAssemblyName = typeof(Base64EncodingHelper).Assembly.FullName;

        /// <summary>
        /// The type the stream names, with the recorded deployment assembly (also inside generic
        /// arguments) replaced by the running one; null when it cannot be found.
        /// </summary>
        private static Type ResolveType(string assemblyName, string typeName)
        {
            if (IsDeploymentAssembly(assemblyName))
            {
                assemblyName = CurrentAssemblyName;
            }

            typeName = typeName.Replace(DeployConstants.DeployAssemblyFullName, CurrentAssemblyName);
            return Type.GetType(typeName + ", " + assemblyName, false);
        }

        private static bool IsDeploymentAssembly(string assemblyName)
        {
            return string.Equals(assemblyName, DeployConstants.DeployAssemblyFullName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Forwards the recorded deployment assembly to the running one. A type that cannot be
        /// found fails with NonSerializableMembers, which makes SerializationHelper retry with the
        /// exception surrogates.
        /// </summary>
        internal class TypeForwardingBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = ResolveType(assemblyName, typeName);
                if (type == null)
                {
                    throw new DeploymentErrorException(KeyCode.NonSerializableMembers, StringResources.TypeNotFoundInAssembly, typeName, assemblyName);
                }

                return type;
            }
        }

        /// <summary>
        /// For the retry: exceptions are read as IOException or Exception (the two types the
        /// surrogate is registered for), and so is a type that cannot be found.
        /// </summary>
        internal class ExceptionTypesSerializationBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = ResolveType(assemblyName, typeName);
                if (type == null)
                {
                    return typeof(Exception);
                }

                if (typeof(IOException).IsAssignableFrom(type))
                {
                    return typeof(IOException);
                }

                if (typeof(Exception).IsAssignableFrom(type))
                {
                    return typeof(Exception);
                }

                return type;
            }
        }

        /// <summary>
        /// Rebuilds an exception from the base exception's serialized members only, so members a
        /// derived exception added are left out.
        /// </summary>
        internal class ExceptionSerializationSurrogate : ISerializationSurrogate
        {
            public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
            {
                ((Exception)obj).GetObjectData(info, context);
            }

            public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
            {
                ConstructorInfo constructor = obj.GetType().GetConstructor(
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                    null,
                    new Type[] { typeof(SerializationInfo), typeof(StreamingContext) },
                    null);
                constructor.Invoke(obj, new object[] { info, context });
                return obj;
            }
        }
    }
}
