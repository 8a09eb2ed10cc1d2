using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using Execution;
using Delegates.Actions;

namespace RegistryWatch
{
    using NativeMethods = Microsoft.Web.Deployment.RegistryWatcher.NativeMethods;

    /// <summary>
    /// A class that watches a registry key for changes
    /// </summary>
    internal class RegistryKeyWatcher : IDisposable
    {
        #region Instance variables

        private RegistryHive _rootRegistryKey;
        private string _keyToWatch;
        private bool _watchSubTree;
        private ExecutionFlags _filter;
        private ChangeHandler _changeCallback;
        private Thread pollThread;
        private SafeRegistryHandle watchKey;

        // Use this to signal the Dispose
        private AutoResetEvent stopEvent;

        // Use this to signal the registry has changed
        private AutoResetEvent changeEvent;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RegistryKeyWatcher"/> class.
        /// </summary>
        /// <param name="rootRegistryKey">Specifies the registry hive, such as: Microsoft.Win32.Registry.CurrentUser</param>
        /// <param name="keyToWatch">Key should not start with the '\' char.</param>
        public RegistryKeyWatcher(RegistryHive rootRegistryKey, string keyToWatch)
            : this(rootRegistryKey, keyToWatch, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RegistryKeyWatcher"/> class.
        /// </summary>
        /// <param name="rootRegistryKey">The registry hive, such as: Microsoft.Win32.Registry.CurrentUser</param>
        /// <param name="keyToWatch">Key should not start with the '\' char.</param>
        /// <param name="watchSubTree">
        /// Pass true to watch the current registry subkeys for changes.
        /// </param>
        public RegistryKeyWatcher(RegistryHive rootRegistryKey, string keyToWatch, bool watchSubTree)
            : this(rootRegistryKey, keyToWatch, watchSubTree, ExecutionFlags.LastSet | ExecutionFlags.Name)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RegistryKeyWatcher"/> class.
        /// </summary>
        /// <param name="rootRegistryKey">Registry hive, such as: Microsoft.Win32.Registry.CurrentUser</param>
        /// <param name="keyToWatch">Key should not start with the '\' char.</param>
        /// <param name="watchSubTree">
        /// Pass true to watch the current registry subkeys for changes.
        /// </param>
        /// <param name="filter">
        /// A filter flag controlling the kinds of changes that will raise events.
        /// <list>
        /// <listheader><b>Flags</b></listheader>
        /// <item>
        /// <term>Attributes</term>
        /// <definition>Indicates a change to an attribute of a key.</definition>
        /// </item>
        /// <item>
        /// <term>LastSet</term>
        /// <definition>Indicates a change to the data associated with a value in a key. Reports changes in the key’s last write time attributes.</definition>
        /// </item>
        /// <item>
        /// <term>Name</term>
        /// <definition>Indicates any renaming, creation, or deletion of a key.</definition>
        /// </item>
        /// <item>
        /// <term>Security</term>
        /// <definition>Indicates a change to the access control of a key.</definition>
        /// </item>
        /// </list>
        /// </param>
        public RegistryKeyWatcher(RegistryHive rootRegistryKey, string keyToWatch, bool watchSubTree, ExecutionFlags filter)
        {
            // The constructor only records settings; no key is opened and no thread starts until
            // StartWatching is called.
            Hive = rootRegistryKey;
            SubKeyPath = keyToWatch;
            WatchSubtree = watchSubTree;
            NotifyFilter = filter;
        }
        #endregion

        #region Read from registry
        /// <summary>
        /// Reads a string value under HKEY_LOCAL_MACHINE from the 32-bit registry view, returning
        /// null when the value is absent, empty or not REG_SZ.
        /// </summary>
        public static string ReadValue32(string keyToWatch, string key)
        {
            return ReadValue(keyToWatch, key, NativeMethods.KEY_QUERY_VALUE | NativeMethods.KEY_READ | NativeMethods.KEY_WOW64_32KEY);
        }

        /// <summary>
        /// Same as ReadValue32 but forces the 64-bit registry view, so a 32-bit process can see
        /// keys that redirection would otherwise hide.
        /// </summary>
        public static string ReadValue64(string keyToWatch, string key)
        {
            return ReadValue(keyToWatch, key, NativeMethods.KEY_QUERY_VALUE | NativeMethods.KEY_READ | NativeMethods.KEY_WOW64_64KEY);
        }

        /// <summary>
        /// Returns an empty string when the key cannot be opened, but null when the value is
        /// missing, has zero length, fails to read or is not a plain string.
        /// </summary>
        private static string ReadValue(string keyToWatch, string key, int view)
        {
            string value = String.Empty;
            SafeRegistryHandle watchKey = null;
            IntPtr pBuff = IntPtr.Zero;

            try
            {
                if ((NativeMethods.RegOpenKeyEx(NativeMethods.HKEY_LOCAL_MACHINE, keyToWatch, 0, view, out watchKey) == 0) && (!watchKey.IsInvalid))
                {
                    int bufferSize = 0;
                    RegistryValueKind type = 0;

                    // obtain the length of string data
                    NativeMethods.RegQueryValueEx(watchKey, key, 0, ref type, IntPtr.Zero, ref bufferSize);
                    if (bufferSize == 0)
                    {
                        return null;
                    }

                    // allocate a buffer of the correct size
                    pBuff = Marshal.AllocHGlobal(bufferSize);

                    // now read the string data
                    int queryVal = NativeMethods.RegQueryValueEx(watchKey, key, 0, ref type, pBuff, ref bufferSize);
                    if (queryVal != 0)
                    {
                        return null;
                    }

                    // verify the registry type is correct
                    if (type != RegistryValueKind.String)
                    {
                        return null;
                    }

                    // The read relies on the stored data ending in a null character to find the
                    // end of the string.
                    value = Marshal.PtrToStringUni(pBuff);
                }
            }
            finally
            {
                // deallocate the stuff we allocated
                if (pBuff != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pBuff);
                }
                if (watchKey != null)
                {
                    watchKey.Dispose();
                    watchKey = null;
                }
            }

            return value;
        }
        #endregion

