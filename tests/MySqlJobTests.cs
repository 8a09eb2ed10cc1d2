/*
 * Runs dbMySql syncs through EngineTests.Run against the server the shared MariaDb fixture
 * provides, and reads results back with its Sql helper.
 */
using Xunit;

namespace Tests
{
    /// <summary>
    /// dbMySql through dorvodex's Main, against the private server.
    /// </summary>
    public class MySqlJobTests : IClassFixture<MariaDb>
    {
        private readonly MariaDb _mariaDb;

        public MySqlJobTests(MariaDb mariaDb)
        {
            _mariaDb = mariaDb;
        }

        private string MySql(string database, string password)
        {
            // Every connection uses user u on the fixture's port; only the database and password
            // vary.
            return "Server=127.0.0.1;Port=" + _mariaDb.Port + ";Database=" + database + ";Uid=u;Pwd=" + password;
        }

        [Fact]
        public void DbMySqlCopiesADatabaseIntoANewOne()
        {
            // The doubled quote stores it's, which the copy must carry through intact.
            _mariaDb.Sql("create database a; create table a.t(id int primary key, n varchar(20)); insert into a.t values (1, 'x'), (2, 'it''s');");
            EngineTests.Run(0, "-verb:sync", "-source:dbMySql=" + MySql("a", "pw"), "-dest:dbMySql=" + MySql("b", "pw"));
            Assert.Equal("1\tx\n2\tit's\n", _mariaDb.Sql("select * from b.t"));
            // A wrong source password makes the run fail.
            EngineTests.Run(1, "-verb:sync", "-source:dbMySql=" + MySql("a", "wrong"), "-dest:dbMySql=" + MySql("c", "pw"));
        }
    }
}
