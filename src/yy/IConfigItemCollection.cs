using System.Collections.Generic;

namespace yy
{
    /// <summary>
    /// A collection of configuration items (the applications of a site).
    /// </summary>
    internal interface IConfigItemCollection<T> : IEnumerable<T>
    {
    }
}
