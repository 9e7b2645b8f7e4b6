/*
 * Enumerations for the JSON configuration format. None has explicit values or a converter
 * attribute, so members are numbered 0, 1, 2 in declaration order, and inserting or reordering
 * members changes their numbers.
 */
namespace reWASDConfigJSON_3_0
{
    public enum VirtualDevicePerformanceType
    {
        Normal,

        High,
    }

    public enum LedDefaultMode
    {
        Solid,

        Shimmer,

        Heartbeat,

        Stroboscope,

        Rainbow,
        
        Breath
    }

    public enum Mode
    {
        HoldUntilRelease,

        Onetime,

        Repeat,

        Toggle,

        Turbo,
    }

    public enum RepeatMode
    {
        Fixed,

        Random,
    }

    /// <summary>
    /// Mouse is 1 and Right is 2 here, unlike Stick in the common enums, where Right is 1.
    /// </summary>
    public enum StickEnum
    {
        Left,

        Mouse,

        Right,

        Gyro,

        Additional,
    }

    public enum LeftRightEnum
    {
        Left,

        Right,

        Gyro,
    }

    public enum Direction
    {
        Down,

        Left,

        Right,

        Up,
    }

    public enum Axis
    {
        X,

        Y,
    }

    /// <summary>
    /// Inside this namespace, this Action hides System.Action, so delegate uses here need the full
    /// name.
    /// </summary>
    public enum Action
    {
        Down,

        SingleDown,

        Up,
    }

    public enum ActivatorType
    {
        Single,

        Long,

        Double,

        Triple,

        Release,

        Start,
    }

    public enum ShiftTypeJson
    {
        Default,

        Toggle,

        Unlock,

        RadialMenu,
    }

    public enum IconTypeJson
    {
        Standard,

        User,
    }

    /// <summary>
    /// High comes first, so the values differ from Zone, where Low is 0.
    /// </summary>
    public enum ZoneName
    {
        High,

        Low,

        Med,
    }

    public enum TouchpadMode
    {
        Analog,

        Digital,
    }

    public enum GamepadType
    {
        Ds4,

        The360,

        XboxOneBT,

        NintendoSwitchPro,

        Ds3,
    }

    public enum HardwareDeviceType
    {
        Multimedia,

        Standard,
    }
}
