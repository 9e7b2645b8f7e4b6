/*
 * Declares the kinds of user command and the slots a profile can be applied to.
 * RewasdUserCommandType is written to JSON by member name through StringEnumConverter.
 * SlotToApplyProfile has no converter attribute, so Current, Slot1 and Slot2 take the values 0, 1
 * and 2.
 */
using JalraLia.NET.Common.Utils.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace reWASDCommon.Infrastructure.Enums
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum RewasdUserCommandType
    {
        Common = 0,
        RemapOffCommand = 1,
        SimpleServiceUserCommand = 2,
        CMDUserCommand = 3,
        SendComputerToSleepCommand = 4,
        SendComputerToHibernationCommand = 5,
        MacroUserCommand = 6,
        TakeScreenshotCommand = 7,
        KillActiveTaskCommand = 8,
        ServiceHiddenCommand = 9,

        /// <summary>
        /// RadialMenuCommand sits at 101, away from the 0–9 run, so members added as 10 and up
        /// don't clash with it.
        /// </summary>
        RadialMenuCommand = 101,
    }

    public enum SlotToApplyProfile
    {
        Current,
        Slot1,
        Slot2
    }
}
