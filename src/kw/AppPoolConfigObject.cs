/*
 * Maps one application pool in the applicationHost applicationPools section to a synced object.
 * Reads and updates find the pool by name through IisPathResolver, adds create a new add element,
 * and every change registers the configuration host with the connection state. What-if runs change
 * nothing.
 */
using Deployment.Session;
using IisPaths;
using Interop.MetadataAccess;
using Providers4;

namespace kw
{
    /// <summary>
    /// An application pool of the web server's configuration as a synced object (appPoolConfig),
    /// keyed by its name (the path; unnamed, the factory's example pool): its attributes are the
    /// pool's, those its schema defines and those the file sets. Added, it adds the pool with the
    /// source's attributes; updated, it sets them; deleted, it removes the pool.
    /// </summary>
    internal class AppPoolConfigObject : acp.ProviderBase
    {
        private const string PoolsSection = "system.applicationHost/applicationPools";

        internal AppPoolConfigObject(ProviderInfo info, DeploymentContext context)
            : base(info, context)
        {
        }

        public override string ProviderName
        {
            get { return "appPoolConfig"; }
        }

        private string PoolName
        {
            // An unnamed provider falls back to the application's site name as the pool's name.
            get { return string.IsNullOrEmpty(Info.Name) ? Info.Application.SiteName : Info.Name; }
        }

        private fz.ConfigurationHost Host
        {
            // Fetched from the context on every access rather than kept in a field.
            get { return fz.ConfigurationHost.GetInstance(Context); }
        }

        private Elements2.IElementCollection Pools
        {
            // The pools collection of the section read at the applicationHost path.
            get { return Host.AdminManager.GetAdminSection(PoolsSection, AppHostAdmin.AdminManager.AppHostPath).OwnerNode; }
        }

        public override nb.AttributeData CreateKeyAttributeData()
        {
            // The pool's name is the key attribute, so it is compared as the object's identity.
            return new nb.AttributeData("name", PoolName, pe.AttributeKind.Key);
        }

        public override void GetAttributes(aab.AttributeWriter writer)
        {
            Interop.PropertyBag.IPropertyBag properties = IisPathResolver.GetAppPoolElement(Host.AdminManager, PoolName).Properties;
            for (int i = 0; i < properties.Count; i++)
            {
                ComMetadata.IComMetadata property = properties[i];
                // The name is left out here because it is already the key attribute.
                if (property.Name != "name")
                {
                    writer.Add(new nb.AttributeData(property.Name, property.Kind));
                }
            }
        }

        public override void Add(fy.SyncItem source, bool whatIf)
        {
            if (!whatIf)
            {
                // The name is set first, then the other attributes, and only then is the element
                // put into the collection.
                ConfigurationElement2 pool = Pools.CreateNewElement("add");
                pool.GetPropertyByName("name").Value = PoolName;
                SetAttributes(pool, source);
                Pools.AddElement(pool, -1);
            }
        }

        /// <summary>
        /// Needs the pool to exist already; it is looked up by name rather than created.
        /// </summary>
        public override void Update(fy.SyncItem source, bool whatIf)
        {
            if (!whatIf)
            {
                SetAttributes(IisPathResolver.GetAppPoolElement(Host.AdminManager, PoolName), source);
            }
        }

        public override void Delete(bool whatIf)
        {
            Elements2.IElementCollection pools = Pools;
            // Checking whatIf in the loop condition means a what-if run never looks at any pool.
            for (int i = 0; i < pools.Count && !whatIf; i++)
            {
                // Names are compared without case, and only the first match is removed; when none
                // matches nothing happens and the host is not registered.
                if (string.Equals(IisPathResolver.GetPropertyValue(pools[i], "name"), PoolName, System.StringComparison.OrdinalIgnoreCase))
                {
                    pools.DeleteElement(i);
                    Context.ConnectionState.Add(Host);
                    return;
                }
            }
        }

        private void SetAttributes(ConfigurationElement2 pool, fy.SyncItem source)
        {
            foreach (ml.ConfigAttribute attribute in source.Attributes)
            {
                // The key attribute is skipped so the pool's name is never overwritten.
                if (attribute.Name != source.KeyAttribute.Name)
                {
                    pool.GetPropertyByName(attribute.Name).Value = attribute.GetValue<string>();
                }
            }
            // Registered on every call, so Add and Update both leave the host in the connection
            // state.
            Context.ConnectionState.Add(Host);
        }
    }
}
