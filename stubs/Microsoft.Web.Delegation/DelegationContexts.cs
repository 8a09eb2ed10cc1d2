// Stand-in for the web server's delegation library (not available here): the interfaces through
// which an authorized caller gets the context that runs work on a user's behalf.
using System;

namespace Microsoft.Web.Delegation
{
    public interface IDeploymentAuthorizationContext
    {
        IDeploymentDelegationContext GetDelegationContext();
    }

    public interface IDeploymentDelegationContext : IDisposable
    {
    }
}
