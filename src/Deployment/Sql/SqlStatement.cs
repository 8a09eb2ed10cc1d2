namespace Deployment.Sql {
    /// <summary>
    /// One batch of a script, together with the first and last source line it came from. The line
    /// numbers are used only in trace and error messages.
    /// </summary>
    internal class SqlStatement {
        private string sql;
        private int firstLine;
        private int lastLine;
        internal SqlStatement(string sql, int firstLine, int lastLine) {
            this.sql = sql;
            this.firstLine = firstLine;
            this.lastLine = lastLine;
        }
        internal void Execute(System.Data.Common.DbConnection connection, System.Data.Common.DbTransaction transaction, Deployment.Session.DeploymentContext context, int commandTimeout) {
            // A batch that is null, empty or whitespace only is traced at Verbose level and
            // skipped. No command is created for it, so no round trip is made to the server.
            if (string.IsNullOrEmpty(sql) || string.IsNullOrEmpty(sql.Trim())) {
                global::Tracing.TraceMessage skipMessage = new global::Tracing.TraceMessage(System.Diagnostics.TraceLevel.Verbose, Deployment.Resources.StringResources.TraceSkippingEmptySql, new object[] {
                            firstLine,
                            lastLine});
                context.Trace(skipMessage);
                return;
            }
            try {
                System.Data.Common.DbCommand command = connection.CreateCommand();
                try {
                    // The timeout and transaction must be set before execution so the batch runs
                    // inside the caller's transaction with the caller's limit.
                    command.CommandTimeout = commandTimeout;
                    command.Transaction = transaction;
                    command.CommandText = sql;
                    global::Tracing.TraceMessage runMessage = new global::Tracing.TraceMessage(System.Diagnostics.TraceLevel.Verbose, Deployment.Resources.StringResources.TraceRunningSqlCommand, new object[] {
                                firstLine,
                                lastLine});
                    context.Trace(runMessage);
                    command.ExecuteNonQuery();
                }
                finally {
                    if ((object)command != null) {
                        ((System.IDisposable)(command)).Dispose();
                    }
                }
            }
            catch (System.Data.Common.DbException exception) {
                string message = an.StringFormatter.Format(Deployment.Resources.StringResources.ErrorExecutingSqlScript, new object[] {
                            firstLine,
                            lastLine,
                            Abbreviate(sql)});
                message = (message + (" " + (exception.Message + " https://go.microsoft.com/fwlink/?LinkId=178587")));
                throw new zg.DeployException(exception, Keys.KeyCode.SqlScriptFailed, message, message);
            }
        }
        /// <summary>
        /// Text shorter than 50 characters is returned trimmed on both sides. Longer text is cut to
        /// its first 50 characters, trimmed at the start only, and then cut before the first
        /// newline. For example, "  SELECT 1" followed by a newline and 50 more characters yields
        /// "SELECT 1". TrimStart with an empty array trims whitespace, so a newline can never sit
        /// at index 0 when the cut is checked.
        /// </summary>
        public static string Abbreviate(string text) {
            if (string.IsNullOrEmpty(text)) {
                return string.Empty;
            }
            if ((text.Length < 50)) {
                return text.Trim();
            }
            text = text.Substring(0, 50).TrimStart(new char[0]);
            int newLineIndex = text.IndexOf(System.Environment.NewLine, 0, System.StringComparison.OrdinalIgnoreCase);
            if ((newLineIndex > 0)) {
                text = text.Substring(0, newLineIndex);
            }
            return text;
        }
    }
}
