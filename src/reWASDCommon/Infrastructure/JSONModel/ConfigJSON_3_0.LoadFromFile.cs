/*
 * Loads version 3.0 JSON config documents and turns their parts into the binding model. Text comes
 * from memory, from an embedded resource for three fixed names, or from disk through
 * DSUtils.WaitForFile, and is deserialized into RewasdJson. The text can also be checked against
 * the schema held in the shared _jsonSchema and _jsonSchemaInit fields. Version and app name are
 * read through the private LoadFromFile pair. Per-button readers fill the Single activator first,
 * then every other activator type from a mapping list. Further helpers copy rumble, touchpad and
 * adaptive trigger values through ref parameters or into the group object they are given.
 */
using JalraLia.NET.Common.Utils;
using BelsaZo;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB;
using XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Infrastructure.reWASDMapping;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.Wrappers;
using XBEliteWPF.Utils.XBUtilModel;

namespace reWASDCommon.Infrastructure.JSONModel {
    public partial class ConfigJSON_3_0 {

        /// <summary>
        /// Parses a config held in memory and fills configData through ReadBindingsInternal,
        /// returning true only when that call does. The out exception is set only when
        /// deserializing or reading throws. Rejected content (empty, wrong first character, null
        /// parse result) returns false with exception null, so callers can tell the two cases
        /// apart.
        /// </summary>
        public  bool ReadBindingsFromJsonContent(string jsonContent, XBEliteWPF.Infrastructure.KeyBindingsModel.ConfigData configData, bool loadOnlyMetadata, out Exception exception, XBEliteWPF.Infrastructure.JsonInfo jsonInfo = null, bool readRadialMenuPreset = false)
        {
            exception = null;

            if(string.IsNullOrEmpty(jsonContent)) {
                Tracer.TraceWrite("ConfigJSON_3_0: ReadBindingsFromJsonContent: Error! JsonContent is null or empty", false);
                return false;
            }

            // Only a leading '{' is accepted, with nothing before it: "{...}" goes on to parsing,
            // while " {...}" or "[...]" returns false without parsing.
            if(jsonContent[0] != '{') {
                Tracer.TraceWrite("ConfigJSON_3_0: ReadBindingsFromJsonContent: Error! JsonContent has invalid first char", false);
                return false;
            }
            
            reWASDConfigJSON_3_0.RewasdJson rewasdJson = null;
            try
            {
                // FromJson exceptions are caught here, so a malformed document becomes a false
                // return plus the exception instead of a throw.
                rewasdJson = reWASDConfigJSON_3_0.RewasdJson.FromJson(jsonContent);
            }
            catch (Exception e)
            {
                exception = e;

                Tracer.TraceException(e, "ReadBindingsFromJsonContent");
                Tracer.TraceWrite($"ConfigJSON_3_0: ReadBindingsFromJsonContent: Exception: {e.Message}", false);
                return false;
            }

            if(rewasdJson == null) {
                Tracer.TraceWrite("ConfigJSON_3_0: ReadBindingsFromJsonContent: Error! RewasdJson is null", false);
                return false;
            }

            try
            {
                // Any exception raised while mapping the parsed object into configData is caught
                // below and reported the same way as a parse failure.
                return ReadBindingsInternal(rewasdJson, configData, loadOnlyMetadata, jsonInfo, "", readRadialMenuPreset);
            }
            catch(Exception e)
            {
                exception = e;
                Tracer.TraceException(e, "ReadBindingsFromJsonContent");
                Tracer.TraceWrite($"ConfigJSON_3_0: ReadBindingsFromJsonContent: Exception: {e.Message}", false);
            }
            return false;
        }

