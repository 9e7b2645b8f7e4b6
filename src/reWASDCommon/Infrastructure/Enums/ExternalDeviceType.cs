namespace reWASDCommon.Infrastructure.Enums;

/// <summary>
/// External adapters a virtual gamepad can be sent through.
/// </summary>
public enum ExternalDeviceType
{
    Bluetooth,
    GIMX,
    ESP32,
    ESP32S2,
    ESP32S3,
    ReWASD_Client_Bluetooth,
    ReWASD_Client_Serial,
    USB_To_Serial,
    Pocket_405,
    SIE_MicroPro,
}