        #region Read loop from registry

        /// <summary>
        /// Lists subkey names under HKEY_LOCAL_MACHINE in the 32-bit view; an empty list means no
        /// subkeys or no key.
        /// </summary>
        public static List<string> ListSubKeys32(string keyToWatch)
        {
            return ReadSubKeys(keyToWatch, NativeMethods.KEY_QUERY_VALUE | NativeMethods.KEY_READ | NativeMethods.KEY_WOW64_32KEY | NativeMethods.KEY_ENUMERATE_SUB_KEYS);
        }

        public static List<string> ListSubKeys64(string keyToWatch)
        {
            return ReadSubKeys(keyToWatch, NativeMethods.KEY_QUERY_VALUE | NativeMethods.KEY_READ | NativeMethods.KEY_WOW64_64KEY | NativeMethods.KEY_ENUMERATE_SUB_KEYS);
        }

        /// <summary>
        /// Enumerates subkeys by index until RegEnumKeyEx returns nonzero, which ends the list at
        /// the first failure as well as at the normal end.
        /// </summary>
        private static List<string> ReadSubKeys(string keyToWatch, int view)
        {
            SafeRegistryHandle watchKey = null;
            int result = 0;
            List<string> subkeys = new List<string>();

            try
            {
                result = NativeMethods.RegOpenKeyEx(NativeMethods.HKEY_LOCAL_MACHINE, keyToWatch, 0, view, out watchKey);

                // A failed open leaves result nonzero, so the loop below never runs and an empty
                // list is returned.
                if (!watchKey.IsInvalid)
                {
                    uint index = 0;
                    long lpftLastWriteTime = 0;
                    UInt32 sizeLimit = 1024;
                    StringBuilder sb = new StringBuilder((int)sizeLimit);


                    while (result == 0)
                    {
                        // RegEnumKeyEx overwrites sizeLimit with the name length, so it must be
                        // reset to the buffer capacity before each call.
                        sizeLimit = 1024;
                        sb.Length = 0;
                        result = NativeMethods.RegEnumKeyEx(watchKey, index++, sb, ref sizeLimit, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, ref lpftLastWriteTime);

                        if (result == 0)
                        {
                            subkeys.Add(sb.ToString());
                        }
                    }

                }
            }
            finally
            {
                if (watchKey != null)
                {
                    watchKey.Dispose();
                    watchKey = null;
                }
            }

            return subkeys;
        }
        #endregion

        #region Properties

        /// <summary>
        /// The registry hive, such as: Microsoft.Win32.Registry.CurrentUser
        /// </summary>
        public RegistryHive Hive
        {
            get { return _rootRegistryKey; }
            private set { _rootRegistryKey = value; }
        }
        
        /// <summary>
        /// Key should not start with the '\' char.
        /// </summary>
        public string SubKeyPath
        {
            get { return _keyToWatch; }
            private set { _keyToWatch = value; }
        }
        
        /// <summary>
        /// Pass true to watch the current registry subkeys for changes.
        /// </summary>
        public bool WatchSubtree
        {
            get { return _watchSubTree; }
            private set { _watchSubTree = value; }
        }

        /// <summary>
        /// A filter flag controlling the kinds of changes that will raise events.
        /// <list>
        /// <listheader><b>Flags</b></listheader>
        /// <item>
        /// <term>Attributes</term>
        /// <definition>Indicates a change to an attribute of a key.</definition>
        /// </item>
        /// <item>
        /// <term>LastSet</term>
        /// <definition>Indicates a change to the data associated with a value in a key. Reports changes in the key’s last write time attributes.</definition>
        /// </item>
        /// <item>
        /// <term>Name</term>
        /// <definition>Indicates any renaming, creation, or deletion of a key.</definition>
        /// </item>
        /// <item>
        /// <term>Security</term>
        /// <definition>Indicates a change to the access control of a key.</definition>
        /// </item>
        /// </list>
        /// </summary>
        public ExecutionFlags NotifyFilter
        {
            get { return _filter; }
            private set { _filter = value; }
        }

