// Stand-in for the engine's HTTP server, a host program that is not part of this library.
// A plain loopback server for the tests: it listens on 127.0.0.1 under the version segment that
// HttpUtils puts in front of every route, answers the routes mapped on it with their JSON, and
// reports an unknown route or a handler that throws as {"Message": ...} with an error status, the
// way HttpUtils.ErrorMessage reads it.
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using reWASDCommon.Network.HTTP;

namespace Stubs.EngineHttpServer
{
    public class StandInEngineHttpServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, Func<string, object>> _routes = new Dictionary<string, Func<string, object>>();

        public int Port { get; }

        public StandInEngineHttpServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            _listener.Prefixes.Add($"http://127.0.0.1:{Port}/{HttpConstants.VERSION}/");
            _listener.Start();
            Task.Run(Serve);
        }

        /// <summary>
        /// The handler gets the request body and returns the object sent back as JSON.
        /// </summary>
        public void Map(string method, string route, Func<string, object> handler)
        {
            _routes[method + " " + route] = handler;
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                Answer(context);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var route = context.Request.Url.AbsolutePath.Substring(HttpConstants.VERSION.Length + 2);
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }

            object reply;
            var status = HttpStatusCode.OK;
            if (!_routes.TryGetValue(context.Request.HttpMethod + " " + route, out var handler))
            {
                status = HttpStatusCode.NotFound;
                reply = new { Message = $"No route {context.Request.HttpMethod} {route}" };
            }
            else
            {
                try
                {
                    reply = handler(body);
                }
                catch (Exception ex)
                {
                    status = HttpStatusCode.BadRequest;
                    reply = new { Message = ex.Message };
                }
            }

            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply));
            context.Response.StatusCode = (int)status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
