/*
 * Plain public fields, all read and written by Json.NET, since OptOut serializes every public
 * member unless marked otherwise.
 */
using Newtonsoft.Json;
using static System.Net.Mime.MediaTypeNames;

namespace reWASDEngine.Services.HttpServer.Data
{
    [JsonObject(MemberSerialization.OptOut)]
    public class GenerateXPSFromConfigInfo
    {
        public string? ConfigPath;
        public string? ConfigName;

        public string? GamepadID;

        public bool IsBlack;

        public bool IsMappings;
    }
}