        /// <summary>
        /// Called when the watched registry key has changed.
        /// </summary>
        public ChangeHandler ChangeCallback
        {
            get { return _changeCallback; }
            set { _changeCallback = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Disposing stops the polling thread and releases the key and both events.
        /// </summary>
        public void Dispose()
        {
            StopWatching();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Stops watching the registry key.
        /// </summary>
        /// <remarks>
        /// Only needs to be called if StartWatching has been called.
        /// </remarks>
        public void StopWatching()
        {
            if (pollThread != null)
            {
                // The thread must be signalled and joined before the handles are disposed, or it
                // could wait on a disposed event.
                stopEvent.Set();
                pollThread.Join();
                pollThread = null;

                if (watchKey != null)
                {
                    watchKey.Dispose();
                    watchKey = null;
                }
                if (stopEvent != null)
                {
                    stopEvent.Dispose();
                    stopEvent = null;
                }
                if (changeEvent != null)
                {
                    changeEvent.Dispose();
                    changeEvent = null;
                }
            }
        }

        /// <summary>
        /// Starts monitoring the value for changes
        /// </summary>
        public void StartWatching()
        {
            int err = 0;

            // Get the key
            switch (Hive)
            {
                case RegistryHive.ClassesRoot:
                    err = NativeMethods.RegOpenKeyEx(NativeMethods.HKEY_CLASSES_ROOT, SubKeyPath, 0, NativeMethods.KEY_NOTIFY | NativeMethods.KEY_READ, out watchKey);
                    break;
                case RegistryHive.CurrentUser:
                    err = NativeMethods.RegOpenKeyEx(NativeMethods.HKEY_CURRENT_USER, SubKeyPath, 0, NativeMethods.KEY_NOTIFY | NativeMethods.KEY_READ, out watchKey);
                    break;
                case RegistryHive.LocalMachine:
                    err = NativeMethods.RegOpenKeyEx(NativeMethods.HKEY_LOCAL_MACHINE, SubKeyPath, 0, NativeMethods.KEY_NOTIFY | NativeMethods.KEY_READ, out watchKey);
                    break;
                case RegistryHive.Users:
                    err = NativeMethods.RegOpenKeyEx(NativeMethods.HKEY_USERS, SubKeyPath, 0, NativeMethods.KEY_NOTIFY | NativeMethods.KEY_READ, out watchKey);
                    break;
                case RegistryHive.PerformanceData:
                    break;
                case RegistryHive.CurrentConfig:
                    err = NativeMethods.RegOpenKeyEx(NativeMethods.HKEY_CURRENT_CONFIG, SubKeyPath, 0, NativeMethods.KEY_NOTIFY | NativeMethods.KEY_READ, out watchKey);
                    break;
            }

            // A missing key (error 2) starts no thread and raises no error, so the callback never
            // fires until StartWatching is called again.
            if (err == 0 && !watchKey.IsInvalid)
            {
                // Setup the change and stop events
                changeEvent = new AutoResetEvent(false);
                stopEvent = new AutoResetEvent(false);

                // Create and start the polling thread
                pollThread = new Thread(DoPollRegistry);
                // A background thread does not keep the process alive if StopWatching is never
                // called.
                pollThread.IsBackground = true;
                pollThread.Start();
            }
            else if (err != 2)
            {     // A 2 is key not found error - This happens because we haven't created the key yet
                throw new System.ComponentModel.Win32Exception(err);
            }

        }

        /// <summary>
        /// Call the <see cref="NativeMethods.RegNotifyChangeKeyValue"/> method
        /// to detect changes to the registry value.  When the 
        /// <see cref="NativeMethods.RegNotifyChangeKeyValue"/> call returns, 
        /// we know the registry has changed and we invoke the change callback.
        /// </summary>
        private void DoPollRegistry()
        {

            // The notification is one-shot, so it is registered again on each pass; the loop ends
            // when registration fails or the stop event fires.
            while (NativeMethods.RegNotifyChangeKeyValue(watchKey, WatchSubtree, NotifyFilter, changeEvent.SafeWaitHandle, true) == 0)
            {
                // WaitAny returns the lowest signalled index, so a stop signalled together with a
                // change wins.
                if (WaitHandle.WaitAny(new WaitHandle[] { stopEvent, changeEvent }) == 0)
                {
                    // The stop event was signaled
                    break;
                }
                else
                {
                    // The callback is copied first so that clearing ChangeCallback on another
                    // thread cannot null it between the check and the call.
                    ChangeHandler callback = ChangeCallback;
                    if (callback != null)
                    {
                        // The callback runs on the polling thread; the next change is not
                        // registered until it returns.
                        callback();
                    }
                }
            }
        }
        #endregion
    }
}
