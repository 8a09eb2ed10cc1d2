/*
 * Caches one delegation context per authorization context and disposes every cached delegation
 * context when the cache is disposed. A context is created on its first request by asking the
 * authorization context, and later requests with the same key get that same instance.
 */
using System.Collections.Generic;
using Microsoft.Web.Delegation;

namespace App.Delegation
{
    internal class DelegationContextCache : System.IDisposable
    {
        public IDeploymentDelegationContext GetDelegationContext(IDeploymentAuthorizationContext context)
        {
            IDeploymentDelegationContext delegationContext;
            // The dictionary was built without a custom comparer, so keys match by the
            // authorization context type's default equality.
            if (!m_authzToDelegationContextMap.TryGetValue(context, out delegationContext))
            {
                delegationContext = context.GetDelegationContext();
                m_authzToDelegationContextMap.Add(context, delegationContext);
            }

            return delegationContext;
        }

        public void Dispose()
        {
            foreach (IDeploymentDelegationContext delegationContext in m_authzToDelegationContextMap.Values)
            {
                delegationContext.Dispose();
            }
            // After clearing, a later GetDelegationContext call builds a new context instead of
            // returning one that was just disposed.
            m_authzToDelegationContextMap.Clear();
            System.GC.SuppressFinalize(this);
        }
        Dictionary<IDeploymentAuthorizationContext, IDeploymentDelegationContext> m_authzToDelegationContextMap = new Dictionary<IDeploymentAuthorizationContext, IDeploymentDelegationContext>();
    }
}
