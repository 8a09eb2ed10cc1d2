/*
 * Names for result XML. ResultXPath is "//" plus ResultElement, so it selects result elements at
 * any depth.
 */
namespace Constants.ResultXml
{
    internal static class ResultXmlNames
    {
        internal const string ResultElement = "result";
        internal const string ResultXPath = "//result";
        internal const string TypeAttribute = "type";
        internal const string DataElement = "data";
    }
}
