using System.Diagnostics;
using System.Globalization;

namespace an
{
    /// <summary>
    /// Fills message formats: display texts in the current culture, scripts and identifiers in
    /// the invariant culture.
    /// </summary>
    internal static class StringFormatter
    {
        internal static string Format(string format, params object[] args)
        {
            return string.Format(CultureInfo.CurrentCulture, format, args);
        }

        internal static string FormatInvariant(string format, params object[] args)
        {
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }

        internal static void WriteWarning(string format, params object[] args)
        {
            Trace.TraceWarning(Format(format, args));
        }
    }
}