        /// <summary>
        /// Validates a config file on disk against _jsonSchema and returns the validator's IsValid.
        /// It returns false when the schema cannot be initialized, the file cannot be opened, or
        /// parsing or validation yields null.
        /// </summary>
        public bool SchemaValidateConfig(string fileName)
        {
            // A normal initialization comes first. The forced call below runs only if the shared
            // _jsonSchemaInit flag is still false afterwards, giving exactly one retry before the
            // method gives up.
            InitJsonSchema(false);


            if (!_jsonSchemaInit)
            {
                Tracer.TraceWrite($"SchemaValidateConfig: JsonSchemaInit is FALSE -> force InitJsonSchema()", false);

                InitJsonSchema(true);
                if (!_jsonSchemaInit)
                {
                    Tracer.TraceWrite($"SchemaValidateConfig: Error! JsonSchemaInit is FALSE", false);
                    return false;
                }
            }
            
            FileStream fs = null;
            StreamReader reader = null;
            
            // There is no catch block, so exceptions from opening, reading, parsing or validating
            // reach the caller. The finally block still disposes the stream and reader on every
            // path.
            try
            {
                // WaitForFile returns null when the file cannot be opened for reading with read
                // sharing, and the method then returns false without reading anything.
                fs = DSUtils.WaitForFile(fileName, FileMode.Open, FileAccess.Read, FileShare.Read, 50, 100);
                if (fs == null)
                {
                    Tracer.TraceWrite($"SchemaValidateConfig: Error! WaitForFile({fileName}) return NULL", false);
                    return false;
                }
                

                reader = new StreamReader(fs);

                string json = reader.ReadToEnd();
                // The reader and stream are closed as soon as the text is in memory, releasing the
                // file before parsing; the finally block disposes them again on every exit path.
                reader.Close();
                fs.Close();

                // Manatee.Json parses the text into its own generic value tree, which the schema
                // validator checks independently of the RewasdJson model.
                Manatee.Json.JsonValue jsonValue = Manatee.Json.JsonValue.Parse(json);
                if (jsonValue != null)
                {
                    Manatee.Json.Schema.SchemaValidationResults validResults = _jsonSchema.Validate(jsonValue);
                    if (validResults != null)
                    {
                        Tracer.TraceWrite($"SchemaValidateConfig: JsonSchema.Validate() return {validResults.IsValid}", false);
                        return validResults.IsValid;
                    }

                    Tracer.TraceWrite($"SchemaValidateConfig: Error! JsonSchema.Validate() return NULL", false);
                }

                Tracer.TraceWrite($"SchemaValidateConfig: Error! JsonValue.Parse() return NULL", false);
            }
            finally
            {
                fs?.Dispose();
                reader?.Dispose();
            }
            return false;
        }


        // do not make this function static! it's used as a factory!!!
        public double GetVersionFromFile(string fileName)
        {
            // Returns the file's SchemaVersion, or 0 when loading threw, produced no object, or
            // the version is not positive. For a missing file, WaitForFile gives null, so
            // LoadFromFile returns false with no exception. The early return is then skipped, but
            // rewasdJson is null and 0 is returned anyway.
            reWASDConfigJSON_3_0.RewasdJson rewasdJson = null;
            Exception e;
            // Only a failure that carried an exception returns here; a failure without an
            // exception falls through to the null check below.
            if (!LoadFromFile(fileName, out rewasdJson, out e) && e != null)
            {
                return 0;
            }

            if (rewasdJson != null && rewasdJson.SchemaVersion > 0)
            {
                return rewasdJson.SchemaVersion;
            }
            
            return 0;
        }


        // do not make this function static! it's used as a factory!!!
        public string GetAppNameFromFile(string fileName)
        {
            // appName starts empty, so every failure path and a config whose AppName is null or
            // empty all yield "".
            string appName = "";

            reWASDConfigJSON_3_0.RewasdJson rewasdJson = null;
            Exception e;
            // As in GetVersionFromFile, only a failure that carries an exception returns early. A
            // load that produced no object without an exception goes on to JsonGetConfig with
            // rewasdJson still null.
            if (!LoadFromFile(fileName, out rewasdJson, out e) && e != null)
            {
                return "";
            }

            reWASDConfigJSON_3_0.RewasdJsonConfig rewasdJsonConfig = JsonGetConfig(ref rewasdJson, false);
            // The null-conditional access covers a null result from JsonGetConfig as well as a
            // null AppName.
            if (!string.IsNullOrEmpty(rewasdJsonConfig?.AppName))
            {
                appName = rewasdJsonConfig.AppName;
            }

            return appName;
        }


