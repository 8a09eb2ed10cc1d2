using System;
using System.Data;
using System.Data.Common;

namespace Microsoft.Web.Deployment.MySqlHelper
{
    /// <summary>
    /// Made in a separate application domain: it reads the assembly of the registered MySQL
    /// factory there, so that looking it up loads nothing into the caller's domain.
    /// </summary>
    internal class FactoryAssemblyNameGetter : MarshalByRefObject
    {
        /// <summary>
        /// The assembly-qualified type of the registered "MySql.Data.MySqlClient" factory, less
        /// the type name; null when none is registered.
        /// </summary>
        public string GetFactoryAssemblyName()
        {
            foreach (DataRow row in DbProviderFactories.GetFactoryClasses().Rows)
            {
                if (string.Equals(row["InvariantName"] as string, "MySql.Data.MySqlClient", StringComparison.OrdinalIgnoreCase))
                {
                    string typeName = row["AssemblyQualifiedName"] as string;
                    int comma = typeName == null ? -1 : typeName.IndexOf(',');
                    return comma < 0 ? null : typeName.Substring(comma + 1).Trim();
                }
            }
            return null;
        }
    }
}
