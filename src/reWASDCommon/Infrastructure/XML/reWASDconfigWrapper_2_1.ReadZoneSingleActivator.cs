/*
 * Converts the single-press activator of one zone or direction mapping from the 2.1 config XML
 * into a Single entry in the button's binding collection. ReadSingleActivator fills a scan code,
 * macro sequence, turbo and toggle flags and the description through ref parameters. The method
 * then builds the binding only when a key or a valid macro came back, and copies the flags and
 * turbo settings onto it.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using System.Xml.Serialization;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB;
using XBEliteWPF.Infrastructure.reWASDMapping;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using MacroBinding = XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding;
using Action = System.Action;

namespace reWASDCommon.Infrastructure.XML
{
#pragma warning disable CS0618 // Type or member is obsolete
	public partial class reWASDconfigWrapper_2_1
	{
		private void ReadZoneSingleActivator(ref BaseXBBindingCollection bindings, reWASDConfigXML_2_1.zoneAndDirectionMapping mapping, GamepadButton button, GamepadButtonDescription curButtonDescription, GamepadButtonDescription remappedToButtonDescription, string mappingDescription)
		{
			byte scanCode = 0;
			MacroBinding.MacroSequence singleMacroSequence = null;
			bool singleTurboFlagForCompiler = false;
			bool singleToggleFlagForCompiler = false;
			// A null activators element passes null as the single activator, and the locals keep
			// their defaults unless ReadSingleActivator sets them.
			ReadSingleActivator(mapping.activators?.single, button, ref singleMacroSequence, ref scanCode, ref singleTurboFlagForCompiler, ref singleToggleFlagForCompiler, ref mappingDescription);
			singleMacroSequence?.FixMacroSequenceKeys();
			// Nothing is created when the scan code is zero and there is either no macro sequence
			// or one that fails validation.
			if (scanCode != 0 || (singleMacroSequence != null && singleMacroSequence.IsMacroSequenceValid(false)))
			{
				bindings[button].ActivatorXBBindingDictionary[ActivatorType.Single] = new ActivatorXBBinding(curButtonDescription.Button, ActivatorType.Single, singleMacroSequence, (BaseRewasdMapping)KeyScanCodeV2.GetKeyScanCodeByIndex(scanCode), mappingDescription);
				// A null macro sequence never matches here, because its Count lifts to null and is
				// not equal to zero.
				if (scanCode != 0 && singleMacroSequence?.Count == 0)
				{
					bindings[button].ActivatorXBBindingDictionary[ActivatorType.Single].MacroSequence.MacroSequenceType = MacroSequenceType.HoldUntilRelease;
				}
				bindings[button].SingleActivator.SetIsTurboLocal(singleTurboFlagForCompiler);
				bindings[button].SingleActivator.SetIsToggleLocal(singleToggleFlagForCompiler);
				bindings[button].SingleActivator.turboFlagForCompiler = singleTurboFlagForCompiler;
				bindings[button].SingleActivator.toggleFlagForCompiler = singleToggleFlagForCompiler;
				// When turbo or toggle is on, the macro is reset to a single run with no interval.
				// The turbo delay is copied only when a macro sequence exists.
				if (singleTurboFlagForCompiler || singleToggleFlagForCompiler)
				{
					if (singleTurboFlagForCompiler && singleMacroSequence != null)
					{
						bindings[button].SingleActivator.TurboDelay = (uint)singleMacroSequence.TurboDelay;
					}
					bindings[button].SingleActivator.MacroSequence.RepeatCount = 1;
					bindings[button].SingleActivator.MacroSequence.RepeatInterval = 0;
				}
			}
			// A non-empty description, possibly changed by ReadSingleActivator, is written onto
			// the Single entry.
			if (!string.IsNullOrEmpty(mappingDescription))
			{
				bindings[button].ActivatorXBBindingDictionary[ActivatorType.Single].Description = mappingDescription;
			}
		}
	}
}
