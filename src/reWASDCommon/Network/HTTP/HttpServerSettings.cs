using System.Net;
using JalraLia.NET.Common.Utils;

namespace reWASDCommon.Network.HTTP;

/// <summary>
/// Where the engine's HTTP server is reached: the Config values HttpServerRoute and HttpServerPort,
/// by default this machine's loopback address on DEFAULT_PORT.
/// </summary>
public static class HttpServerSettings
{
    public const string CONFIG_PATH = "Config";
    public const string ROUTE_VALUE_NAME = "HttpServerRoute";
    public const string PORT_VALUE_NAME = "HttpServerPort";

    public const string DEFAULT_ROUTE = "127.0.0.1";
    public const int DEFAULT_PORT = 8669;

    public static int GetPort()
    {
        return RegistryHelper.GetValue(CONFIG_PATH, PORT_VALUE_NAME, DEFAULT_PORT, false);
    }

    public static string GetActualLocalRoute()
    {
        return RegistryHelper.GetString(CONFIG_PATH, ROUTE_VALUE_NAME, DEFAULT_ROUTE, false);
    }

    /// <summary>
    /// True when the route names this machine, so a failed call may start the engine here.
    /// </summary>
    public static bool GetIsLocalRoute()
    {
        var route = GetActualLocalRoute();
        return route.Equals("localhost", System.StringComparison.OrdinalIgnoreCase)
            || (IPAddress.TryParse(route, out var address) && IPAddress.IsLoopback(address));
    }
}
