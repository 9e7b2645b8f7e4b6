/*
 * System buttons; InvalidButton is 0, which is also the default value of an unset field.
 */
namespace reWASDCommon.Infrastructure.Enums
{
    public enum SystemButton
    {
        InvalidButton = 0,
        Power = 1, // Power key
        Sleep = 2, // Sleep key
        DismissNotification = 3,
        Wake = 4
    }
}
