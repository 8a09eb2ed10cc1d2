/*
 * Holds the assembly-qualified display name of the SQL Server Compact scripting assembly, with
 * version, culture, public key token and architecture. It also holds the full names of four types
 * in that assembly, in the forms that Assembly.Load and Assembly.GetType take.
 */
namespace SqlCeScripting {
    internal static class SqlCeScripterNames {
        internal const string AssemblyName = "Microsoft.SqlServerCe.Management.Scripting, Version=4.0.0.0, Culture=neutral, PublicKeyToken=89845dcd8080cc91, processorArchitecture=MSIL";
        internal const string ScriptOptionsTypeName = "Microsoft.SqlServerCe.Management.Scripting.ScriptOptions";
        internal const string DataProviderFactoryTypeName = "Microsoft.SqlServerCe.Management.Scripting.DataProviderFactory";
        internal const string ProviderTypeName = "Microsoft.SqlServerCe.Management.Scripting.ProviderType";
        internal const string SqlCeScripterTypeName = "Microsoft.SqlServerCe.Management.Scripting.SqlCeScripter";
    }
}
