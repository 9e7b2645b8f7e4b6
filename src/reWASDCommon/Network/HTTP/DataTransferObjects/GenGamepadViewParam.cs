/*
 * Parameters for generating a device view: an optional config, the controller types, a DeviceView
 * setting what to draw and which layer and side to show, and a test flag.
 */
using System.Collections.Generic;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure;

namespace reWASDCommon.Network.HTTP.DataTransferObjects;

using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptOut)]
public class GenGamepadViewParam
{
    /// <summary>
    /// A null value means no config is given.
    /// </summary>
    public string? Config { get; set; }
    public List<ControllerTypeEnum> ControllerTypes { get; set; }
    public DeviceView DeviceView { get; set; }

    public bool TestSaveAsImage { get; set; }
}

[JsonObject(MemberSerialization.OptOut)]
public class DeviceView
{
    /// <summary>
    /// All three draw flags default to true when the JSON omits them.
    /// </summary>
    public bool IsDrawGamepads { get; set; } = true;
    public bool IsDrawKeyboard { get; set; } = true;
    public bool IsDrawMouse { get; set; } = true;
    public LayerViews LayerView { get; set; }
    public SideViews SideView { get; set; }
}
