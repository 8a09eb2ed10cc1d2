namespace Deployment.Serializers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Versioning;
    using Deployment.Resources;
    using Values;
    using xe;
    using System.Reflection;

    /// <summary>
    /// Creates values from serialized data through one cached factory per type name.
    /// </summary>
    internal static class SerializerFactory
    {
        static object syncRoot = new object();
        private static Type[] _parameterTypes = new Type[] { typeof(byte[]) };
        private static Dictionary<string, ValueBase> _dacpParserFactoryCache = new Dictionary<string, ValueBase>(
            StringComparer.Ordinal);

        /// <summary>
        /// Keeps one factory per type name, created with a byte[] constructor and invoked on each
        /// call to produce the value.
        /// </summary>
        public static ValueBase GetOrCreateSerializer(string typeName, byte[] byteData)
        {
            ValueBase parserFactory;
            // The lock is not held while a factory is built, so two threads can both build one,
            // and only the first one added is kept.
            bool found;
            lock(syncRoot)
            {
                found = _dacpParserFactoryCache.TryGetValue(typeName, out parserFactory);
            }
            if (!found)
            {
                // Type.GetType returns null for a name it cannot resolve, which leads to a
                // NullReferenceException on the next line.
                Type t = Type.GetType(typeName);
                if (!t.IsSubclassOf(typeof(ValueBase)))
                {
                    throw new DeploymentBaseException(
                        StringResources.UnexpectedEntryType,
                        typeName);
                }
                ConstructorInfo ctorInfo = t.GetConstructor(_parameterTypes);
                object[] args = new object[] { byteData };
                // The data used for the first call also constructs the cached factory.
                parserFactory = (ValueBase)ctorInfo.Invoke(args);
                lock(syncRoot)
                {
                    if (!_dacpParserFactoryCache.ContainsKey(typeName))
                    {
                        _dacpParserFactoryCache.Add(typeName, parserFactory);
                    }
                }
            }

            return parserFactory.CreateInstance(byteData);
        }
    }
}
