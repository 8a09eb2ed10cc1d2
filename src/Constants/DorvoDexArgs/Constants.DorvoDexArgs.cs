namespace Constants.DorvoDexArgs
{
    internal static class DorvoDexNames
    {
        /// <summary>
        /// The prefix ends with a dot, so a name appended directly forms a qualified name, e.g.
        /// "DorvoDex.iisApp".
        /// </summary>
        internal const string ProviderPrefix = "DorvoDex.";
        internal const string IisAppKind = "iisApp";
        internal const string ContentPathKey = "contentPath";
        internal const string ContentPathLibKey = "contentPathLib";
        internal const string FilePathKey = "filePath";
        internal const string DirPathKey = "dirPath";
        internal const string RegKeyName = "regKey";
        internal const string RegValueName = "regValue";
    }
}
