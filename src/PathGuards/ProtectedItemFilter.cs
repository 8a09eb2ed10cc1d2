/*
 * Base for sync rules that block deleting protected items. A subclass supplies Contains. While the
 * sync is deleting, PreSync checks the destination object, and SyncSource and SyncDestination
 * check the item passed in, each throwing a DeploymentException that names the item and this rule.
 * The rule is enabled only when constructed with propagateChanges true. Its name, display name and
 * description are the constructor's strings, returned as they are.
 */
namespace PathGuards
{
    using SyncEngine;

    internal abstract class ProtectedItemFilter : kc.SyncRule
    {
        private bool _propagateChanges;
        private string _name;
        private string _summaryResourceKey;
        private string _descriptionResourceKey;
        /// <summary>
        /// Used as the exception's message format, with the item name and ProviderName as its two
        /// arguments.
        /// </summary>
        private string _errorMessageResourceKey;

        /// <summary>
        /// Returns true if that passed value matches some filter logic, false otherwise
        /// </summary>
        /// <param name="value">string to check</param>
        /// <returns>result of the check</returns>
        internal abstract bool Contains(string value);

        protected ProtectedItemFilter(bool propagateChanges, string name, string summaryResourceKey, string descriptionResourceKey, string errorMessageResourceKey)
        {
            this._propagateChanges = propagateChanges;
            this._name = name;
            this._summaryResourceKey = summaryResourceKey;
            this._descriptionResourceKey = descriptionResourceKey;
            this._errorMessageResourceKey = errorMessageResourceKey;
        }

        public override bool IsEnabled
        {
            get
            {
                return this._propagateChanges;
            }
        }

        public override void PreSync(SyncContext syncContext)
        {
            // Syncs that are not deleting pass untouched, and only the name is tested against
            // Contains.
            if (syncContext.IsDeleting && Contains(syncContext.DestinationObject.Name))
            {
                throw new Microsoft.Web.Deployment.DeploymentException(_errorMessageResourceKey, new object[] { syncContext.DestinationObject.Name, ProviderName });
            }
        }

        public override void SyncSource(SyncContext context, fy.SyncItem syncObject, ref bool cancel)
        {
            if (context.IsDeleting && Contains(syncObject.Name))
            {
                throw new Microsoft.Web.Deployment.DeploymentException(_errorMessageResourceKey, new object[] { syncObject.Name, ProviderName });
            }
        }

        public override void SyncDestination(SyncContext context, fy.SyncItem syncObject, ref bool cancel)
        {
            if (context.IsDeleting && Contains(syncObject.Name))
            {
                throw new Microsoft.Web.Deployment.DeploymentException(_errorMessageResourceKey, new object[] { syncObject.Name, ProviderName });
            }
        }

        public override string ProviderName
        {
            get
            {
                return this._name;
            }
        }

        /// <summary>
        /// Returns the stored string itself, with no resource lookup.
        /// </summary>
        public override string DisplayName
        {
            get { return this._summaryResourceKey; }
        }

        public override string Description2
        {
            get { return this._descriptionResourceKey; }
        }
    }
}
