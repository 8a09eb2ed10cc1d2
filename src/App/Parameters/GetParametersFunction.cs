/*
 * Registers the getParameters operation. Given a sync item, it returns a navigator over the item's
 * parameters and ignores any extra arguments. When the item has no declared parameters, it throws
 * a DeploymentException naming the item.
 */
using Deployment.Resources;
using fn;
using fy;
using zz;
using DeploymentException = Microsoft.Web.Deployment.DeploymentException;

namespace App.Parameters
{
    [Operation]
    internal class GetParametersFunction : ExtensionMethodBase
    {
        public override string Name
        {
            get { return "getParameters"; }
        }

        public override object Invoke(SyncItem item, params object[] args)
        {
            // Checked first, so Parameters is only read when the item reports that it has some.
            if (!item.HasParameters)
            {
                throw new DeploymentException(StringResources.NoDeclaredParameters, new object[] { item.Name });
            }
            return item.Parameters.CreateNavigator();
        }

        public override string Description
        {
            get { return StringResources.GetParametersMethodDescription; }
        }

        public override string HelpText
        {
            get { return StringResources.MethodFriendlyNameGetParameters; }
        }
    }
}
