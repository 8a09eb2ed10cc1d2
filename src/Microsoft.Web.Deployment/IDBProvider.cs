namespace Microsoft.Web.Deployment
{
    /// <summary>
    /// Marks the object provider of a database (dbFullSql, dbSqlite, dbMySql, dbDacFx); a script
    /// object is handed the database it belongs to.
    /// </summary>
    internal interface IDBProvider
    {
    }
}
