/*
 * Converts one single-press mapping from the 3.0 JSON config into a macro sequence for a button,
 * sets the turbo and toggle flags, and passes the rest of the mapping to the content reader.
 */
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding;
using XBEliteWPF.Infrastructure.reWASDMapping;

namespace reWASDCommon.Infrastructure.JSONModel
{
    public partial class ConfigJSON_3_0
    {
        private void ReadSingleActivator(ref reWASDConfigJSON_3_0.RewasdJson rewasdJson, reWASDConfigJSON_3_0.Mapping single, GamepadButton currButton, ref MacroSequence macroSequence, ref BaseRewasdMapping mappedKey, ref reWASDConfigJSON_3_0.JumpToLayer jumpToLayer, ref bool isTurbo, ref bool isToggle, ref string mappingDescription)
        {
            // A null mapping leaves every ref argument as the caller passed it.
            if (single == null) return;
            // These defaults go by ref to the converter below, which may overwrite them.
            int times = 1;
            int pause = 0;
            int delay = 0;
            // An empty or missing description keeps the caller's existing text.
            if (!string.IsNullOrEmpty(single.Description)) mappingDescription = single.Description;

            // Any missing link in the Condition, Mask or Activator chain passes null for that
            // value.
            var macroSequenceType = ConvertToMacroSequenceType(single.Condition?.Mask?.Activator?.Mode, single.Condition?.Mask?.Activator?.Params?.times, single.Condition?.Mask?.Activator?.Params?.pause, single.Condition?.Mask?.Activator?.Params?.delay, ref isTurbo, ref isToggle, ref times, ref pause, ref delay);
            macroSequence = new MacroSequence(currButton, macroSequenceType, ActivatorType.Single);

            // This must follow the sequence creation, because the content reader fills the new
            // sequence.
            ReadSingleActivatorContent(ref rewasdJson, single, macroSequence, ref mappedKey, ref jumpToLayer, ref isTurbo, ref isToggle, ref mappingDescription);
        }
    }
}
