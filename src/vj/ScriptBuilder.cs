using System.Collections.Specialized;

namespace vj
{
    /// <summary>
    /// A database script built from the scripts of its objects.
    /// </summary>
    internal class ScriptBuilder : ef.ScriptCollection<string>
    {
        internal void AddLines(StringCollection lines)
        {
            foreach (string line in lines)
            {
                Add(new string[] { line });
            }
        }
    }
}
