using System;

namespace Microsoft.Web.Deployment
{
    internal static class DisposeHelper
    {
        /// <summary>
        /// A scope with nothing to undo: disposing it does nothing.
        /// </summary>
        internal class DummyDispose : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }
}
