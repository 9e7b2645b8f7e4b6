/*
 * Carries an ID and a remap bundle for an enable-remap request.
 */
using XBEliteWPF.Infrastructure;

namespace reWASDCommon.Network.HTTP.DataTransferObjects;

using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptOut)]
public class EnableRemapInfo
{
    public string ID { get; set; }
    public EnableRemapBundle Bundle { get; set; }
    /// <summary>
    /// Defaults to true when the JSON omits it.
    /// </summary>
    public bool RemapNoToggled { get; set; } = true;
}
