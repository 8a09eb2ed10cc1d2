namespace Microsoft.Web.Deployment
{
    /// <summary>
    /// The entries of Deployment.Iis.IisComponentRegistry: the web server's components and the
    /// modules that need them.
    /// </summary>
    internal static class DependencyComponent
    {
        internal class ComponentInfo
        {
            private readonly string _name;
            private readonly string _installName;

            public ComponentInfo(string name, string installName)
            {
                _name = name;
                _installName = installName;
            }

            public string Name
            {
                get { return _name; }
            }

            /// <summary>
            /// A component with an install name is one the web server's setup installs.
            /// </summary>
            public bool WindowsInstallable()
            {
                return !string.IsNullOrEmpty(_installName);
            }

            /// <summary>
            /// The web server's setup records each installed component as a value of 1 under
            /// HKLM\SOFTWARE\Microsoft\InetStp\Components.
            /// </summary>
            public bool IsInstalled()
            {
                return sv.RegistryReader.ReadInt(Microsoft.Win32.Registry.LocalMachine, "SOFTWARE\\Microsoft\\InetStp\\Components", _installName) != 0;
            }
        }

        internal class ComponentMap
        {
            private readonly string _moduleName;
            private readonly string _componentName;
            private readonly int _index;

            public ComponentMap(string moduleName, string componentName, int index)
            {
                _moduleName = moduleName;
                _componentName = componentName;
                _index = index;
            }

            public string ModuleName
            {
                get { return _moduleName; }
            }

            public int Index
            {
                get { return _index; }
            }
        }
    }
}
