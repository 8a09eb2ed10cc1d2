/*
 * Lists names for parameter XML: ten constants named as elements and one as an attribute, with
 * casing kept exactly because XML names are case-sensitive.
 */
namespace Constants.ParameterXml
{
    static class ParameterXmlNames
    {
        /// <summary>
        /// ParametersElement and ParameterElement differ only by a final "s", so a mix-up between
        /// them is easy to miss.
        /// </summary>
        internal const string ParametersElement = "parameters";
        internal const string ParameterElement = "parameter";
        internal const string SetParameterElement = "setParameter";
        internal const string FriendlyNameAttribute = "friendlyName";
        internal const string DescriptionElement = "description";
        internal const string ExampleOrDetailElement = "exampleOrDetail";
        internal const string DefaultValueElement = "defaultValue";
        internal const string TagsElement = "tags";
        internal const string ParameterEntryElement = "parameterEntry";
        internal const string ParameterValidationElement = "parameterValidation";
        internal const string CultureElement = "culture";
    }
}
