using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Web.Script.Serialization;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LoginReportLite.Tests
{
    /// <summary>
    /// A real aiosmtpd server (smtp_server.py) on 127.0.0.1, with a certificate for "localhost" that Mono trusts.
    /// Each run makes its own CA with a subject of its own: Mono finds an issuer by subject.
    /// </summary>
    sealed class SmtpTestServer : IDisposable
    {
        public const string User = "user@example.jp";
        public const string Password = "secret";
        static readonly string CertDir = CreateCertificate();
        readonly Process process;
        public int Port { get; }

        public SmtpTestServer(string mode)
        {
            process = Start("/usr/bin/python3", "smtp_server.py " + mode + " " + User + " " + Password + " " + CertDir + "cert.pem " + CertDir + "key.pem");
            Port = int.Parse(process.StandardOutput.ReadLine().Substring(5));
        }

        /// <summary>The next message the server received: from, to, authenticated, subject, charset, body.</summary>
        public Dictionary<string, object> NextMessage()
        {
            var line = process.StandardOutput.ReadLineAsync();
            Assert.True(line.Wait(10000), "the server received no message");
            return new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(line.Result);
        }

        public void Dispose()
        {
            process.StandardInput.Close();
            if (!process.WaitForExit(5000)) process.Kill();
        }

        static Process Start(string file, string args)
        {
            return Process.Start(new ProcessStartInfo(file, args)
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory
            });
        }

        static string CreateCertificate()
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tls") + "/";
            Directory.CreateDirectory(dir);
            Start("openssl", "req -x509 -newkey rsa:2048 -nodes -days 2 -subj /CN=LoginReportLite-test-" + Guid.NewGuid() + " -addext subjectAltName=DNS:localhost -keyout " + dir + "key.pem -out " + dir + "cert.pem").WaitForExit();
            Start("cert-sync", "--user " + dir + "cert.pem").WaitForExit();
            return dir;
        }
    }
}
