/*
 * Shares one database connection, and optionally one transaction, for each connection string and
 * transacted flag within a deployment context. GetOrCreate caches instances in the context's value
 * store, and each new instance registers itself with the context's ConnectionState.
 * ExecuteWithConnection opens the connection lazily and runs statements on it. CommitChanges
 * commits the transaction, and Dispose releases the transaction and then the connection.
 */
using System;
using System.Data.Common;
using System.Diagnostics;
using ConnectionStrings2;
using Database;
using Deployment.Resources;
using Deployment.Session;
using Tracing;

namespace TransactedDatabase
{
    internal class TransactedConnection : Services.CommitOps.ArchiveSessionBase, IDisposable
    {
        private DatabaseCreator database;
        private bool transacted;

        private DbConnection connection;
        private DbTransaction transaction;

        public static TransactedConnection GetOrCreate(DeploymentContext contentSourceBase, DatabaseCreator sqlInfo, bool transacted)
        {
            // The cache key is the connection string with passwords removed, upper-cased, plus the
            // flag. For example, "Server=x;Database=y" with true becomes
            // "SERVER=X;DATABASE=YTransacted=True".
            string alias = ConnectionStringHelper.StripPasswords(sqlInfo.ConnectionStringBuilder);
            string transactedProviderName = alias.ToUpperInvariant() + "Transacted=" + transacted.ToString();
            string oppositeTransactedProviderName = alias.ToUpperInvariant() + 
                                                    "Transacted=" + (!transacted).ToString();
            TransactedConnection sqlScriptProvider = (TransactedConnection)contentSourceBase.GetValue(transactedProviderName);

            if(sqlScriptProvider == null)
            {
                sqlScriptProvider = new TransactedConnection(contentSourceBase.ConnectionState, sqlInfo, transacted);
                contentSourceBase.SetValue(transactedProviderName, sqlScriptProvider);

                // This check runs only when a new instance is made, so the warning fires once per
                // new key, and both instances are kept.
                if((TransactedConnection)contentSourceBase.GetValue(oppositeTransactedProviderName) != null)
                {
                    // every alias has to be of a single transaction isolation level
                    TraceMessage oppositeTransIsolationLevelMessage =
                        new TraceMessage(TraceLevel.Warning, StringResources.ConnectingToSameDBWithDifferentTxSettings, new Object[] { alias });
                    contentSourceBase.Trace(oppositeTransIsolationLevelMessage);
                }
            }
            return sqlScriptProvider;
        }
        
        private TransactedConnection(abn.ArchiveOptions context, DatabaseCreator sqlInfo, bool transacted)
        {
            this.database = sqlInfo;
            this.transacted = transacted;
            context.Add(this);
        }

        public void ExecuteWithConnection(Deployment.Sql.SqlStatement dbObject, DeploymentContext contentSourceBase, int index)
        {
            // The first statement opens the connection and, when transacted, begins the
            // transaction. Later statements reuse both, so every statement on a transacted
            // instance runs in that one transaction.
            if(this.connection == null)
            {
                TraceMessage connectionOpenMessage = 
                    new TraceMessage(TraceLevel.Info, StringResources.TraceOpeningSqlConnection,
                                new object[] { ConnectionStringHelper.StripPasswords(this.DatabaseInfo.ConnectionStringBuilder), this.IsTransacted });
                contentSourceBase.Trace(connectionOpenMessage);

                this.connection = this.DatabaseInfo.GetConnection();
                this.connection.Open();

                if(this.IsTransacted)
                {
                    this.transaction = this.connection.BeginTransaction();
                }
            }
            // transaction stays null for instances that are not transacted and is passed on as
            // null.
            dbObject.Execute(this.connection, this.transaction, contentSourceBase, index);
        }

        internal bool IsTransacted
        {
            get { return this.transacted; }
        }

        private DatabaseCreator DatabaseInfo
        {
            get { return this.database; }
        }

        public void CommitChanges(abn.ArchiveOptions context)
        {
            // Does nothing for instances that are not transacted, because their statements were
            // never run inside a transaction.
            if(this.transaction != null)
            {
                this.transaction.Commit();
            }
        }

        /// <summary>
        /// Both fields are set to null after disposal. A second Dispose therefore does nothing, and
        /// a later ExecuteWithConnection would open a fresh connection.
        /// </summary>
        public void Dispose()
        {
            if(this.transaction != null)
            {
                this.transaction.Dispose();
                this.transaction = null;
            }
            if(this.connection != null)
            {
                this.connection.Dispose();
                this.connection = null;
            }
            GC.SuppressFinalize(this);
        }
    }
}
