namespace dk
{
    /// <summary>
    /// What is known about one kind of sync object beyond its provider: its full path, a summary
    /// to show, and the friendly names of its attributes. Every member has a plain default.
    /// </summary>
    public abstract class ObjectResolver
    {
        /// <summary>
        /// The full path of the object in its store; by default its key.
        /// </summary>
        public virtual string GetAbsolutePath(fy.SyncItem item)
        {
            return item.KeyAttribute == null ? null : item.KeyAttribute.GetValue<string>();
        }

        public virtual string GetSummary(fy.SyncItem item)
        {
            return GetAbsolutePath(item);
        }

        public virtual string GetAttributeFriendlyName(string objectName, string attributeName)
        {
            return attributeName;
        }

        public virtual string GetAttributeDescription(string objectName, string attributeName)
        {
            return attributeName;
        }

        public virtual void GetFactoryInfo(fy.SyncItem item, out string factoryName, out string factoryUri)
        {
            factoryName = item.Name;
            factoryUri = null;
        }
    }
}
