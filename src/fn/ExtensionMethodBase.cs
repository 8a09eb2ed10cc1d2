namespace fn
{
    /// <summary>
    /// A method that can be run on a sync object by name (getSystemInfo, getParameters ...).
    /// </summary>
    public abstract class ExtensionMethodBase
    {
        public abstract string Name { get; }

        /// <summary>
        /// The method's friendly name.
        /// </summary>
        public virtual string HelpText
        {
            get { return Name; }
        }

        public virtual string Description
        {
            get { return HelpText; }
        }

        public abstract object Invoke(fy.SyncItem item, params object[] args);
    }
}
