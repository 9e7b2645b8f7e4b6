/*
 * Builds requests against a server whose host and port come from HttpServerSettings, and sends
 * them with one retry. The senders take a factory instead of a message, because an
 * HttpRequestMessage can be sent only once and each retry builds a new one. SendRequest and
 * SendRequestAsync share one static client with a five-second timeout, while
 * SendRequestWithTimeout makes its own client on each call. When a send throws and the route is
 * local, the engine is started and the send is tried again; otherwise null is returned.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using JalraLia.NET.Common.Utils;
using Newtonsoft.Json;
using reWASDCommon.Utils;

namespace reWASDCommon.Network.HTTP;

public class HttpUtils
{
    /// <summary>
    /// Public and mutable; its timeout and connection header are set once, by the static
    /// constructor, before first use.
    /// </summary>
    public static HttpClient client = new HttpClient();
    /// <summary>
    /// Error body holding a single Message, marked for both DataContract and Json.NET
    /// serialization.
    /// </summary>
    [DataContract, JsonObject(MemberSerialization.OptOut)]
    public class ErrorMessage
    {
        [DataMember]
        public string Message { get; set; }
    }

    static HttpUtils()
    {
        // A send that runs past five seconds is canceled and throws, which SendRequest handles as
        // a failure.
        client.Timeout = new TimeSpan(0, 0, 5);
        // Each request asks the server to close the connection after responding.
        client.DefaultRequestHeaders.ConnectionClose = true;
    }

    /// <summary>
    /// The route is appended right after the trailing slash of the base address, so a route that
    /// starts with a slash produces a double slash.
    /// </summary>
    public static HttpRequestMessage GetPostRequest(string json, string route)
    {
        var httpContent = new StringContent(json, Encoding.UTF8, "application/json");
        return new HttpRequestMessage(HttpMethod.Post, GetServerAddress() + route) { Content = httpContent };
    }

    /// <summary>
    /// GET counterpart of GetPostRequest, with no body.
    /// </summary>
    public static HttpRequestMessage GetRequest(string route)
    {
        return new HttpRequestMessage(HttpMethod.Get, GetServerAddress() + route);
    }

    /// <summary>
    /// Starts the send without awaiting it, so only exceptions thrown synchronously by requestFunc
    /// or SendAsync are swallowed here, and the response is never read.
    /// </summary>
    public static void SendRequestAsync(Func<HttpRequestMessage> requestFunc)
    {
        try
        {
            client.SendAsync(requestFunc());
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Same two-attempt flow as SendRequest, but on a new client for each call whose timeout is
    /// secTimeout seconds; for example, 30 gives 00:00:30.
    /// </summary>
    public static async Task<HttpResponseMessage?> SendRequestWithTimeout(Func<HttpRequestMessage> requestFunc, int secTimeout)
    {
        HttpClient clientTimout = new HttpClient();
        clientTimout.DefaultRequestHeaders.ConnectionClose = true;
        clientTimout.Timeout = new TimeSpan(0, 0, secTimeout);
        // At most two attempts; the second runs only after a local engine start returned true.
        for (int i = 0; i < 2; i++)
        {
            try
            {
                return await clientTimout.SendAsync(requestFunc());
            }
            catch (Exception e)
            {
                Tracer.TraceException(e, "SendRequestWithTimeout");
                // A route that is not local gives up at once and returns null.
                var isLocalRoute = HttpServerSettings.GetIsLocalRoute();
                if (isLocalRoute)
                {
                    bool res = await UtilsCommon.TryRunEngine(true);
                    // When the engine cannot be started, no retry follows and null is returned.
                    if (!res)
                        return null;
                }
                else
                    return null;
            }
        }

        // Reached only when both attempts threw and the engine start after the second attempt
        // succeeded.
        return null;
    }

    /// <summary>
    /// Returns the response for any status code, because SendAsync does not throw on error
    /// statuses, or returns null when sending failed and no retry remains.
    /// </summary>
    public static async Task<HttpResponseMessage?> SendRequest(Func<HttpRequestMessage> requestFunc)
    {
        for (int i = 0; i < 2; i++)
        {
            try
            {
                return await client.SendAsync(requestFunc());
            }
            catch (Exception e)
            {
                Tracer.TraceException(e, "SendRequest");
                var isLocalRoute = HttpServerSettings.GetIsLocalRoute();
                if (isLocalRoute)
                {
                    bool res = await UtilsCommon.TryRunEngine(true);
                    if (!res)
                        return null;
                }
                else
                    return null;
            }
        }

        return null;
    }

    /// <summary>
    /// The version path segment is HttpConstants.VERSION, the same value HttpVersion.Version holds.
    /// </summary>
    private static string GetServerAddress()
    {
        var port = HttpServerSettings.GetPort();
        var host = HttpServerSettings.GetActualLocalRoute();
        // The base address ends in a slash, and the port is formatted as a plain decimal integer.
        return $"http://{host}:{port:D}/{HttpConstants.VERSION}/";
    }
}
