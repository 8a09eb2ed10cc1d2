using System;
using System.Runtime.InteropServices;
using System.Text;
using Fusion;

namespace App.Assemblies
{
    internal class AssemblyEnumerator : IDisposable
    {
        private string _assemblyName;
        private IAssemblyEnum _enumerator;
        private Interop.AssemblyCache.IAssemblyName _currentName;

        internal AssemblyEnumerator(string assemblyName)
        {
            _assemblyName = assemblyName;
            // A negative HRESULT from either native call, or a null enumerator, becomes the
            // matching managed exception.
            int result = FusionNativeMethods.CreateAssemblyNameObject(out _currentName, _assemblyName, Model.FrameModes.AssemblyNameFlags.On, IntPtr.Zero);
            if (result >= 0)
            {
                result = FusionNativeMethods.CreateAssemblyEnum(out _enumerator, IntPtr.Zero, _currentName, Model.BitFlags.IFusionContext.Secondary, IntPtr.Zero);
            }
            if (result < 0 || _enumerator == null)
            {
                throw Marshal.GetExceptionForHR(result);
            }
        }

        internal bool AdvanceAssembly()
        {
            // Any failure or a null name ends the enumeration; there is no distinction between the
            // end of the list and an error.
            if (_enumerator.GetNextAssembly(IntPtr.Zero, out _currentName, 0) < 0 || _currentName == null)
            {
                return false;
            }
            return true;
        }

        internal string DisplayName
        {
            get
            {
                // Display name buffer of 1024 characters; size is passed by reference for the
                // native call.
                StringBuilder builder = new StringBuilder(1024);
                int size = 1024;
                int result = _currentName.GetDisplayName(builder, ref size, 167);
                if (result < 0)
                {
                    throw Marshal.GetExceptionForHR(result);
                }
                return builder.ToString();
            }
        }

        internal Interop.AssemblyCache.IAssemblyName CurrentName
        {
            get { return _currentName; }
        }

        /// <summary>
        /// Fields are cleared before release so a second Dispose releases nothing twice.
        /// </summary>
        public void Dispose()
        {
            Interop.AssemblyCache.IAssemblyName currentName = _currentName;
            if (currentName != null)
            {
                _currentName = null;
                aag.ComObjects.Release(currentName);
            }
            IAssemblyEnum enumerator = _enumerator;
            if (enumerator != null)
            {
                _enumerator = null;
                aag.ComObjects.Release(enumerator);
            }
        }
    }
}
