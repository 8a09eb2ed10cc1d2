/*
 * Exercises IisExpressDeployer as a library would, over a temporary configuration folder with an
 * applicationHost.config of two sites and a server folder that holds the copied schema. The
 * constructor builds site1 with a page and a web.config of two connection strings. It packs site1
 * with the engine into p.zip and then writes a parameters.xml into the package. Tests import that
 * package into a site, read and change its ParameterStore, and reopen a deployer to see what
 * persisted. They also check database discovery, discovery files, renaming, deletion and a refused
 * folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using DatabaseDiscovery;
using Deployment.SyncParameters;
using IisExpressDeployment;
using Limits;
using Options.Flags;
using WebDeployment.Store;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The parameter store as a library caller uses it: packages imported into an IIS Express
    /// configuration folder (applicationHost.config, with the stand-in's schema in the server
    /// folder), their parameters and the databases found in the site's web.config.
    /// </summary>
    public class IisExpressJobTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "dorvodex-" + Guid.NewGuid().ToString("N"));

        public IisExpressJobTests()
        {
            Directory.CreateDirectory(P("cfg"));
            Directory.CreateDirectory(P("srv", "config", "schema"));
            // The schema is copied from the test's output folder into srv/config/schema, inside
            // the server folder handed to every deployer.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppHostAdmin_schema.xml"), P("srv", "config", "schema", "AppHostAdmin_schema.xml"));
            File.WriteAllText(P("cfg", "applicationHost.config"), "<configuration><system.applicationHost><sites>"
                + Site("WebSite1", 1, P("site1")) + Site("WebSite2", 2, P("site2")) + "</sites></system.applicationHost></configuration>");
            Directory.CreateDirectory(P("site1"));
            Directory.CreateDirectory(P("site2"));
            File.WriteAllText(P("site1", "index.html"), "hello");
            // One SqlClient and one MySql connection string, so discovery can be checked to map
            // each provider name to its own database kind.
            File.WriteAllText(P("site1", "web.config"), "<configuration><connectionStrings>"
                + "<add name=\"Main\" connectionString=\"Data Source=srv;Initial Catalog=shop;User Id=u;Password=p\" providerName=\"System.Data.SqlClient\" />"
                + "<add name=\"My\" connectionString=\"Server=127.0.0.1;Database=blog;Uid=u;Pwd=p\" providerName=\"MySql.Data.MySqlClient\" />"
                + "</connectionStrings></configuration>");
            EngineTests.Run(0, "-verb:sync", "-source:dirPath=" + P("site1"), "-dest:package=" + P("p.zip"));
            // The archive owns the file stream, and the inner writer is disposed first, so the new
            // entry is complete before the archive writes itself back when it is disposed.
            using (System.IO.Compression.ZipArchive zip = new System.IO.Compression.ZipArchive(File.Open(P("p.zip"), FileMode.Open), ZipArchiveMode.Update))
            using (StreamWriter writer = new StreamWriter(zip.CreateEntry("parameters.xml").Open()))
            {
                // The parameter's entry matches site1's folder as a regular expression anchored at
                // both ends, with each backslash doubled so that Windows separators match
                // literally.
                writer.Write("<parameters><parameter name=\"IIS Web Application Name\" defaultValue=\"Default Web Site/shop\" tags=\"IisApp\">"
                    + "<parameterEntry kind=\"ProviderPath\" scope=\"dirPath\" match=\"^" + P("site1").Replace("\\", "\\\\") + "$\" /></parameter></parameters>");
            }
        }

        public void Dispose()
        {
            // A deployer over the same folders is opened and disposed before the folders are
            // deleted.
            new IisExpressDeployer(P("cfg"), P("srv")).Dispose();
            Directory.Delete(_root, true);
        }

        private string P(params string[] parts)
        {
            // For example, P("site1", "web.config") gives <root>/site1/web.config.
            return Path.Combine(_root, Path.Combine(parts));
        }

        private static string Site(string name, int id, string physicalPath)
        {
            return "<site name=\"" + name + "\" id=\"" + id + "\"><application path=\"/\"><virtualDirectory path=\"/\" physicalPath=\"" + physicalPath + "\" /></application></site>";
        }

        /// <summary>
        /// The parameter that holds a discovered connection string itself (the others take it
        /// through a {placeholder}).
        /// </summary>
        private static SyncParameter ConnectionString(IEnumerable<SyncParameter> parameters, string database)
        {
            // Single throws unless exactly one parameter is tagged Sql, has no default value and
            // has a value containing the database name; for example, "shop" picks the Main string.
            return parameters.Single(p => (p.Tag & OptionFlags.Sql) != 0 && string.IsNullOrEmpty(p.DefaultValue) && p.Value.Contains(database));
        }

        [Fact]
        public void AnImportedApplicationKeepsTheParameterValuesSetAfterItIsOpenedAgain()
        {
            string name;
            using (IisExpressDeployer deployer = new IisExpressDeployer(P("cfg"), P("srv")))
            {
                ParameterStore application = deployer.ImportApplication(P("p.zip"), "WebSite1", OptionFlags.Sql);
                qk.AccessControlList parameters = (qk.AccessControlList)application.GetParameters("");
                // Importing into WebSite1 sets the application name parameter to the site name, in
                // place of the package's default Default Web Site/shop.
                Assert.Equal("WebSite1", parameters["IIS Web Application Name"].Value);
                SyncParameter connectionString = ConnectionString(parameters, "shop");
                Assert.Equal("Data Source=srv;Initial Catalog=shop;User Id=u;Password=p", connectionString.Value);
                name = connectionString.Name;
                connectionString.Value = "Data Source=other;Initial Catalog=shop2";
                // Changes reach the store only through SetParameters, and after Commit the file
                // Web Deploy/WebSite1/lastValuesUsed.xml exists under the configuration folder.
                application.SetParameters("", parameters);
                application.Commit();
            }
            Assert.True(File.Exists(P("cfg", "Web Deploy", "WebSite1", "lastValuesUsed.xml")));
            // A fresh deployer shows that the committed value survives, both as the parameter and
            // as the path of the dbFullSql child of the site's provider.
            using (IisExpressDeployer deployer = new IisExpressDeployer(P("cfg"), P("srv")))
            {
                ParameterStore application;
                Assert.True(deployer.TryGetApplication("WebSite1", out application));
                Assert.Equal("Data Source=other;Initial Catalog=shop2", application.GetParameters("").Single(p => p.Name == name).Value);
                using (fy.SyncItem source = deployer.OpenProvider("WebSite1", "localhost"))
                {
                    Assert.Contains(source.GetChildren(), c => c.Name == "dbFullSql" && c.ProviderPath == "Data Source=other;Initial Catalog=shop2");
                }
            }
        }

        [Fact]
        public void ConnectionStringsOfWebConfigBecomeDatabasesOfTheirProviderKind()
        {
            using (IisExpressDeployer deployer = new IisExpressDeployer(P("cfg"), P("srv")))
            {
                List<Exception> errors;
                deployer.ImportApplication(P("p.zip"), "WebSite1", 0);
                // The import passes no flags; discovery reads the connection strings of the site's
                // web.config and collects failures in errors, which must stay empty.
                IList<DiscoveryEntry> databases = deployer.OpenApplication("WebSite1").LoadDatabases("", out errors);
                Assert.Empty(errors);
                Assert.Equal(TimeoutLimit.DbFullSql, databases.Single(d => d.ConnectionStringName == "Main").ProviderType);
                DiscoveryEntry mySql = databases.Single(d => d.ConnectionStringName == "My");
                Assert.Equal(TimeoutLimit.DbMySql, mySql.ProviderType);
                // A database's ElementId is its connection string, unchanged.
                Assert.Equal("Server=127.0.0.1;Database=blog;Uid=u;Pwd=p", mySql.ElementId);
            }
        }

        [Fact]
        public void ADiscoveryFileNamesTheResourceWhoseSourcesAllResolve()
        {
            // Resource other needs an appSettings value that site1's web.config lacks. Every
            // source of shop resolves: the Main connection string, and the regex hel+o against
            // hello in index.html.
            string discovery = "<discovery>"
                + "<resource type=\"Dir\" id=\"other\"><source match=\"//appSettings/add/@value\" scope=\"web\\.config$\" /></resource>"
                + "<resource type=\"Dir\" id=\"shop\"><source match=\"//connectionStrings/add[@name='Main']/@connectionString\" scope=\"web\\.config$\" />"
                + "<source kind=\"Regex\" match=\"hel+o\" scope=\"index\\.html$\" /></resource></discovery>";
            using (IisExpressDeployer deployer = new IisExpressDeployer(P("cfg"), P("srv")))
            {
                Assert.Equal("shop", deployer.LoadDiscoveryFile(new MemoryStream(Encoding.UTF8.GetBytes(discovery)), P("site1")));
                // site2 is an empty folder, so no resource resolves and the result is the empty
                // string.
                Assert.Equal(string.Empty, deployer.LoadDiscoveryFile(new MemoryStream(Encoding.UTF8.GetBytes(discovery)), P("site2")));
                // An unknown resource type makes the whole discovery file invalid.
                Assert.Throws<en.ConfigFormatException>(() => deployer.LoadDiscoveryFile(new MemoryStream(Encoding.UTF8.GetBytes("<discovery><resource type=\"Bogus\" /></discovery>")), P("site1")));
            }
        }

        [Fact]
        public void AnApplicationIsRenamedAndDeleted()
        {
            using (IisExpressDeployer deployer = new IisExpressDeployer(P("cfg"), P("srv")))
            {
                deployer.ImportApplication(P("p.zip"), "WebSite1", 0);
                deployer.ImportApplication(P("p.zip"), "WebSite2", 0);
                // Renaming onto a name that already holds an application is refused, so WebSite2
                // is deleted first.
                Assert.Throws<Microsoft.Web.Deployment.DeploymentException>(() => deployer.RenameApplication("WebSite1", "WebSite2"));
                deployer.DeleteApplication("WebSite2");
                deployer.RenameApplication("WebSite1", "WebSite2");
                ParameterStore application;
                Assert.False(deployer.TryGetApplication("WebSite1", out application));
                Assert.True(deployer.TryGetApplication("WebSite2", out application));
                Assert.Contains(application.GetParameters(""), p => p.Name == "IIS Web Application Name");
                deployer.DeleteApplication("WebSite2");
                Assert.False(deployer.TryGetApplication("WebSite2", out application));
                // Deletion also removes the application's folder under Web Deploy.
                Assert.False(Directory.Exists(P("cfg", "Web Deploy", "WebSite2")));
            }
        }

        [Fact]
        public void AConfigurationFolderWithoutApplicationHostConfigIsRefused()
        {
            Directory.CreateDirectory(P("empty"));
            Microsoft.Web.Deployment.DeploymentException error = Assert.Throws<Microsoft.Web.Deployment.DeploymentException>(() => new IisExpressDeployer(P("empty"), P("srv")));
            Assert.Contains("FileNotFound_FileName", error.Message);
        }
    }
}
