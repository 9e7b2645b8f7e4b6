/*
 * Carries a list of Slot values as a public field serialized to JSON.
 */
using System.Collections.Generic;
using reWASDCommon.Infrastructure.Enums;

namespace reWASDCommon.Network.HTTP.DataTransferObjects;

using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptOut)]
public class LicenseSlotsInfo
{
    public List<Slot> Slots;
}
