using System.Runtime.InteropServices;

namespace aag
{
    /// <summary>
    /// Releases the COM objects the configuration code holds; a managed object (the
    /// configuration stand-in's) has nothing to release.
    /// </summary>
    internal static class ComObjects
    {
        public static void Release(object o)
        {
            if (o != null && Marshal.IsComObject(o))
            {
                Marshal.ReleaseComObject(o);
            }
        }
    }
}
