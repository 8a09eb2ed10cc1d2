using System.Collections.Generic;

namespace Deployment.Smo
{
    internal partial class SmoObjectWrapper
    {
        /// <summary>
        /// The database's objects other than tables that have that name: its views.
        /// </summary>
        internal IEnumerable<object> FindObjects(string name)
        {
            foreach (Dictionary<string, object> collection in new Dictionary<string, object>[] { Views })
            {
                object item;
                if (collection.TryGetValue(name, out item))
                {
                    yield return item;
                }
            }
        }
    }
}
