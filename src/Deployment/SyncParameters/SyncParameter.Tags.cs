using System.Collections.Generic;
using System.Globalization;
using Formatting;
using Packages;

namespace Deployment.SyncParameters
{
    /// <summary>
    /// The parameter's tags, the cultures its translations are looked up in, and its package
    /// texts.
    /// </summary>
    public partial class SyncParameter
    {
        TagData _tagData;

        /// <summary>
        /// The current UI culture's name, then its parents' names, ending with the invariant
        /// culture's empty name (the culture of a translation written without one).
        /// </summary>
        static IEnumerable<string> GetCultureChain()
        {
            CultureInfo culture = CultureInfo.CurrentUICulture;
            while (true)
            {
                yield return culture.Name;
                if (culture.Equals(CultureInfo.InvariantCulture) || culture.Parent == null)
                {
                    yield break;
                }
                culture = culture.Parent;
            }
        }

        string IPackageInfo.ProviderName
        {
            get { return Name; }
        }

        string IPackageInfo.Description2
        {
            get { return Description3; }
        }

        string IPackageInfo.Category
        {
            get { return string.Empty; }
        }
    }
}
