/*
 * Base for rules that fail a sync after it completes when the destination's minimum trace level
 * meets a condition each subclass defines in ShouldIFire. The rule is enabled only when built for
 * a sync-only provider. It reports the extension name, publisher id and version through
 * ProviderName, DisplayName and Description2.
 */
using System.Diagnostics;
using Microsoft.Web.Deployment;

namespace App.Rules
{
    abstract class TraceLevelRule : kc.SyncRule
    {
        private bool isSyncOnlyProvider;
        private string extensionName;
        private string extensionPublisherId;
        private string extensionVersion;

        protected abstract bool ShouldIFire(TraceLevel traceLevel);

        protected TraceLevelRule(bool isSyncOnlyProvider, string extensionName, string extensionPublisherId, string extensionVersion)
        {
            this.isSyncOnlyProvider = isSyncOnlyProvider;
            this.extensionName = extensionName;
            this.extensionPublisherId = extensionPublisherId;
            this.extensionVersion = extensionVersion;
        }

        public override double Priority
        {
            get { return 0.9; }
        }

        public override bool IsEnabled
        {
            get { return isSyncOnlyProvider; }
        }

        public override void PostSync(SyncEngine.SyncContext operationContext)
        {
            // The level comes from the destination object's context; when ShouldIFire accepts it,
            // DependencySyncFailure is thrown with this rule's provider name and that level.
            TraceLevel traceLevel = operationContext.DestinationObject.Context.MinimumTraceLevel;
            if (ShouldIFire(traceLevel))
            {
                throw new DeploymentException(Deployment.Resources.StringResources.DependencySyncFailure, this.ProviderName, traceLevel);
            }
        }

        public override string DisplayName
        {
            get { return this.extensionPublisherId; }
        }
        public override string Description2
        {
            get { return this.extensionVersion; }
        }

        public override string ProviderName
        {
            get { return this.extensionName; }
        }
    }
}
