/*
 * A database provider with an empty key path. Its children are an empty sequence of script
 * providers, so walking it yields nothing beneath it.
 */
namespace Providers5 {
    using Deploy.DatabaseProviders;
    using Deployment.Session;
    using Providers4;

    internal class EmptyValueProvider : DatabaseProviderBase {
        public EmptyValueProvider(ProviderInfo providerInfo, DeploymentContext context)
            : base(providerInfo, context) {
        }

        protected override string KeyPath {
            get { return string.Empty; }
        }

        /// <summary>
        /// A database named by no path has no script.
        /// </summary>
        protected override System.Collections.Generic.IEnumerable<App.SqlScripts.SqlScriptProviderBase> GetActualChildObjects() {
            return new App.SqlScripts.SqlScriptProviderBase[0];
        }
    }
}
