/*
 * Reports the outcome of an import: the name given to the config, a status and an error text.
 */
namespace reWASDCommon.Network.HTTP.DataTransferObjects;

using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptOut)]
public class ImportConfigResult
{
    public string ImportedConfigName { get; set; }
    public ImportConfigStatus Status { get; set; }
    public string ErrorText { get; set; }
}
