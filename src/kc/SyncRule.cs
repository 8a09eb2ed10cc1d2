/*
 * Abstract base for a sync rule. Each hook is virtual and does nothing by default, so a subclass
 * overrides only the callbacks it needs, and IsEnabled is the only member it must supply. The
 * default settings are priority 0.5, syncing on, deletes not skipped and an empty category.
 */
using System.Xml.XPath;
using Installers;
using SyncEngine;

namespace kc
{
    public abstract class SyncRule : WebExtensionInstaller
    {
        /// <summary>
        /// Plain stored flag that callers read and write through SyncedFlag; nothing in this class
        /// sets it.
        /// </summary>
        private bool synced;

        public abstract bool IsEnabled
        {
            get;
        }

        public virtual double Priority
        {
            get { return 0.5; }
        }

        public virtual bool ShouldSync
        {
            get { return true; }
        }

        public virtual bool SkipDelete
        {
            get { return false; }
        }

        public bool SyncedFlag
        {
            get { return synced; }
            set { synced = value; }
        }

        /// <summary>
        /// Receives the rule's configuration element and file path; the default ignores both.
        /// </summary>
        public virtual void Initialize(XPathNavigator navigator, string configPath)
        {
        }

        public virtual void PreSync(SyncContext syncContext)
        {
        }

        public virtual void PostSync(SyncContext syncContext)
        {
        }

        #region Update Callbacks

        /// <summary>
        /// The default keeps the comparison result computed for the two attributes, so the outcome
        /// is unchanged unless a subclass overrides this.
        /// </summary>
        public virtual int CompareAttribute(SyncContext syncContext, fy.SyncItem sourceObject, ml.ConfigAttribute sourceAttribute, fy.SyncItem destObject, ml.ConfigAttribute destAttribute, int attributeComparisonResult)
        {
            return attributeComparisonResult;
        }

        public virtual void SyncSource(SyncContext syncContext, fy.SyncItem sourceObject, ref bool noChildUpdate)
        {
        }

        public virtual void SyncDestination(SyncContext syncContext, fy.SyncItem destObject, ref bool noChildUpdate)
        {
        }

        /// <summary>
        /// Callbacks with ref parameters leave deltaDestObject and noChildUpdate unchanged by
        /// default, so a subclass must assign them to affect the caller.
        /// </summary>
        public virtual void Update(SyncContext syncContext, fy.SyncItem destObject, ref fy.SyncItem deltaDestObject, ref bool noChildUpdate)
        {
        }

        /// <summary>
        /// Here deltaDestObject is passed by value, so unlike Update and Add, an override cannot
        /// replace the caller's reference.
        /// </summary>
        public virtual void Delete(SyncContext syncContext, fy.SyncItem destObject, fy.SyncItem deltaDestObject, ref bool noChildUpdate)
        {
        }

        public virtual void AddChild(SyncContext syncContext, fy.SyncItem destObject, ref fy.SyncItem deltaDestObject, ref bool noChildUpdate)
        {
        }

        public virtual void Add(SyncContext syncContext, fy.SyncItem destObject, ref fy.SyncItem deltaDestObject, ref bool noChildUpdate)
        {
        }
        #endregion
        #region Property and Method
        public override string Category
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Protected, so only subclasses can construct a rule.
        /// </summary>
        protected SyncRule()
        {
        }
        #endregion
    }
}
