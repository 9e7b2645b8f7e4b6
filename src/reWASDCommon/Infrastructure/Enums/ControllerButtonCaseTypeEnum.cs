namespace reWASDCommon.Infrastructure.Enums;

/// <summary>
/// Layers of the per-button virtual global buttons. The first four are the layer numbers the mask
/// compiler writes for the same buttons (110 to 113, LayerType.JumpToLayerExecuted*); the other
/// two follow on.
/// </summary>
public enum ControllerButtonCaseTypeEnum
{
    JumpToLayerVirtualMapping = 110,
    DoubleActivatorVirtualMapping = 111,
    TripleActivatorVirtualMapping = 112,
    SingleToggleVirtualMapping = 113,
    TouchpadClick,
    UntouchableButton,
}