        /// <summary>
        /// Wraps the single-argument loader. It returns true only when an object was deserialized
        /// and turns any exception into the out parameter with a false return. It returns false
        /// with no exception for a null or empty file name, or when the loader yields null.
        /// </summary>
        private bool LoadFromFile(string fileName, out reWASDConfigJSON_3_0.RewasdJson obj, out Exception exception)
        {
            exception = null;
            obj       = null;
            
            // try to load as JSON file
            if (!string.IsNullOrEmpty(fileName))
            {
                try
                {
                    obj = LoadFromFile(fileName);
                    return obj != null;
                }
                catch (Exception e)
                {
                    exception = e;
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Reads the config text from an embedded resource or from disk and deserializes it.
        /// Exceptions from reading or from FromJson are not caught here; the wrapper above catches
        /// them.
        /// </summary>
        private reWASDConfigJSON_3_0.RewasdJson LoadFromFile(string fileName)
        {
            FileStream fs     = null;
            StreamReader reader = null;
            string       json   = "";
            
            try
            {
                // The match is on the exact string passed in, so only these bare names come from
                // resources. A path such as "Profiles\Default.rewasd" matches none of the three
                // and is read from disk instead.
                if(fileName == "LizardMode.rewasd" || fileName == "SteamDeckLizardMode.rewasd" || fileName == "Default.rewasd")
                {
                    // internal lizard mode from resource!

                    Assembly assembly = Assembly.GetExecutingAssembly();

                    Stream lizardModeStream = null;
                    switch (fileName)
                    {
                        case "LizardMode.rewasd":
                            lizardModeStream = assembly.GetManifestResourceStream("reWASDCommon.Profiles.LizardMode.rewasd");
                            break;
                        case "SteamDeckLizardMode.rewasd":
                            lizardModeStream = assembly.GetManifestResourceStream("reWASDCommon.Profiles.SteamDeckLizardMode.rewasd");
                            break;
                        case "Default.rewasd":
                            lizardModeStream = assembly.GetManifestResourceStream("reWASDCommon.Profiles.Default.rewasd");
                            break;
                    }
                    
                    // When the resource is not found, json stays the empty string and is still
                    // passed to FromJson below.
                    if(lizardModeStream != null) {
                        // open stream
                        reader = new StreamReader(lizardModeStream);
                        json   = reader.ReadToEnd();
                        Tracer.TraceWrite($"ReadBindingsFromFile: LoadFromFile: LizardMode config loaded from resources", false);

                        reader.Close();
                    }

                }
                else
                {
                    // Uses the same open call as SchemaValidateConfig. A null stream becomes a
                    // null result, which the wrapper reports as failure with no exception.
                    fs = DSUtils.WaitForFile(fileName, FileMode.Open, FileAccess.Read, FileShare.Read, 50, 100);
                    if (fs == null)
                    {
                        return null;
                    }
                    
                    reader = new StreamReader(fs);
                    json   = reader.ReadToEnd();
                    reader.Close();
                    fs.Close();
                }

                return reWASDConfigJSON_3_0.RewasdJson.FromJson(json);
            }
            finally
            {
                fs?.Dispose();
                reader?.Dispose();
            }
        }

        /// <summary>
        /// Reads the Single activator of one button. ReadSingleActivator receives the locals by
        /// reference; this method then turns the mapping, macro, turbo and toggle flags, jump and
        /// description left in them into the button's Single entry in ActivatorXBBindingDictionary.
        /// </summary>
        private void ReadGemapadButtonSingleActivator(ref reWASDConfigJSON_3_0.RewasdJson rewasdJson, ref BaseXBBindingCollection bindings, reWASDConfigJSON_3_0.Mapping mapping, Enums.GamepadButton button, GamepadButtonDescription curButtonDescription, string mappingDescription)
        {
            BaseRewasdMapping rewasdMapping = null;
            MacroSequence macroSequence = null;

            reWASDConfigJSON_3_0.JumpToLayer jumpToLayer = null;

            bool turboFlagForCompiler   = false;
            bool toggleFlagForCompiler  = false;

            ReadSingleActivator(ref rewasdJson, mapping, button, ref macroSequence, ref rewasdMapping, ref jumpToLayer, ref turboFlagForCompiler, ref toggleFlagForCompiler, ref mappingDescription);

            // Keys are fixed before the validity test, so IsMacroSequenceValid judges the adjusted
            // sequence.
            macroSequence?.FixMacroSequenceKeys();

            // A binding is created only for a direct mapping or a valid macro. With neither,
            // nothing new is stored here, but the description and jump steps below still index the
            // Single entry.
            if(rewasdMapping != null || ((macroSequence != null) && macroSequence.IsMacroSequenceValid()))
            {
                XBBinding xbBinding = bindings[button]; // just link

                xbBinding.ActivatorXBBindingDictionary[Enums.ActivatorType.Single] = new ActivatorXBBinding(curButtonDescription.Button, Enums.ActivatorType.Single, macroSequence, rewasdMapping, mappingDescription);

                if(rewasdMapping != null)
                {
                    // A direct mapping that comes with an empty macro sequence is stored with
                    // HoldUntilRelease as its macro type.
                    if (((macroSequence != null) && macroSequence.Count == 0))
                    {
                        xbBinding.ActivatorXBBindingDictionary[Enums.ActivatorType.Single].MacroSequence.MacroSequenceType = Enums.MacroSequenceType.HoldUntilRelease;
                    }
                }

                xbBinding.SingleActivator.SetIsTurboLocal(turboFlagForCompiler);
                xbBinding.SingleActivator.SetIsToggleLocal(toggleFlagForCompiler);

                xbBinding.SingleActivator.turboFlagForCompiler  = turboFlagForCompiler;
                xbBinding.SingleActivator.toggleFlagForCompiler = toggleFlagForCompiler;

                // With turbo or toggle on, the macro is forced to run once with no interval: a
                // sequence read with RepeatCount 5 ends with RepeatCount 1 and RepeatInterval 0.
                // TurboDelay is copied only for turbo, and only when a macro sequence exists.
                if (turboFlagForCompiler || toggleFlagForCompiler)
                {
                    if (turboFlagForCompiler)
                    {
                        if (macroSequence != null) xbBinding.SingleActivator.TurboDelay = (uint)macroSequence.TurboDelay;
                    }
                    xbBinding.SingleActivator.MacroSequence.RepeatCount    = 1;
                    xbBinding.SingleActivator.MacroSequence.RepeatInterval = 0;
                }
            }

            if (!string.IsNullOrEmpty(mappingDescription)) // add description for any possible binding
            {
                bindings[button].ActivatorXBBindingDictionary[Enums.ActivatorType.Single].Description = mappingDescription;
            }

            if (jumpToLayer != null)
            {
                // Only layers 0 through 19 are accepted; a layer such as 25 drops the whole jump,
                // including its delay and postpone. With Layer 3, Delay 200 and Postpone true, the
                // result is JumpToShift 3, DelayBerforeJump 200 and both flags true. With Delay 0
                // or null, Postpone is ignored even when true.
                if (jumpToLayer.Layer >= 0 && jumpToLayer.Layer <= 19)
                {
                    bindings[button].ActivatorXBBindingDictionary[Enums.ActivatorType.Single].JumpToShift = (int)jumpToLayer.Layer;
                
                    if (jumpToLayer.Delay != null && jumpToLayer.Delay > 0) // no need to set false
                    {
                        bindings[button].ActivatorXBBindingDictionary[Enums.ActivatorType.Single].DelayBerforeJump = (int)jumpToLayer.Delay;
                        bindings[button].ActivatorXBBindingDictionary[Enums.ActivatorType.Single].IsDelayBerforeJumpChecked = true;
                    
                        if (jumpToLayer.Postpone != null && jumpToLayer.Postpone == true) // no need to set false
                        {
                            bindings[button].ActivatorXBBindingDictionary[Enums.ActivatorType.Single].IsPostponeMapping = true;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Reads every activator except Single for one button from the mappings list. Each pass
        /// picks the first mapping whose condition mask names the current activator type, then
        /// stores the result with the same rules as the Single path.
        /// </summary>
        private void ReadGamepadButtonOtherActivators(ref reWASDConfigJSON_3_0.RewasdJson rewasdJson, ref BaseXBBindingCollection bindings, List<reWASDConfigJSON_3_0.Mapping> mappings, Enums.GamepadButton button, GamepadButtonDescription curButtonDescription)
        {
            // A null list means the button has no extra activators to read.
            if(mappings == null) {
                return;
            }            

            // Enum.GetValues yields every member of ActivatorType. For Single and any member
            // missing from the switch, mapping stays null, so that pass does nothing.
            foreach(Enums.ActivatorType t in Enum.GetValues(typeof(Enums.ActivatorType))) {

                BaseRewasdMapping rewasdMapping    = null;
                MacroSequence     macroSequence    = null;
                
                bool turboFlagForCompiler   = false;
                bool toggleFlagForCompiler  = false;
                
                reWASDConfigJSON_3_0.Mapping mapping = null;

                reWASDConfigJSON_3_0.JumpToLayer jumpToLayer = null;

                string mappingDescription = "";
                
                switch (t) 
                {
                    case Enums.ActivatorType.Long:
                        // Find returns only the first match, so a second mapping with the same
                        // activator type (for example, two Long mappings) is ignored. A mapping
                        // with no condition, mask or activator never matches, because the
                        // null-conditional chain yields null.
                        mapping = mappings.Find((reWASDConfigJSON_3_0.Mapping x) => {
                            return x.Condition?.Mask?.Activator?.Type == reWASDConfigJSON_3_0.ActivatorType.Long;
                        });
                        break;
                    case Enums.ActivatorType.Double:
                        mapping = mappings.Find((reWASDConfigJSON_3_0.Mapping x) => {
                            return x.Condition?.Mask?.Activator?.Type == reWASDConfigJSON_3_0.ActivatorType.Double;
                        });
                        break;
                    case Enums.ActivatorType.Triple:
                        mapping = mappings.Find((reWASDConfigJSON_3_0.Mapping x) => {
                            return x.Condition?.Mask?.Activator?.Type == reWASDConfigJSON_3_0.ActivatorType.Triple;
                        });
                        break;
                    case Enums.ActivatorType.Start:
                        mapping = mappings.Find((reWASDConfigJSON_3_0.Mapping x) => {
                            return x.Condition?.Mask?.Activator?.Type == reWASDConfigJSON_3_0.ActivatorType.Start;
                        });
                        break;
                    case Enums.ActivatorType.Release:
                        mapping = mappings.Find((reWASDConfigJSON_3_0.Mapping x) => {
                            return x.Condition?.Mask?.Activator?.Type == reWASDConfigJSON_3_0.ActivatorType.Release;
                        });
                        break;
                
                }

                if (mapping != null && (t != Enums.ActivatorType.Single)) // no need to lookig for Single this time - cause it's readed in ReadGemapadButtonSingleActivator()
                {
                    // The locals passed by reference are re-created on each pass, so no mapping,
                    // macro or flag carries over from one activator type to the next.
                    ReadOtherActivators(ref rewasdJson, t, mapping, button, ref macroSequence, ref rewasdMapping, ref jumpToLayer, ref turboFlagForCompiler, ref toggleFlagForCompiler, ref mappingDescription);
                    
                    macroSequence?.FixMacroSequenceKeys();

                    // As for Single, a binding is created for a direct mapping or a valid macro.
                    // Description and jump then index the existing entry for t.
                    if (rewasdMapping != null || ((macroSequence != null) && macroSequence.IsMacroSequenceValid())) 
                    {
                        bindings[button].ActivatorXBBindingDictionary[t] = new ActivatorXBBinding(curButtonDescription.Button, t, macroSequence, rewasdMapping, mappingDescription);

                        bindings[button].ActivatorXBBindingDictionary[t].SetIsTurboLocal(turboFlagForCompiler);
                        bindings[button].ActivatorXBBindingDictionary[t].SetIsToggleLocal(toggleFlagForCompiler);

                        bindings[button].ActivatorXBBindingDictionary[t].turboFlagForCompiler  = turboFlagForCompiler;
                        bindings[button].ActivatorXBBindingDictionary[t].toggleFlagForCompiler = toggleFlagForCompiler;

                        if(turboFlagForCompiler || toggleFlagForCompiler) // no need set false
                        {
                            // TurboDelay is copied for Long, Double, Triple and Start but not for
                            // Release, where it stays as the new binding was constructed.
                            if((turboFlagForCompiler && (t == Enums.ActivatorType.Long || t == Enums.ActivatorType.Double || t == Enums.ActivatorType.Triple || t == Enums.ActivatorType.Start)))
                            {
                                bindings[button].ActivatorXBBindingDictionary[t].TurboDelay = (uint)macroSequence.TurboDelay;
                            }
                            
                            // As on the Single path, turbo or toggle forces the macro to run
                            // exactly once with no interval.
                            bindings[button].ActivatorXBBindingDictionary[t].MacroSequence.RepeatCount    = 1;
                            bindings[button].ActivatorXBBindingDictionary[t].MacroSequence.RepeatInterval = 0;
                        }
                    }

                    if (!string.IsNullOrEmpty(mappingDescription)) // add description for any possible binding
                    {
                        bindings[button].ActivatorXBBindingDictionary[t].Description = mappingDescription;
                    }


                    if (jumpToLayer != null)
                    {
                        // Uses the same 0 to 19 layer range as the Single path, and Postpone is
                        // honoured only when a positive delay is present.
                        if (jumpToLayer.Layer >= 0 && jumpToLayer.Layer <= 19)
                        {
                            bindings[button].ActivatorXBBindingDictionary[t].JumpToShift = (int)jumpToLayer.Layer;
                        
                            if (jumpToLayer.Delay != null && jumpToLayer.Delay > 0) // no need to set false
                            {
                                bindings[button].ActivatorXBBindingDictionary[t].DelayBerforeJump = (int)jumpToLayer.Delay;
                                bindings[button].ActivatorXBBindingDictionary[t].IsDelayBerforeJumpChecked = true;
                            
                                if (jumpToLayer.Postpone != null && jumpToLayer.Postpone == true) // no need to set false
                                {
                                    bindings[button].ActivatorXBBindingDictionary[t].IsPostponeMapping = true;
                                }
                            }
                        }
                    }

                }
            }

        }


        /// <summary>
        /// Resets all five outputs to zero, then fills them from the rumble element. isZeroRumble
        /// is never set to true here; it is only cleared when there is no rumble or duration, the
        /// duration is zero, or all four amplitudes end up zero. Callers must therefore preset it.
        /// </summary>
        private void ReadGamepadRumble(reWASDConfigJSON_3_0.Rumble rumble, ref bool isZeroRumble, ref uint rumbleDuration, ref byte rumbleLeftMotorSpeed, ref byte rumbleRightMotorSpeed, ref byte rumbleLeftTriggerSpeed, ref byte rumbleRightTriggerSpeed)
        {
            rumbleLeftTriggerSpeed = 0;
            rumbleRightTriggerSpeed = 0;
            rumbleLeftMotorSpeed = 0;
            rumbleRightMotorSpeed = 0;
            rumbleDuration = 0u;

            
            if (rumble != null && rumble.Duration != null) {

                // Convert.ToUInt32 throws OverflowException for a negative duration or one above
                // uint.MaxValue.
                rumbleDuration = Convert.ToUInt32(rumble.Duration);

                if (rumbleDuration == 0u) {
                    isZeroRumble = false;
                }


                if (rumble.Amplitude != null) {
                    // Convert.ToByte throws OverflowException outside 0 to 255, so only 101 to 255
                    // reach the clamp: 150 becomes 100, 60 stays 60 and 300 throws. The other
                    // three amplitudes follow the same rule.
                    if (rumble.Amplitude.Motor?.Left != null) {
                        long t = (long)rumble.Amplitude.Motor?.Left;
                        rumbleLeftMotorSpeed = Convert.ToByte(t);
                        if (rumbleLeftMotorSpeed > (100)) {
                            rumbleLeftMotorSpeed = (100);
                        }
                    }

                    if (rumble.Amplitude.Motor?.Right != null) {
                        long t2 = (long)rumble.Amplitude.Motor?.Right;
                        rumbleRightMotorSpeed = Convert.ToByte(t2);
                        if (rumbleRightMotorSpeed > (100)) {
                            rumbleRightMotorSpeed = (100);
                        }
                    }

                    if (rumble.Amplitude.Trigger?.Left != null) {
                        long t3 = (long)rumble.Amplitude.Trigger?.Left;
                        rumbleLeftTriggerSpeed = Convert.ToByte(t3);
                        if (rumbleLeftTriggerSpeed > (100)) {
                            rumbleLeftTriggerSpeed = (100);
                        }
                    }

                    if (rumble.Amplitude.Trigger?.Right != null) {
                        long t4 = (long)rumble.Amplitude.Trigger?.Right;
                        rumbleRightTriggerSpeed = Convert.ToByte(t4);
                        if (rumbleRightTriggerSpeed > (100)) {
                            rumbleRightTriggerSpeed = (100);
                        }
                    }

                    // All four amplitudes at zero clear isZeroRumble, while rumbleDuration keeps
                    // the value already read.
                    if (rumbleLeftTriggerSpeed == 0 && rumbleRightTriggerSpeed == 0 && rumbleLeftMotorSpeed == 0 && rumbleRightMotorSpeed == 0) {
                        isZeroRumble = false;
                    }
                }
                else if (rumbleDuration > 0u) {
                    rumbleLeftMotorSpeed = (80);
                    rumbleRightMotorSpeed = (80);
                }
            }
            else {
                isZeroRumble = false;
                return;
            }
        }


        /// <summary>
        /// Copies one touchpad element into touchpadGroup. Mode flags come first, then digital-only
        /// or analog-only settings, then sensitivity and rotation for either mode.
        /// someButtonsMapped is only ever set to true, never cleared, so it accumulates across
        /// calls.
        /// </summary>
        private void ReadBaseTrackPad(XBEliteWPF.Infrastructure.KeyBindingsModel.XBBindingDirectionalGroups.BaseTouchpadDirectionalGroup touchpadGroup, ref reWASDConfigJSON_3_0.TouchpadElement touchpadElement, ref bool someButtonsMapped) {
            if(touchpadElement == null) {
                return;
            }

            // Each mode only sets its own flag to true and never clears the other. The blocks
            // below test the group's flags, so a flag already set on the group before this call
            // also enables its block.
            switch (touchpadElement.Mode) {
			    case reWASDConfigJSON_3_0.TouchpadMode.Analog:
				    touchpadGroup.TouchpadAnalogMode = true;
				    break;
			    case reWASDConfigJSON_3_0.TouchpadMode.Digital:
				    touchpadGroup.TouchpadDigitalMode = true;
                    break;
                default:
                    break;
            }
        
            if (touchpadGroup.TouchpadDigitalMode) {
                
                if (touchpadElement.ZoneClickRequired != null) {
                    bool onoff = (bool)touchpadElement.ZoneClickRequired;
                    touchpadGroup.TouchpadZoneClickRequired = onoff;
                }
                
                if (touchpadElement.DiagonalZones != null) {
                    bool onoff2 = (bool)touchpadElement.DiagonalZones;
                    touchpadGroup.IsDiagonalDirections = onoff2;
                }

                if (touchpadElement.Deadzone != null)
                {
                    // A deadzone above 32768 is ignored, leaving XLow unchanged.
                    long l = (long)touchpadElement.Deadzone;
                    if (l <= (32768)) {
                        touchpadGroup.XLow = (ushort)l;
                    }
                }

            }
            
            if (touchpadGroup.TouchpadAnalogMode) {

                if (touchpadElement.SpringMode != null) {
                    bool onoffmode = (bool)touchpadElement.SpringMode;
                    touchpadGroup.SpringMode = onoffmode;
                }


                // A scale factor above 200 is ignored and leaves the existing value.
                if (touchpadElement.ScaleFactorX != null) {
                    long bfs = (long)touchpadElement.ScaleFactorX;
                    if (bfs <= (200)) {
                        touchpadGroup.ScaleFactorX = (uint)bfs;
                    }
                }


                // Y first copies X, so a missing ScaleFactorY gives equal axes. A differing Y
                // clears IsRadialZoning: X 150 with Y 120 gives Y 120 and radial zoning off, while
                // X 150 with no Y gives both 150 and leaves radial zoning untouched.
                touchpadGroup.ScaleFactorY = touchpadGroup.ScaleFactorX;

                if (touchpadElement.ScaleFactorY != null) {
                    long bfs2 = (long)touchpadElement.ScaleFactorY;
                    if (bfs2 <= (200)) {
                        touchpadGroup.ScaleFactorY = (uint)bfs2;
                    
                        if(bfs2 != touchpadGroup.ScaleFactorX) {
                            touchpadGroup.IsRadialZoning = false;
                        }
                    }
                }


                
                // The curve is always read with Enums.Stick.TrackPad1, whichever touchpad element
                // was passed in.
                JALRALIA_GAMEPAD_STICK_DEFLECTION curve = GetStickDeflection(touchpadElement.Curves, Enums.Stick.TrackPad1);
                
                JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE nCurve = new JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE(curve);
                
                // "HardwareDeadzone": гарантирует что между первой точкой а 0 пройдет сигнал мёртвой зоны, если стик в покое
                // т.е. выполняется только в случае первого сигнала, если пришел сигнал от пользователя - идет как обычно

                if (nCurve.HorizontalPoint[0].TravelDistance != 0 && nCurve.HorizontalPoint[0].NewValue == 0) {
                    // For example, a first horizontal point with TravelDistance 3000 and NewValue
                    // 0 sets XLow to 3000 and IsHardwareDeadzone. A Low zone read further down can
                    // overwrite XLow again.
                    touchpadGroup.XLow               = Convert.ToUInt16(nCurve.HorizontalPoint[0].TravelDistance);
                    touchpadGroup.IsHardwareDeadzone = true;
                    
                    // is Active
                    someButtonsMapped = true;
                }

                if (curve.IsStickCurveDeflectionCustom()) {
                    someButtonsMapped = true;
                }
                
                // Sensitivity takes the wrapped curve whether or not the curve is custom.
                touchpadGroup.Sensitivity = nCurve;


                // A value from 1 to 100 that differs from GlobalMouseSensitivity switches off the
                // global setting. With a global of 50, a value of 70 stores 70 and clears
                // IsUseGlobalMouseSensitivity, while 50 or 0 leaves the global in use.
                // Convert.ToUInt16 throws for values outside 0 to 65535.
                if (touchpadElement.Mouse?.Sensitivity != null) {
                    long mx21 = (long)touchpadElement.Mouse?.Sensitivity;
                    ushort sens1 = Convert.ToUInt16(mx21);
                    if (sens1 != touchpadGroup.GlobalMouseSensitivity && sens1 > 0 && sens1 <= 100) {
                        touchpadGroup.MouseSensitivity         = sens1;
                        touchpadGroup.IsUseGlobalMouseSensitivity = false;
                    }
                }

                if (touchpadElement.Mouse?.SensitivityY != null) {
                    long mx22 = (long)touchpadElement.Mouse?.SensitivityY;
                    ushort sens2 = Convert.ToUInt16(mx22);
                    if (sens2 != touchpadGroup.GlobalMouseSensitivity && sens2 > 0 && sens2 <= 100) {
                        touchpadGroup.MouseSensitivityY            = sens2;
                        touchpadGroup.IsUseGlobalMouseSensitivity = false;
                    }
                }

                // Only 1 to 31 are stored; 0 and 32 leave MouseSmoothing as it was.
                if (touchpadElement.Mouse?.Smoothing != null) {
                    long s3 = (long)touchpadElement.Mouse?.Smoothing;
                    ushort s1 = Convert.ToUInt16(s3);
                    if (s1 != 32 && s1 > 0 && s1 <= 32) {
                        touchpadGroup.MouseSmoothing = s1;
                    }
                }

                // Flick values outside their ranges are ignored: sensitivity 1 to 2000, duration
                // up to 1500, threshold 1000 to 32768, smoothing 1 to 32.
                if (touchpadElement.Mouse?.FlickSensitivity != null) {
                    long mfs = (long)touchpadElement.Mouse?.FlickSensitivity;
                    ushort fsens = Convert.ToUInt16(mfs);
                    if (fsens > 0 && fsens <= 2000) {
                        touchpadGroup.FlickStickSensitivity = fsens;
                    }
                }

                if (touchpadElement.Mouse?.FlickDuration != null) {
                    long mfd = (long)touchpadElement.Mouse?.FlickDuration;
                    ushort fdel = Convert.ToUInt16(mfd);
                    if (fdel >= 0 && fdel <= 1500) {
                        touchpadGroup.FlickStickDuration = fdel;
                    }
                }

                if (touchpadElement.Mouse?.FlickThreshold != null) {
                    long mft = (long)touchpadElement.Mouse?.FlickThreshold;
                    ushort fthre = Convert.ToUInt16(mft);
                    if (fthre >= 1000 && fthre <= 32768) {
                        touchpadGroup.FlickStickThreshold = fthre;
                    }
                }

                if (touchpadElement.Mouse?.FlickSmoothing != null) {
                    long mfsm = (long)touchpadElement.Mouse?.FlickSmoothing;
                    ushort fsm = Convert.ToUInt16(mfsm);
                    if (fsm > 0 && fsm <= 32) {
                        touchpadGroup.MouseFlickSmoothing = fsm;
                    }
                }
                
                // The first Low zone's X, if at most 32768, overrides XLow. This runs after the
                // curve's hardware deadzone step, so the zone wins when both are present.
                if (touchpadElement.Zones != null)
                {
                    if (touchpadElement.Zones.Exists((reWASDConfigJSON_3_0.ZoneElement zone) => { return zone.Name == reWASDConfigJSON_3_0.ZoneName.Low; }))
                    {
                        reWASDConfigJSON_3_0.ZoneElement zone = touchpadElement.Zones.Find((reWASDConfigJSON_3_0.ZoneElement zone) => { return zone.Name == reWASDConfigJSON_3_0.ZoneName.Low; });
                        
                        if(zone.X <= (32768)) {
                            touchpadGroup.XLow = (ushort)zone.X;
                        }
                    }
                }

                if (touchpadElement.TrackballFriction != null) {
                    long knr = (long)touchpadElement.TrackballFriction;
                    // Friction from 0 to 100 both stores the value and turns IsTrackballFriction
                    // on; anything else leaves both unchanged.
                    if (knr >= 0 && knr <= 100) {
                        touchpadGroup.TrackballFriction   = (ushort)knr;
                        touchpadGroup.IsTrackballFriction = true;
                    }
                }
            }

            // generic touchpad values (for analog and digital)
            
            if(touchpadElement.Sensitivity?.X != null) {
                // The value is narrowed to ushort before the range check, and only 1 to 32768 is
                // stored. Any stored value other than 13573 marks the touchpad as mapped; the Y
                // axis below follows the same rule.
                long l = (long)touchpadElement.Sensitivity?.X;
                ushort tx = (ushort)l;

                if(tx > 0 && tx <= (32768)) {
                    touchpadGroup.XSensitivity = tx;

                    if(tx != 13573) {
                        someButtonsMapped = true;
                    }
                }
            }
            
            
            if(touchpadElement.Sensitivity?.Y != null) {
                long l = (long)touchpadElement.Sensitivity?.Y;
                ushort ty = (ushort)l;

                if(ty > 0 && ty <= (32768)) {
                    touchpadGroup.YSensitivity = ty;
                    
                    if(ty != 13573) {
                        someButtonsMapped = true;
                    }
                }
            }

            if(touchpadElement.Rotation != null)
            {
                long r = (long)touchpadElement.Rotation;
                // Only a nonzero rotation from -90 to 90 is stored; 0 and out-of-range values
                // leave Rotation untouched.
                if (r != 0 && r >= -90 && r <= 90)
                {
                    touchpadGroup.Rotation = (short)r;

                    if (touchpadGroup.Rotation != 0)
                    {
                        someButtonsMapped = true;
                    }
                }
            }
        }


        /// <summary>
        /// Returns true as soon as the description equals the DoNotInherit preset's description, or
        /// any one adaptive field is present with a value from 0 to 255. Fields are checked in
        /// order, and the result is false for a null element or when every present value is out of
        /// range.
        /// </summary>
        private bool IsAdaptiveTriggerSettingsPresent(reWASDConfigJSON_3_0.TriggerElement triggerJSON)
        {
            if (triggerJSON == null)
            {
                return false;
            }

            string adaptiveDescription = triggerJSON.AdaptiveDescription;
            // The comparison is against the enum member's description string, not its name or
            // numeric value.
            if (adaptiveDescription != null && !string.IsNullOrEmpty(adaptiveDescription) && adaptiveDescription == Enums.AdaptiveTriggerPreset.DoNotInherit.GetDescription())
            {
                return true;
            }


            if(triggerJSON.AdaptiveMode != null)
            {
                long v = (long)triggerJSON.AdaptiveMode;
                if (v >= 0 && v <= 255)
                {
                    return true;
                }
            }

            if (triggerJSON.AdaptiveStartResistance != null)
            {
                long v = (long)triggerJSON.AdaptiveStartResistance;
                if (v >= 0 && v <= 255)
                {
                    return true;
                }
            }

            if (triggerJSON.AdaptiveEndResistance != null)
            {
                long v = (long)triggerJSON.AdaptiveEndResistance;
                if (v >= 0 && v <= 255)
                {
                    return true;
                }
            }

            if (triggerJSON.AdaptiveForce != null)
            {
                long v = (long)triggerJSON.AdaptiveForce;
                if (v >= 0 && v <= 255)
                {
                    return true;
                }
            }

            if (triggerJSON.AdaptiveStrength != null)
            {
                long v = (long)triggerJSON.AdaptiveStrength;
                if (v >= 0 && v <= 255)
                {
                    return true;
                }
            }

            if (triggerJSON.AdaptiveFrequency != null)
            {
                long v = (long)triggerJSON.AdaptiveFrequency;
                if (v >= 0 && v <= 255)
                {
                    return true;
                }
            }

            return false;

        }
    }
}
