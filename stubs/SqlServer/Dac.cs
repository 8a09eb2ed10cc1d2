// Stand-in for DacFx (Microsoft.SqlServer.Dac), over the SQLite files of SqliteStore. A .dacpac
// is this stand-in's own plain form: a zip holding model.sql (the database's script, in GO
// batches) and objects.txt (its tables and views, "type<TAB>name" a line).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using System.Xml;
using SqlServerStandIn;

namespace Microsoft.SqlServer.Dac
{
    public enum DacMessageType
    {
        Message = 0,
        Warning = 1,
        Error = 2,
    }

    public enum DacOperationStatus
    {
        Pending,
        Running,
        Completed,
    }

    public class DacMessage
    {
        public DacMessageType MessageType { get; internal set; }

        public string Message { get; internal set; }
    }

    public class DacMessageEventArgs : EventArgs
    {
        public DacMessage Message { get; internal set; }
    }

    public class DacProgressEventArgs : EventArgs
    {
        public string Message { get; internal set; }

        public DacOperationStatus Status { get; internal set; }
    }

    public class DacDeployOptions
    {
        public bool AllowIncompatiblePlatform { get; set; }

        /// <summary>The deploy script runs in one transaction.</summary>
        public bool IncludeTransactionalScripts { get; set; }

        /// <summary>An existing target database is dropped first.</summary>
        public bool CreateNewDatabase { get; set; }
    }

    public sealed class DacPackage : IDisposable
    {
        internal string Script { get; private set; }

        internal List<KeyValuePair<string, string>> Objects { get; private set; }

