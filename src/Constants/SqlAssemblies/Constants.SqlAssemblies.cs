using System;
using System.Data.Common;
using System.Data.SqlClient;

namespace Constants.SqlAssemblies
{
    /// <summary>
    /// Strings associated with SQL Export
    /// </summary>
    internal static class SqlAssemblyNames
    {
        // <summary>
        // The SQL Server SqlEnum assembly
        // </summary>
        internal const string SqlEnumAssembly = "Microsoft.SqlServer.SqlEnum, Version=10.0.0.0, Culture=neutral, PublicKeyToken=89845dcd8080cc91, processorArchitecture=MSIL";

        // <summary>
        // The SQL Server ConnectionInfo assembly
        // </summary>
        internal const string ConnectionInfoAssembly = "Microsoft.SqlServer.ConnectionInfo, Version=10.0.0.0, Culture=neutral, PublicKeyToken=89845dcd8080cc91, processorArchitecture=MSIL";

        // <summary>
        // The SQL Server BatchParser assembly
        // </summary>
        internal const string BatchParserAssembly = "Microsoft.SqlServer.batchparser, Version=10.0.0.0, Culture=neutral, PublicKeyToken=89845dcd8080cc91, processorArchitecture=AMD64";

        // <summary>
        // The SQL Server SMO assembly
        // </summary>
        internal const string SmoAssembly = "Microsoft.SqlServer.smo, Version=10.0.0.0, Culture=neutral, PublicKeyToken=89845dcd8080cc91, processorArchitecture=MSIL";

        // <summary>
        // The SQL Server SFC assembly
        // </summary>
        internal const string SfcAssembly = "Microsoft.SqlServer.management.sdk.sfc, Version=10.0.0.0, Culture=neutral, PublicKeyToken=89845dcd8080cc91, processorArchitecture=MSIL";

        // <summary>
        // The SQL Server SMO Extended assembly
        // </summary>
        internal const string SmoExtendedAssembly = "Microsoft.SqlServer.smoextended, Version=10.0.0.0, Culture=neutral, PublicKeyToken=89845dcd8080cc91, processorArchitecture=MSIL";

        // <summary>
        // Dynamic interface implmenter assembly
        // </summary>
        internal const string DynamicAssembly = "DynamicInterfaceImplementerAssembly";

        // <summary>
        // Full name of the Server class.
        // </summary>
        internal const string ServerType = "Microsoft.SqlServer.Management.Smo.Server";

        // <summary>
        // Full name of the ScriptingOptions class.
        // </summary>
        internal const string ScriptingOptionsType = "Microsoft.SqlServer.Management.Smo.ScriptingOptions";

        // <summary>
        // Full name of the database class.
        // </summary>
        internal const string DatabaseType = "Microsoft.SqlServer.Management.Smo.Database";

        // <summary>
        // Full name of the ServerConnection class.
        // </summary>
        internal const string ServerConnectionType = "Microsoft.SqlServer.Management.Common.ServerConnection";

        // <summary>
        // Full name of the DatabaseUserAccess class
        // </summary>
        internal const string DatabaseUserAccessType = "Microsoft.SqlServer.Management.Smo.DatabaseUserAccess";

        // <summary>
        // Full name of the TerminationClause class.
        // </summary>
        internal const string TerminationClauseType = "Microsoft.SqlServer.Management.Smo.TerminationClause";

        // <summary>
        // Full name of the Transfer class.
        // </summary>
        internal const string TransferType = "Microsoft.SqlServer.Management.Smo.Transfer";

        // <summary>
        // Full interface name for the command executer
        // </summary>
        internal const string CommandExecuterInterface = "ManagedBatchParser.ICommandExecuter";

        // <summary>
        // Full interface name for the variable resolver
        // </summary>
        internal const string VariableResolverInterface = "ManagedBatchParser.IVariableResolver";

        // <summary>
        // Full interface name for a batch source
        // </summary>
        internal const string BatchSourceInterface = "ManagedBatchParser.IBatchSource";

        // <summary>
        // Full class name for the file batch parser.
        // </summary>
        internal const string ParserType = "ManagedBatchParser.Parser";

        // <summary>
        // Name of the parser exception.
        // </summary>
        internal const string ParserExceptionName = "ParserException";

        // SQL Azure constants
        internal const string SqlAzureDatabaseName = "SQLAzureDatabase";
        internal const string CopyAllLoginsName = "CopyAllLogins";
    }
}
