namespace Microsoft.Web.Deployment
{
    /// <summary>
    /// The entries of IisMetadata.MetaPropertyRegistry: a metabase property's name and whether it
    /// is deleted on an IIS 6 destination and through the metabase compatibility layer.
    /// </summary>
    internal static class MetaPropertyNameTable
    {
        internal enum DeletionDirective
        {
            None,
            IIS6AndAboMapper
        }

        internal class MetaPropertyInfo
        {
            private readonly string _name;
            private readonly DeletionDirective _directive;

            public MetaPropertyInfo(string name) : this(name, DeletionDirective.None)
            {
            }

            public MetaPropertyInfo(string name, DeletionDirective directive)
            {
                _name = name;
                _directive = directive;
            }

            public string Name
            {
                get { return _name; }
            }

            public bool DeleteForIIS6
            {
                get { return _directive == DeletionDirective.IIS6AndAboMapper; }
            }

            public bool DeleteForAboMapper
            {
                get { return _directive == DeletionDirective.IIS6AndAboMapper; }
            }
        }
    }
}
