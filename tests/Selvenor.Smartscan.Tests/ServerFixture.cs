/*
 * Runs the server program as a child dotnet process on a free loopback port, with a database file
 * of its own, and the constructor blocks until the server answers. Url is both the server's listen
 * address and the base of every Post, which sends JSON with Basic credentials. Dispose kills the
 * process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Selvenor.Smartscan.Tests
{
    /// <summary>
    /// The server stand-in, started on a free 127.0.0.1 port with a store of its own.
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        private readonly Process process;

        public ServerFixture()
        {
            // Port 0 makes the operating system pick a free port, and stopping the listener frees
            // that port for the server to bind.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = "http://127.0.0.1:" + port;

            var folder = AppContext.BaseDirectory.Replace(
                Path.Combine("tests", "Selvenor.Smartscan.Tests"), Path.Combine("stubs", "SmartscanServer"));
            var start = new ProcessStartInfo("dotnet", $"SmartscanServer.dll --urls {Url}")
            {
                WorkingDirectory = folder,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            // A fresh GUID in the file name gives each fixture an empty database of its own.
            start.Environment["SMARTSCAN_SERVER_DB"] = Path.Combine(Path.GetTempPath(), "smartscan-server-" + Guid.NewGuid().ToString("N") + ".db");
            process = Process.Start(start);
            // Reading both redirected streams keeps the child from blocking on a full pipe.
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();

            using (var client = new HttpClient())
            {
                // This makes up to 100 tries 200 ms apart, about 20 seconds in all. Refused
                // connections and non-success statuses both come out of Wait as an
                // AggregateException, so only a success status ends the wait.
                for (var i = 0; i < 100; i++)
                {
                    try
                    {
                        client.GetStringAsync(Url).Wait();
                        return;
                    }
                    catch (AggregateException)
                    {
                        Thread.Sleep(200);
                    }
                }
            }
            throw new InvalidOperationException("The server stand-in did not start.");
        }

        public string Url { get; }

        /// <summary>
        /// Posts JSON to the server as the given user and returns the answer.
        /// </summary>
        public string Post(string path, string json, string user, string password)
        {
            using (var client = new HttpClient())
            {
                var request = new HttpRequestMessage(HttpMethod.Post, Url + path)
                {
                    Content = new StringContent(json, Encoding.UTF8, "application/json")
                };
                // Basic credentials are the base64 of user:password in UTF-8; for example, user u
                // with password p gives dTpw.
                request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic",
                    Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password)));
                var response = client.SendAsync(request).Result;
                response.EnsureSuccessStatusCode();
                return response.Content.ReadAsStringAsync().Result;
            }
        }

        public void Dispose()
        {
            if (!process.HasExited)
                process.Kill(true);
            process.Dispose();
        }
    }
}
