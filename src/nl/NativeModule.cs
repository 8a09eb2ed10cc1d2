namespace nl
{
    /// <summary>
    /// An entry of a modules or handlers section that names a native module: the entry's name and
    /// the global module it uses.
    /// </summary>
    internal class NativeModule
    {
        public NativeModule(string name, string lookUpName)
        {
            Name = name;
            LookUpName = lookUpName;
        }

        public string Name { get; private set; }

        public string LookUpName { get; private set; }
    }
}
