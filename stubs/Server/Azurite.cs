// Stand-in for the LorreLio backend (not the real server): starts npm's azurite as the blob service, over https
// with a self-signed loopback certificate, and makes a .NET process trust that certificate.
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace LorreLioServer
{
    public sealed class Azurite : IDisposable
    {
        /// <summary>One certificate for every azurite started on this machine, so one trust covers them all.</summary>
        public static string CertDir => Path.Combine(Path.GetTempPath(), "lorrelio-azurite-cert");
        /// <summary>The system CA bundle plus the azurite certificate: give it to a device process as SSL_CERT_FILE.</summary>
        public static string CaBundle => Path.Combine(CertDir, "ca-bundle.pem");

        public Process Process { get; private set; }
        /// <summary>e.g. https://127.0.0.1:43123/devstoreaccount1 (ServerOptions.BlobUrl).</summary>
        public string BlobUrl { get; private set; }
        string work;

        static Azurite shared;
        static readonly object gate = new object();
        /// <summary>One azurite for this process (tests): started on first use, trusted here, ended at exit.</summary>
        public static Azurite Shared()
        {
            lock (gate)
            {
                if (shared == null)
                {
                    TrustInThisProcess();
                    shared = Start();
                    AppDomain.CurrentDomain.ProcessExit += (s, e) => shared.Dispose();
                }
                return shared;
            }
        }

        /// <summary>Starts azurite-blob on 127.0.0.1 (port 0 = a free one) with https, in memory, and waits for it.</summary>
        public static Azurite Start(int port = 0, string serverDir = null)
        {
            var bin = FindBin(serverDir) ?? throw new FileNotFoundException("azurite-blob not found: run `npm ci` in stubs/Server");
            EnsureCert();
            if (port == 0) { var l = new TcpListener(IPAddress.Loopback, 0); l.Start(); port = ((IPEndPoint)l.LocalEndpoint).Port; l.Stop(); }
            var work = Directory.CreateTempSubdirectory("lorrelio-azurite-").FullName;
            var psi = new ProcessStartInfo(bin) { WorkingDirectory = work, RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (var a in new[] { "--blobHost", "127.0.0.1", "--blobPort", port.ToString(), "--cert", Path.Combine(CertDir, "cert.pem"),
                "--key", Path.Combine(CertDir, "key.pem"), "--inMemoryPersistence", "--extentMemoryLimit", "512",
                "--loose", "--skipApiVersionCheck", "--disableTelemetry", "--silent" })
                psi.ArgumentList.Add(a);
            var az = new Azurite { Process = Process.Start(psi), work = work, BlobUrl = $"https://127.0.0.1:{port}/devstoreaccount1" };
            az.Process.OutputDataReceived += (s, e) => { };
            az.Process.ErrorDataReceived += (s, e) => { if (e.Data != null) Console.Error.WriteLine("[azurite] " + e.Data); };
            az.Process.BeginOutputReadLine(); az.Process.BeginErrorReadLine();
            for (var until = DateTime.UtcNow.AddSeconds(60); ; Thread.Sleep(200))
            {
                if (az.Process.HasExited) throw new InvalidOperationException("azurite-blob exited with code " + az.Process.ExitCode);
                if (DateTime.UtcNow > until) { az.Dispose(); throw new TimeoutException("azurite-blob did not open port " + port); }
                try { using var c = new TcpClient(); c.Connect(IPAddress.Loopback, port); return az; } catch (SocketException) { }
            }
        }

        public void Dispose()
        {
            try { if (!Process.HasExited) { Process.Kill(true); Process.WaitForExit(5000); } Directory.Delete(work, true); } catch (Exception e) when (e is InvalidOperationException or IOException) { }
        }

        [DllImport("libc", EntryPoint = "setenv")] static extern int SetEnv(string name, string value, int overwrite);

        /// <summary>
        /// Makes this process trust the azurite certificate: points SSL_CERT_FILE (the native one that .NET's
        /// OpenSSL reads, and the managed one that child processes inherit) at CaBundle. Call it before the
        /// process makes its first https request.
        /// </summary>
        public static void TrustInThisProcess()
        {
            EnsureCert();
            Environment.SetEnvironmentVariable("SSL_CERT_FILE", CaBundle);
            if (OperatingSystem.IsLinux()) SetEnv("SSL_CERT_FILE", CaBundle, 1);
        }

        /// <summary>Creates the certificate (CN/SAN 127.0.0.1 and localhost) once, and the bundle that trusts it.</summary>
        public static void EnsureCert()
        {
            var cert = Path.Combine(CertDir, "cert.pem");
            if (!File.Exists(cert))
            {
                var tmp = Directory.CreateTempSubdirectory("lorrelio-cert-").FullName;
                var p = Process.Start(new ProcessStartInfo("openssl", new[] { "req", "-x509", "-newkey", "rsa:2048", "-nodes", "-days", "3650",
                    "-keyout", Path.Combine(tmp, "key.pem"), "-out", Path.Combine(tmp, "cert.pem"), "-subj", "/CN=127.0.0.1",
                    "-addext", "subjectAltName=IP:127.0.0.1,DNS:localhost", "-addext", "basicConstraints=critical,CA:true" })
                { RedirectStandardError = true });
                p.StandardError.ReadToEnd(); p.WaitForExit();
                if (p.ExitCode != 0) throw new InvalidOperationException("openssl failed to make the azurite certificate");
                try { Directory.Move(tmp, CertDir); } catch (IOException) { Directory.Delete(tmp, true); } // another process won the race
            }
            if (!File.Exists(CaBundle))
            {
                var sys = new[] { Environment.GetEnvironmentVariable("SSL_CERT_FILE"), "/etc/ssl/certs/ca-certificates.crt" }
                    .FirstOrDefault(f => !string.IsNullOrEmpty(f) && f != CaBundle && File.Exists(f));
                var tmp = CaBundle + "." + Environment.ProcessId;
                File.WriteAllText(tmp, (sys == null ? "" : File.ReadAllText(sys) + "\n") + File.ReadAllText(cert));
                File.Move(tmp, CaBundle, true);
            }
        }

        static string FindBin(string serverDir)
        {
            var starts = new[] { serverDir, ServerHost.SourceDir, Directory.GetCurrentDirectory() }.Where(d => d != null);
            foreach (var start in starts)
                for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                    foreach (var f in new[] { Path.Combine(d.FullName, "node_modules/.bin/azurite-blob"), Path.Combine(d.FullName, "stubs/Server/node_modules/.bin/azurite-blob") })
                        if (File.Exists(f)) return f;
            return null;
        }
    }
}
