/*
 * Runs the SQL Server replacement from stubs/SqlServer as a child dotnet process over a fresh
 * database file, and waits until it is ready; xUnit shares one fixture across the BaseDatos
 * collection and disposes it after those tests.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// Arranca el sustituto de SQL Server (stubs/SqlServer) con los scripts de Database/ en el
    /// puerto de App.config (127.0.0.1,14339) y lo para al terminar.
    /// </summary>
    public class BaseDatosFixture : IDisposable
    {
        public static readonly string Raiz = BuscarRaiz();
        readonly Process servidor;

        public BaseDatosFixture()
        {
            // A new GUID in the name gives each run its own empty database file.
            string fichero = Path.Combine(Path.GetTempPath(), "amikit_tests_" + Guid.NewGuid().ToString("N") + ".db");
            servidor = Process.Start(new ProcessStartInfo("dotnet",
                "\"" + Path.Combine(Raiz, "stubs", "SqlServer", "bin", "Debug", "net10.0", "SqlServer.dll") + "\" 14339 \"" + fichero + "\" \"" + Path.Combine(Raiz, "Database") + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            string linea;
            // Blocks on the child's output until a line starts with "listening"; null means the
            // output ended first.
            while ((linea = servidor.StandardOutput.ReadLine()) != null && !linea.StartsWith("listening")) { }
            if (linea == null)
                throw new InvalidOperationException("El sustituto de SQL Server no arrancó");
        }

        static string BuscarRaiz()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Climbs from the test binaries to the folder holding Enterprise.sln; past the
            // filesystem root GetDirectoryName gives null and Path.Combine throws.
            while (!File.Exists(Path.Combine(dir, "Enterprise.sln")))
                dir = Path.GetDirectoryName(dir);
            return dir;
        }

        public void Dispose()
        {
            if (!servidor.HasExited)
                servidor.Kill();
        }
    }

    [CollectionDefinition("BaseDatos")]
    public class BaseDatosCollection : ICollectionFixture<BaseDatosFixture> { }
}
