/*
 * Declares the advapi32 registry functions a key watcher needs to open a key under one of the
 * predefined roots, read its values, list its subkeys and ask to be signalled when it changes.
 * Each function returns a Win32 error code, zero on success, rather than throwing.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Execution;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;

namespace Microsoft.Web.Deployment.RegistryWatcher
{
    /// <summary>
    /// The advapi32.dll registry calls that RegistryKeyWatcher makes.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// Predefined root handles, passed as hKey to RegOpenKeyEx; they are never closed.
        /// </summary>
        internal static readonly UIntPtr HKEY_CLASSES_ROOT = new UIntPtr(0x80000000u);
        internal static readonly UIntPtr HKEY_CURRENT_USER = new UIntPtr(0x80000001u);
        internal static readonly UIntPtr HKEY_LOCAL_MACHINE = new UIntPtr(0x80000002u);
        internal static readonly UIntPtr HKEY_USERS = new UIntPtr(0x80000003u);
        internal static readonly UIntPtr HKEY_CURRENT_CONFIG = new UIntPtr(0x80000005u);

        internal const int KEY_QUERY_VALUE = 0x0001;
        internal const int KEY_ENUMERATE_SUB_KEYS = 0x0008;
        internal const int KEY_NOTIFY = 0x0010;
        /// <summary>
        /// Added to samDesired to pick the 64-bit or 32-bit view of the registry, whatever the
        /// bitness of the calling process.
        /// </summary>
        internal const int KEY_WOW64_64KEY = 0x0100;
        internal const int KEY_WOW64_32KEY = 0x0200;
        internal const int KEY_READ = 0x20019;

        /// <summary>
        /// The opened key comes back as a SafeRegistryHandle, so disposing it closes the key.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, EntryPoint = "RegOpenKeyExW")]
        internal static extern int RegOpenKeyEx(UIntPtr hKey, string subKey, int options, int samDesired, out SafeRegistryHandle result);

        /// <summary>
        /// Called with a zero data pointer, it only reports the value's type and byte size in
        /// dataSize, so a buffer of that size can be passed on a second call.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, EntryPoint = "RegQueryValueExW")]
        internal static extern int RegQueryValueEx(SafeRegistryHandle hKey, string valueName, int reserved, ref RegistryValueKind type, IntPtr data, ref int dataSize);

        /// <summary>
        /// nameSize goes in as the builder's capacity in characters and comes back as the name's
        /// length; walking index up from zero lists subkeys until a nonzero code ends the list.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, EntryPoint = "RegEnumKeyExW")]
        internal static extern int RegEnumKeyEx(SafeRegistryHandle hKey, uint index, StringBuilder name, ref uint nameSize, IntPtr reserved, IntPtr className, IntPtr classNameSize, ref long lastWriteTime);

        /// <summary>
        /// When asynchronous is true it returns at once and hEvent is signalled on the next
        /// matching change; each call arms one notification, so it must be called again after each
        /// signal.
        /// </summary>
        [DllImport("advapi32.dll")]
        internal static extern int RegNotifyChangeKeyValue(SafeRegistryHandle hKey, bool watchSubtree, ExecutionFlags notifyFilter, SafeWaitHandle hEvent, bool asynchronous);
    }
}
