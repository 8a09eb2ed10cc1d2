using System;
using System.Collections.Generic;

namespace Microsoft.Web.Deployment
{
    internal static class MetaKeyList
    {
        /// <summary>
        /// Orders the keys of App.Meta.MetaKeyEntryList by path, without regard to case, then by
        /// mode.
        /// </summary>
        internal class MetaKeyEntryComparer : IComparer<aas.MetaKeyEntry>
        {
            internal static readonly MetaKeyEntryComparer Instance = new MetaKeyEntryComparer();

            public int Compare(aas.MetaKeyEntry x, aas.MetaKeyEntry y)
            {
                int order = StringComparer.OrdinalIgnoreCase.Compare(x.Path, y.Path);
                return order != 0 ? order : x.Mode.CompareTo(y.Mode);
            }
        }
    }
}
