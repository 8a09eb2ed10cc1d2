using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Deployment.IniFiles
{
    /// <summary>
    /// The kernel32.dll profile calls IniFileReader reads an INI file through. Each returns the
    /// number of characters copied to the buffer, not counting the terminating null.
    /// </summary>
    internal static class NativeMethods
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        internal static extern uint GetPrivateProfileSectionNames(IntPtr returnBuffer, uint size, string fileName);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        internal static extern uint GetPrivateProfileSection(string sectionName, IntPtr returnBuffer, uint size, string fileName);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        internal static extern uint GetPrivateProfileString(string sectionName, string keyName, string defaultValue, StringBuilder returnedString, uint size, string fileName);
    }
}
