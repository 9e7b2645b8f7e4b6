/*
 * Rebuilds concrete macro step objects from JSON by reading a "DataType" string in each object and
 * creating the matching subclass. It then lets the serializer fill that object's properties from
 * the same JSON. Reading is the only direction it handles: CanWrite is false, so Json.NET writes
 * these objects with its default serialization.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding;

namespace reWASDCommon.Infrastructure.KeyBindingsModel.MacroBinding
{
    internal class BaseMacroJsonConverter : JsonConverter
    {               

        public override bool CanWrite => false;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {            
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            // The whole object is buffered into a JObject so the discriminator can be read before
            // the target type is chosen, and the same data can be replayed afterwards.
            var jObject = Newtonsoft.Json.Linq.JObject.Load(reader);
            var dataType = jObject["DataType"].Value<string>();

            object baseMacro;

            // Each known name maps to exactly one concrete type. Any other DataType value yields
            // null, so that entry is dropped instead of raising an error.
            if (dataType == "MacroBreak")
                baseMacro = new MacroBreak();
            else if (dataType == "MacroCrutchHoldUntillRelease")
                baseMacro = new MacroCrutchHoldUntillRelease();
            else if (dataType == "MacroGamepadBinding")
                baseMacro = new MacroGamepadBinding();
            else if (dataType == "MacroGamepadStick")
                baseMacro = new MacroGamepadStick();
            else if (dataType == "MacroGamepadStickCompensation")
                baseMacro = new MacroGamepadStickCompensation();
            else if (dataType == "MacroKeyBinding")
                baseMacro = new MacroKeyBinding();
            else if (dataType == "MacroPause")
                baseMacro = new MacroPause();
            else if (dataType == "MacroRumble")
                baseMacro = new MacroRumble();
            else if (dataType == "MacroTouchSwipe")
                baseMacro = new MacroTouchSwipe();
            else if (dataType == "MacroTouchZoom")
                baseMacro = new MacroTouchZoom();
            else
                return null;

            // Populate fills the instance already created rather than constructing a new one, so
            // the concrete type chosen above is kept.
            serializer.Populate(jObject.CreateReader(), baseMacro);

            return baseMacro;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            JObject jo = JObject.FromObject(value);           

            jo.WriteTo(writer);
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(BaseMacro).IsAssignableFrom(objectType);
        }
    }
}
