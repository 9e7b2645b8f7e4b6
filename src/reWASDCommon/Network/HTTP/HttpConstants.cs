/*
 * Holds the HTTP interface version as a const. Referencing assemblies copy the value at build
 * time.
 */
namespace reWASDCommon.Network.HTTP;

public static class HttpConstants
{
    public const string VERSION = "v1.8";
}
