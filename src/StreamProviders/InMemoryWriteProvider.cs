/*
 * Each GetWriteStream call returns a new, empty MemoryStream. Dispose releases nothing itself and
 * only suppresses finalization.
 */
using System;

namespace StreamProviders
{
    internal class InMemoryWriteProvider : rz.WriteStreamProvider, IDisposable
    {
        public void Dispose()
        {
            System.GC.SuppressFinalize(this);
        }

        public System.IO.Stream GetWriteStream()
        {            
            return new System.IO.MemoryStream();
        }
    }
}
