/*
 * A system event tagged SystemEventType.LockedKeys that carries a list of bytes. The constructor
 * stores the caller's list reference, so later changes to that list show through.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events.System
{
    [JsonObject]
    public class KeyboardLockedKeysChangedEvent : SystemEvent
    {
        public List<byte> LockedKeys { get; set; }

        public KeyboardLockedKeysChangedEvent(List<byte> lockedKeys) :
            base(SystemEventType.LockedKeys)
        {
            LockedKeys = lockedKeys;
        }
    }
}
