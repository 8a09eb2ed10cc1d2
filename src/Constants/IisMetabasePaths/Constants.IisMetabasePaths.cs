/*
 * Lists IIS metabase paths and the element and attribute names used when reading metabase schema
 * data. Every path except MetabaseRoot starts with a slash, and MetabaseRoot is the same root
 * without one.
 */
namespace Constants.IisMetabasePaths
{
    /// <summary>
    /// With no access modifier, this class defaults to internal.
    /// </summary>
    static class IisMetabasePaths2
    {
        internal const string MetabaseRoot = "LM";
        internal const string SchemaPath = "/Schema";
        internal const string LocalMachinePath = "/LM";
        internal const string W3SvcPath = "/LM/W3SVC";
        internal const string AppPoolsPath = "/LM/W3SVC/APPPOOLS";
        /// <summary>
        /// This is AppPoolsPath plus a trailing slash, so a pool name appended directly gives a
        /// full path, e.g. "/LM/W3SVC/APPPOOLS/" + "Pool1".
        /// </summary>
        internal const string AppPoolsPrefix = "/LM/W3SVC/APPPOOLS/";
        internal const string W3SvcInfoPath = "/LM/W3SVC/INFO";
        internal const string SmtpInfoPath = "/LM/SMTPSVC/INFO";
        internal const string NntpInfoPath = "/LM/NNTPSVC/INFO";
        internal const string FtpInfoPath = "/LM/MSFTPSVC/INFO";
        internal const string RootName = "root";
        internal const string AttributesName = "attributes";
        internal const string PropertyIdName = "propertyId";
        internal const string NameAttribute = "name";
        internal const string UserTypeName = "userType";
        internal const string DataTypeName = "dataType";
        internal const string ValueName = "value";
        internal const string AnonymousUserPrefix = "IUSR_";
    }
}
