using System;

namespace Microsoft.Web.Deployment.DisposeHelper
{
    /// <summary>
    /// A disposable that holds nothing: the scope handed out where no scope is needed.
    /// </summary>
    internal sealed class DummyDispose : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
