using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Tests
{
    /// <summary>
    /// A private MariaDB server (Debian mariadb-server) for the dbMySql tests: a new data folder,
    /// listening on 127.0.0.1 at a free port, with the user u (password pw); stopped by its pid.
    /// </summary>
    public class MariaDb : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "dorvodex-mariadb-" + Guid.NewGuid().ToString("N"));
        private readonly Process _server;
        internal readonly int Port;

        public MariaDb()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Run("mariadb-install-db", "--no-defaults --user=root --auth-root-authentication-method=socket --datadir=" + Path.Combine(_dir, "data"));
            _server = Process.Start(new ProcessStartInfo("/usr/sbin/mariadbd", "--no-defaults --user=root --skip-name-resolve --bind-address=127.0.0.1 --port=" + Port
                + " --datadir=" + Path.Combine(_dir, "data") + " --socket=" + Path.Combine(_dir, "sock") + " --log-error=" + Path.Combine(_dir, "err.log")) { UseShellExecute = false });
            for (int i = 0; i < 100 && !File.Exists(Path.Combine(_dir, "sock")); i++)
            {
                Thread.Sleep(200);
            }
            Sql("create user 'u'@'%' identified by 'pw'; grant all on *.* to 'u'@'%';");
        }

        /// <summary>
        /// Runs SQL as the server's root user and returns what the client prints (tab-separated,
        /// no column names).
        /// </summary>
        internal string Sql(string sql)
        {
            return Run("mariadb", "--no-defaults -uroot -N --socket=" + Path.Combine(_dir, "sock") + " -e \"" + sql + "\"");
        }

        private static string Run(string program, string arguments)
        {
            using (Process process = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        public void Dispose()
        {
            Run("kill", _server.Id.ToString());
            _server.WaitForExit(30000);
            Directory.Delete(_dir, true);
        }
    }
}
