using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.Json.Nodes;

namespace GMA.Tests
{
    /// <summary>
    /// The gym's server stand-in (stubs/Backend), started fresh from its seed for one test on this
    /// process's port; the app's GMA_BASE_PATH points at that port before the app first reads it.
    /// </summary>
    public sealed class Server : IDisposable
    {
        static readonly int port = FreePort();
        readonly Process process;

        static Server() => Environment.SetEnvironmentVariable("GMA_BASE_PATH", $"http://127.0.0.1:{port}/");

        /// <summary>Starts the server; <paramref name="editSeed"/> may change a copy of the seed first.</summary>
        public Server(Action<JsonNode> editSeed = null)
        {
            var dir = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/Backend/bin",
                new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)).Parent.Name, "net10.0"));
            var args = $"\"{Path.Combine(dir, "Backend.dll")}\" --urls http://127.0.0.1:{port}";
            if (editSeed != null)
            {
                var seed = JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "seed.json")));
                editSeed(seed);
                var file = Path.Combine(Path.GetTempPath(), $"gma-seed-{Guid.NewGuid():N}.json");
                File.WriteAllText(file, seed.ToJsonString());
                args += $" --seed \"{file}\"";
            }
            process = Process.Start(new ProcessStartInfo("dotnet", args) { RedirectStandardOutput = true, UseShellExecute = false });
            string line;
            while ((line = process.StandardOutput.ReadLine()) != null && !line.Contains("Now listening on")) { }
            if (line == null)
                throw new InvalidOperationException("the server did not start");
            // The rest of its output is read and dropped, so the server never blocks on it.
            System.Threading.Tasks.Task.Run(() => process.StandardOutput.ReadToEnd());
        }

        /// <summary>What the server holds now (its /_backend/state answer).</summary>
        public JsonNode State()
        {
            using var client = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{port}/") };
            return JsonNode.Parse(client.GetStringAsync("_backend/state").Result);
        }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var free = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return free;
        }

        public void Dispose()
        {
            process.Kill(true);
            process.WaitForExit();
        }
    }
}
