using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Deployment.Session;
using Deployment.Sql;
using TransactedDatabase;

namespace za
{
    /// <summary>
    /// The sqlScript object of a database destination: the script synced to it is split into
    /// batches on the command delimiter, each run on the database's shared connection.
    /// </summary>
    internal class SqlScriptExecutor : App.SqlScripts.SqlScriptProviderBase
    {
        private readonly TransactedConnection _connection;
        private readonly string _commandDelimiter;
        private readonly bool _removeCommandDelimiter;
        private readonly int _commandTimeout;
        private readonly bool _isEmbedded;

        /// <summary>
        /// The delimiter is written with "\n" for a line break ("\nGO\n": a line holding GO);
        /// isEmbedded is set for an embedded (SQL CE) database.
        /// </summary>
        internal SqlScriptExecutor(DeploymentContext context, TransactedConnection connection, string commandDelimiter, bool removeCommandDelimiter, int commandTimeout, bool isEmbedded)
            : base(context)
        {
            _connection = connection;
            _commandDelimiter = commandDelimiter;
            _removeCommandDelimiter = removeCommandDelimiter;
            _commandTimeout = commandTimeout;
            _isEmbedded = isEmbedded;
        }

        public override void Add(fy.SyncItem source, bool whatIf)
        {
            if (whatIf)
            {
                return;
            }
            string script;
            using (StreamReader reader = new StreamReader(source.GetStream()))
            {
                script = reader.ReadToEnd();
            }
            foreach (SqlStatement statement in Split(script, _commandDelimiter, _removeCommandDelimiter, _connection.IsTransacted))
            {
                _connection.ExecuteWithConnection(statement, Context, _commandTimeout);
            }
        }

        /// <summary>
        /// The batches of a script, each with the lines it spans (counted from 1). The delimiter
        /// is matched without regard to case and, unless removeDelimiter, stays at the end of its
        /// batch. In a transacted run the lines "BEGIN TRANSACTION;" and "COMMIT;" that a dump
        /// wraps itself in are left out, as the run's own transaction holds the script.
        /// </summary>
        internal static IList<SqlStatement> Split(string script, string delimiter, bool removeDelimiter, bool transacted)
        {
            script = script.Replace("\r\n", "\n");
            if (transacted)
            {
                StringBuilder kept = new StringBuilder();
                foreach (string scriptLine in script.Split('\n'))
                {
                    string trimmed = scriptLine.Trim();
                    bool wrapper = string.Equals(trimmed, "BEGIN TRANSACTION;", StringComparison.OrdinalIgnoreCase) || string.Equals(trimmed, "COMMIT;", StringComparison.OrdinalIgnoreCase);
                    kept.Append(wrapper ? string.Empty : scriptLine).Append('\n');
                }
                script = kept.ToString(0, kept.Length - 1);
            }
            List<SqlStatement> statements = new List<SqlStatement>();
            string separator = string.IsNullOrEmpty(delimiter) ? null : delimiter.Replace("\\n", "\n");
            // The script between two line breaks, so that a delimiter line matches on the first
            // and the last line too.
            string text = "\n" + script + "\n";
            int start = 1;
            int line = 1;
            while (start < text.Length - 1)
            {
                int from = separator != null && separator.Length > 1 && separator[0] == '\n' ? start - 1 : start;
                int found = separator == null ? -1 : text.IndexOf(separator, from, StringComparison.OrdinalIgnoreCase);
                int stop = found < 0 ? text.Length - 1 : Math.Max(found, start);
                int next = found < 0 ? text.Length - 1 : Math.Min(found + separator.Length, text.Length - 1);
                string batch = text.Substring(start, (removeDelimiter ? stop : next) - start);
                statements.Add(new SqlStatement(batch, line, line + CountLines(text, start, stop)));
                line += CountLines(text, start, next);
                start = next;
            }
            return statements;
        }

        private static int CountLines(string text, int start, int end)
        {
            int count = 0;
            for (int i = start; i < end && i < text.Length; i++)
            {
                if (text[i] == '\n')
                {
                    count++;
                }
            }
            return count;
        }
    }
}
