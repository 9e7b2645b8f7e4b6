/*
 * Maps string keys to player LED settings with change notification. The protected constructor
 * passes the serialization data to the base dictionary so the type can be rebuilt from it.
 */
using System;
using System.Runtime.Serialization;
using JalraLia.NET.Common.Utils;

namespace reWASDCommon.Infrastructure.LED.Settings
{
    [Serializable]
    public class GamepadsPlayerLedDictionary : ObservableDictionary<string, PlayerLedSettings>
    {
        public GamepadsPlayerLedDictionary() { }
        protected GamepadsPlayerLedDictionary(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
