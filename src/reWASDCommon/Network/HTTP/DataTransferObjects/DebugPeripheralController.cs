/*
 * Describes a peripheral for debugging: its physical type, name, whether a mouse and a keyboard
 * are present, the IsPS2 flag and the vendor id.
 */
namespace reWASDCommon.Network.HTTP.DataTransferObjects;

using System;
using Infrastructure.Enums;
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptOut)]
public class DebugPeripheralController
{
    #region Properties

    public PeripheralPhysicalType Type { get; set; }
    public string Name { get; set; }
    public bool IsMousePresent { get; set; }
    public bool IsKeyboardPresent { get; set; }
    public bool IsPS2 { get; set; }
    public ushort VendorID { get; set; }

    #endregion

    /// <summary>
    /// An optional GUID, left null when none is set.
    /// </summary>
    public Guid? Id { get; set; }
}
