/*
 * Test fixture that builds a three-file folder, runs CreateFilesTreeHash on it into www/1/, and
 * starts nginx on a free loopback port. Dispose stops nginx and deletes everything under Root. The
 * constructor sets the fields once, and tests read them as folder paths ending in '/' and as the
 * base URL.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using ellania.mellaro;

namespace launcher.tests
{
    /// <summary>
    /// A small build folder, its patch data made by CreateFilesTreeHash, and nginx serving that
    /// data with stubs/nginx.conf on a free port of 127.0.0.1.
    /// </summary>
    public sealed class UpdateServer : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "launcher-tests-" + Guid.NewGuid().ToString("N"));
        public readonly string Build;
        public readonly string Www;
        public readonly string Url;

        public UpdateServer()
        {
            // Build and Www end with '/' because callers append names to them directly.
            Build = Path.Combine(Root, "build") + "/";
            Www = Path.Combine(Root, "www") + "/";
            // 'sub dir' holds a space, so file names in the tree need escaping.
            Directory.CreateDirectory(Build + "sub dir");
            Directory.CreateDirectory(Path.Combine(Root, "logs"));
            byte[] big = new byte[2 * 65536 + 1000];
            // Seed 7 gives the same 132072 bytes on every run.
            new Random(7).NextBytes(big);
            File.WriteAllBytes(Build + "big.bin", big);
            File.WriteAllText(Build + "sub dir/a file.txt", "a file with a space in its path\n");
            // An empty file covers the zero-length case of the tree and the patch.
            File.WriteAllBytes(Build + "empty.dat", new byte[0]);
            new MellaRo(1 << 16).CreateFilesTreeHash(Build, Www + "1/");

            // Port 0 lets the system pick a free port, and the listener is stopped so that nginx
            // can bind it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string conf = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "nginx.conf"));
            // The copied config's fixed listen address is rewritten to the chosen port.
            File.WriteAllText(Path.Combine(Root, "nginx.conf"), conf.Replace("127.0.0.1:8480", "127.0.0.1:" + port));
            Nginx("");
            Url = "http://127.0.0.1:" + port + "/";
        }

        private void Nginx(string args)
        {
            // nginx goes to the background once it listens, so the server is up when this returns.
            ProcessStartInfo start = new ProcessStartInfo("nginx", "-p " + Root + " -c " + Path.Combine(Root, "nginx.conf") + args);
            start.UseShellExecute = false;
            using (Process p = Process.Start(start))
            {
                p.WaitForExit();
                // A non-zero exit fails the fixture, so no test runs without a server.
                if (p.ExitCode != 0)
                    throw new Exception("nginx" + args + " failed: " + p.ExitCode);
            }
        }

        public void Dispose()
        {
            // The stop is sent with the same -p and -c, so it reaches the instance started in the
            // constructor.
            Nginx(" -s stop");
            // Deleting Root removes build, www, logs and every game folder the tests made.
            Directory.Delete(Root, true);
        }
    }
}
