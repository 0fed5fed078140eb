/*
 * Boots one in-process web host per test run and gives the tests their ways into it. The
 * constructor makes sure something answers on port 5080, starting WeStandIn.dll if nothing does.
 * It then points the connection string at a new SQLite file, builds the factory and logs Client
 * in, so App and Ok calls run on that cookie session. Send turns every reply into a JObject,
 * Resolve reaches ABP's static container, and Hub opens SignalR clients on the same server.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Channels;
using System.Threading.Tasks;
using Abp.Dependency;
using GartaRix.Web;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GartaRix.Tests
{
    /// <summary>
    /// Starts the real host (one per test run: ABP's container is static) on a fresh SQLite file,
    /// with the platform/engine stand-in on 127.0.0.1:5080 and the broker that .ci/run starts.
    /// </summary>
    public class HostFixture : IDisposable
    {
        public WebApplicationFactory<Program> Factory { get; }
        public HttpClient Client { get; }
        private readonly Process _standIn;

        public HostFixture()
        {
            // A listener already on 5080 is reused; _standIn then stays null, so Dispose leaves
            // that process running.
            if (!PortOpen(5080))
            {
                // Goes five levels up from the output folder, then uses the test build's own
                // configuration name: a base directory of test/GartaRix.Tests/bin/Debug/net10.0/
                // yields stubs/WeStandIn/bin/Debug/net10.0/WeStandIn.dll.
                var dll = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/WeStandIn/bin",
                    Path.GetFileName(Path.GetDirectoryName(AppContext.BaseDirectory.TrimEnd('/'))), "net10.0/WeStandIn.dll"));
                _standIn = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --port 5080")
                { WorkingDirectory = Path.GetDirectoryName(dll), UseShellExecute = false, RedirectStandardOutput = true });
                // Redirected output is drained without being awaited, so a full pipe cannot stall
                // the child.
                _standIn.StandardOutput.BaseStream.CopyToAsync(Stream.Null);
                // Waits at most 100 × 100 ms, about ten seconds; if the port stays closed the
                // constructor carries on anyway.
                for (var i = 0; i < 100 && !PortOpen(5080); i++) Task.Delay(100).Wait();
            }
            var db = Path.Combine(Path.GetTempPath(), "gartarix-test-" + Guid.NewGuid().ToString("N") + ".db");
            // Must be set before the factory builds the host, which reads it as
            // ConnectionStrings:Default; a new file name per run keeps each run's data apart.
            Environment.SetEnvironmentVariable("ConnectionStrings__Default", $"Data Source={db};BinaryGUID=False");
            Factory = new WebApplicationFactory<Program>();
            Client = NewClient();
            Login(Client, "admin", "123qwe").Wait();
        }

        public HttpClient NewClient()
        {
            // Each client has its own cookies, so a new one starts anonymous and does not share
            // Client's session.
            return Factory.CreateClient(new WebApplicationFactoryClientOptions { HandleCookies = true });
        }

        public static async Task<JObject> Login(HttpClient client, string userName, string password)
        {
            return await Send(client, HttpMethod.Post, "/api/Account/Login", new { userName, password });
        }

        public T Resolve<T>()
        {
            return IocManager.Instance.Resolve<T>();
        }

        /// <summary>Calls an application service as a page does; returns ABP's envelope.</summary>
        public Task<JObject> App(HttpMethod method, string service, string action, object body = null)
        {
            return Send(Client, method, "/api/services/app/" + service + "/" + action, body);
        }

        public async Task<JToken> Ok(HttpMethod method, string service, string action, object body = null)
        {
            var res = await App(method, service, action, body);
            Assert.True(res.Value<bool>("success"), res.ToString());
            return res["result"];
        }

        public static async Task<JObject> Send(HttpClient client, HttpMethod method, string url, object body)
        {
            // For GET a string body is the query string without the '?': "no=G1" gives url?no=G1;
            // any other body is sent as JSON.
            if (method == HttpMethod.Get && body is string query)
            {
                url += "?" + query;
                body = null;
            }
            var request = new HttpRequestMessage(method, url);
            if (body != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }
            var response = await client.SendAsync(request);
            var text = await response.Content.ReadAsStringAsync();
            // Replies whose text does not start with '{', such as an empty 401 body, become
            // {success:false, status:401, text:""}, so callers can always read success.
            return text.StartsWith("{") ? JObject.Parse(text) : new JObject { ["success"] = false, ["status"] = (int)response.StatusCode, ["text"] = text };
        }

        /// <summary>A started client of the hub at /signalr; each named client method (one argument) writes "name argument" to the channel.</summary>
        public async Task<(HubConnection Connection, Channel<string> Got)> Hub(params string[] names)
        {
            var connection = new HubConnectionBuilder().WithUrl(new Uri(Factory.Server.BaseAddress, "/signalr"), o =>
            {
                o.HttpMessageHandlerFactory = _ => Factory.Server.CreateHandler();
                o.Transports = HttpTransportType.LongPolling;
            }).Build();
            var got = Channel.CreateUnbounded<string>();
            foreach (var name in names)
            {
                // Bound before StartAsync so no early message is lost; a JsonElement prints an
                // object as its raw JSON text.
                connection.On(name, new[] { typeof(JsonElement) }, (args, _) => got.Writer.WriteAsync(name + " " + args[0]).AsTask(), null);
            }
            await connection.StartAsync();
            return (connection, got);
        }

        private static bool PortOpen(int port)
        {
            try
            {
                using (var tcp = new TcpClient())
                {
                    tcp.Connect("127.0.0.1", port);
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            Factory.Dispose();
            // Kills the process only if this fixture started it and it is still running.
            if (_standIn != null && !_standIn.HasExited) _standIn.Kill();
        }
    }

    /// <summary>
    /// Every class marked [Collection("Host")] shares this one fixture, and xUnit runs a
    /// collection's tests one at a time.
    /// </summary>
    [CollectionDefinition("Host")]
    public class HostCollection : ICollectionFixture<HostFixture>
    {
    }
}
