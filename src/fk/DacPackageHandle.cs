using System;
using System.IO;
using yx;

namespace fk
{
    /// <summary>
    /// A DacFx package loaded from a stream (DacPackage.Load), disposed with the handle.
    /// </summary>
    internal class DacPackageHandle : IDisposable
    {
        internal DacPackageHandle(Stream stream)
        {
            Package = EnvironmentInfo.CallStatic(EnvironmentInfo.DacPackageType, "Load", new object[] { stream });
        }

        internal object Package { get; private set; }

        public void Dispose()
        {
            IDisposable package = Package as IDisposable;
            if (package != null)
            {
                package.Dispose();
            }
        }
    }
}
