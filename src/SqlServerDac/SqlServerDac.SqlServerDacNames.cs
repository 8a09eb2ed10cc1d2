/*
 * Names for locating and loading the SQL Server DAC libraries. They cover the install subfolder,
 * the bin and SDK folders, DLL file names and full type names. They also include a registry path
 * and value name for the .NET Framework 4 full setup. The folder parts keep their backslashes, so
 * a root followed by SqlServerInstallSubPath and DacBinFolder gives root\Microsoft SQL
 * Server\110\Dac\bin.
 */
namespace SqlServerDac {
    internal static class SqlServerDacNames {
        internal const string SqlServerProductName = "Microsoft SQL Server";
        internal const string SqlServerInstallSubPath = "\\Microsoft SQL Server\\110\\";
        internal const string DacBinFolder = "Dac\\bin";
        internal const string DacDllName = "Microsoft.SqlServer.Dac.dll";
        internal const string SdkAssembliesFolder = "SDK\\Assemblies";
        internal const string ScriptDomDllName = "Microsoft.SqlServer.TransactSql.ScriptDom.dll";
        internal const string SqlTypesDllName = "Microsoft.SqlServer.Types.dll";
        internal const string DacSchemaModelStorageTypeName = "Microsoft.SqlServer.Dac.DacSchemaModelStorageType";
        internal const string DacServicesTypeName = "Microsoft.SqlServer.Dac.DacServices";
        internal const string DacExtractOptionsTypeName = "Microsoft.SqlServer.Dac.DacExtractOptions";
        internal const string CoreLibraryName = "mscorlib";
        internal const string TupleTypeName = "System.Tuple";
        internal const int NetFrameworkMajorVersion = 4;
        /// <summary>
        /// The registry path has no hive prefix, so it is relative to a root key such as the HKLM
        /// key that IRegistryReader reads.
        /// </summary>
        internal const string NetFrameworkSetupRegistryPath = "SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full";
        internal const string InstallValueName = "Install";
        internal const string DataToolsSchemaDllName = "Microsoft.Data.Tools.Schema.Sql.dll";
        internal const string DataToolsUtilitiesDllName = "Microsoft.Data.Tools.Utilities.dll";
    }
}