        public static DacPackage Load(Stream stream)
        {
            DacPackage package = new DacPackage { Objects = new List<KeyValuePair<string, string>>() };
            using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Read, true))
            {
                package.Script = ReadEntry(zip, "model.sql");
                foreach (string line in ReadEntry(zip, "objects.txt").Split('\n'))
                {
                    string[] parts = line.Split('\t');
                    if (parts.Length == 2)
                    {
                        package.Objects.Add(new KeyValuePair<string, string>(parts[0], parts[1]));
                    }
                }
            }
            return package;
        }

        private static string ReadEntry(ZipArchive zip, string name)
        {
            ZipArchiveEntry entry = zip.GetEntry(name);
            if (entry == null)
            {
                throw new InvalidDataException("Not a .dacpac: no " + name);
            }
            using (StreamReader reader = new StreamReader(entry.Open(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Does nothing here, unlike DacFx, whose DacPackage releases the package it holds open.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class DacServices
    {
        private readonly string _server;

        public DacServices(string connectionString)
        {
            _server = SqliteStore.ServerOf(connectionString);
        }

        public event EventHandler<DacMessageEventArgs> Message;

        public event EventHandler<DacProgressEventArgs> ProgressChanged;

        /// <summary>
        /// Writes the database's schema, and the rows of the tables named (schema, table), as a
        /// .dacpac.
        /// </summary>
        public void Extract(Stream packageStream, string databaseName, string applicationName, Version applicationVersion, string applicationDescription, IEnumerable<Tuple<string, string>> tables, object extractOptions, CancellationToken? cancellationToken)
        {
            // The application name, version and description, the extract options and the
            // cancellation token are never read, while DacFx records the first three in the
            // package and stops when cancelled.
            string file = ExistingFile(databaseName);
            Progress("Extracting " + databaseName, DacOperationStatus.Running);
            List<string> dataTables = new List<string>();
            foreach (Tuple<string, string> table in tables ?? new Tuple<string, string>[0])
            {
                dataTables.Add(table.Item2);
            }
            StringBuilder objects = new StringBuilder();
            foreach (string type in new string[] { "table", "view" })
            {
                foreach (KeyValuePair<string, string> item in SqliteStore.Objects(file, type))
                {
                    objects.Append(type).Append('\t').Append(item.Key).Append('\n');
                }
            }
            using (ZipArchive zip = new ZipArchive(packageStream, ZipArchiveMode.Create, true))
            {
                WriteEntry(zip, "model.sql", SqliteStore.Join(SqliteStore.Script(file, true, true, false, dataTables)));
                WriteEntry(zip, "objects.txt", objects.ToString());
            }
            Progress("Extracting " + databaseName, DacOperationStatus.Completed);
        }

        private static void WriteEntry(ZipArchive zip, string name, string text)
        {
            using (StreamWriter writer = new StreamWriter(zip.CreateEntry(name).Open(), new UTF8Encoding(false)))
            {
                writer.Write(text);
            }
        }

        public void Deploy(DacPackage package, string targetDatabaseName, bool upgradeExisting, DacDeployOptions options, CancellationToken? cancellationToken)
        {
            // The cancellation token and AllowIncompatiblePlatform are never read in this class,
            // so a deploy or script generation cannot be cancelled here as it can in DacFx.
            string file = SqliteStore.FileOf(_server, targetDatabaseName);
            if (File.Exists(file) && !upgradeExisting)
            {
                throw new InvalidOperationException("The database " + targetDatabaseName + " exists.");
            }
            string script = GenerateDeployScript(package, targetDatabaseName, options, cancellationToken);
            Progress("Deploying " + targetDatabaseName, DacOperationStatus.Running);
            if (options != null && options.CreateNewDatabase && File.Exists(file))
            {
                File.Delete(file);
            }
            SqliteStore.Run(file, script, false);
            Progress("Deploying " + targetDatabaseName, DacOperationStatus.Completed);
        }

        /// <summary>
        /// The script a deploy runs: the package's tables and views the target holds dropped, then
        /// the package's script; in one transaction when the options say so.
        /// </summary>
        public string GenerateDeployScript(DacPackage package, string targetDatabaseName, DacDeployOptions options, CancellationToken? cancellationToken)
        {
            List<string> statements = new List<string>();
            bool transacted = options != null && options.IncludeTransactionalScripts;
            if (transacted)
            {
                statements.Add("BEGIN TRANSACTION;");
            }
            foreach (KeyValuePair<string, string> item in Existing(package, targetDatabaseName, options))
            {
                statements.Add("DROP " + item.Key.ToUpperInvariant() + " IF EXISTS " + SqliteStore.Quote(item.Value) + ";");
            }
            string script = SqliteStore.Join(statements) + package.Script;
            return transacted ? script + "COMMIT;\n" + SqliteStore.Separator + "\n" : script;
        }

        /// <summary>
        /// What a deploy does: each object of the package, created or (when the target holds it)
        /// dropped and created again.
        /// </summary>
        public string GenerateDeployReport(DacPackage package, string targetDatabaseName, DacDeployOptions options, CancellationToken? cancellationToken)
        {
            List<KeyValuePair<string, string>> existing = Existing(package, targetDatabaseName, options);
            StringBuilder report = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(report, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement("DeploymentReport");
                writer.WriteStartElement("Operations");
                foreach (KeyValuePair<string, string> item in package.Objects)
                {
                    writer.WriteStartElement("Operation");
                    writer.WriteAttributeString("Name", existing.Contains(item) ? "Recreate" : "Create");
                    writer.WriteStartElement("Item");
                    writer.WriteAttributeString("Value", item.Value);
                    writer.WriteAttributeString("Type", item.Key);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            return report.ToString();
        }

        private List<KeyValuePair<string, string>> Existing(DacPackage package, string databaseName, DacDeployOptions options)
        {
            List<KeyValuePair<string, string>> existing = new List<KeyValuePair<string, string>>();
            string file = SqliteStore.FileOf(_server, databaseName);
            if (File.Exists(file) && (options == null || !options.CreateNewDatabase))
            {
                foreach (KeyValuePair<string, string> item in package.Objects)
                {
                    if (SqliteStore.Objects(file, item.Key).Exists(o => string.Equals(o.Key, item.Value, StringComparison.OrdinalIgnoreCase)))
                    {
                        existing.Add(item);
                    }
                }
            }
            return existing;
        }

        private string ExistingFile(string databaseName)
        {
            string file = SqliteStore.FileOf(_server, databaseName);
            if (!File.Exists(file))
            {
                string text = "Cannot open database \"" + databaseName + "\" on " + _server + ".";
                if (Message != null)
                {
                    Message(this, new DacMessageEventArgs { Message = new DacMessage { MessageType = DacMessageType.Error, Message = text } });
                }
                throw new InvalidOperationException(text);
            }
            return file;
        }

        private void Progress(string message, DacOperationStatus status)
        {
            if (ProgressChanged != null)
            {
                ProgressChanged(this, new DacProgressEventArgs { Message = message, Status = status });
            }
        }
    }
}
