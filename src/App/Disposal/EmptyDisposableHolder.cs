/*
 * Exposes one shared DisposeHelper.DummyDispose instance, created at type initialization, so every
 * caller receives the same IDisposable object.
 */
using System;

namespace App.Disposal
{
    internal static class EmptyDisposableHolder
    {
        private static IDisposable _emptyDisposable = new Microsoft.Web.Deployment.DisposeHelper.DummyDispose();

        public static IDisposable EmptyDisposable
        {
            get { return _emptyDisposable; }
        }
    }
}
