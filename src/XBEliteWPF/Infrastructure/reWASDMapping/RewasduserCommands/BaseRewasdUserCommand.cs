/*
 * Adds a command id and a static command table to BaseRewasdMapping, and exposes fixed table
 * positions as static properties. Binary serialization chains to the base class, so Description
 * and CommandId both round-trip.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands
{
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public partial class BaseRewasdUserCommand : BaseRewasdMapping
    {
        /// <summary>
        /// Filled by the static constructor (BaseRewasdUserCommand.CommandTable.cs); indices are positions in
        /// this table.
        /// </summary>
        public static BaseRewasdUserCommand[] REWASD_USER_COMMAND_TABLE;

        /// <summary>
        /// JSON stores this under "Id", while binary serialization uses "CommandId"; renaming must
        /// keep each key consistent with its own reader.
        /// </summary>
        [JsonProperty("Id")]
        public int CommandId { get; set; }

        protected BaseRewasdUserCommand()
        {
        }

        public BaseRewasdUserCommand(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            SerializationInfoEnumerator enumerator = info.GetEnumerator();
            while (enumerator.MoveNext())
            {
                SerializationEntry entry = enumerator.Current;

                switch (entry.Name)
                {
                    case "CommandId":
                        // The base constructor has already read Description from the same entries;
                        // this pass picks out only CommandId.
                        CommandId = (int)info.GetValue(entry.Name, typeof(int));
                        break;
                }
            }
        }

        //ISerializable
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("CommandId", CommandId);
        }

        /// <summary>
        /// Positions 3 and 4 hold GyroSwitch and TiltReset (ids 4 and 5).
        /// </summary>
        public static BaseRewasdUserCommand SwitchGyroAxis => REWASD_USER_COMMAND_TABLE[3];
        /// <summary>
        /// Each access reads the table as it is at that moment, and throws if the table is null or
        /// has fewer than five entries.
        /// </summary>
        public static BaseRewasdUserCommand ResetTilt => REWASD_USER_COMMAND_TABLE[4];
    }
}
