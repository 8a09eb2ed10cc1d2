using System;
using System.Collections;
using System.Collections.Generic;

namespace dk
{
    /// <summary>
    /// The object resolvers of a package, by the object kind they describe. A package's manifest
    /// names each one's type in a root attribute, so the kinds read back from it resolve their
    /// paths as they did where they were written.
    /// </summary>
    public class ObjectResolverCollection : IEnumerable<KeyValuePair<string, ObjectResolver>>
    {
        private readonly Dictionary<string, ObjectResolver> _resolvers = new Dictionary<string, ObjectResolver>(StringComparer.OrdinalIgnoreCase);

        public void Add(string kind, ObjectResolver resolver)
        {
            _resolvers[kind] = resolver;
        }

        /// <summary>
        /// Adds the resolver of a manifest object and those of its children.
        /// </summary>
        internal void Add(dd.IManifestObject manifestObject)
        {
            if (manifestObject.Resolver != null)
            {
                Add(manifestObject.TypeName, manifestObject.Resolver);
            }
            foreach (dd.IManifestObject child in manifestObject.Children)
            {
                Add(child);
            }
        }

        /// <summary>
        /// Adds the resolver whose type the identity names; a type this program lacks is left out.
        /// </summary>
        public void AddResolver(string kind, string typeIdentity)
        {
            Type type = Type.GetType(typeIdentity, false);
            if (type != null && typeof(ObjectResolver).IsAssignableFrom(type))
            {
                _resolvers[kind] = (ObjectResolver)Activator.CreateInstance(type, true);
            }
        }

        /// <summary>
        /// The resolver of the kind, or null when none is known.
        /// </summary>
        public ObjectResolver GetChildResolver(string kind)
        {
            ObjectResolver resolver;
            _resolvers.TryGetValue(kind, out resolver);
            return resolver;
        }

        /// <summary>
        /// Records the resolver of the item's kind, when its provider has one.
        /// </summary>
        public void UpdateResolver(fy.SyncItem item)
        {
            ObjectResolver resolver = item.Provider.GetObjectResolver();
            if (resolver != null)
            {
                _resolvers[item.Name] = resolver;
            }
        }

        public IEnumerator<KeyValuePair<string, ObjectResolver>> GetEnumerator()
        {
            return _resolvers.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
