/*
 * Finds or creates the virtual global digital buttons kept in the dictionary, and wraps mask
 * conditions for compilation. A lookup matches an entry on an equal associated button set, the
 * same controller index bitmask and the same mode. A valid match is returned at once. Otherwise,
 * if on-demand creation is allowed, the Init overloads are called with the shared ref index and
 * the search is repeated. Modes above layerTotal take a separate path that can return a button
 * made during initialisation. The compiler collection copies the relevant conditions into new
 * MaskItemConditionCompiler objects, and each one gets its own VirtualGlobalButton.
 */
using JalraLia.NET.Common.Properties;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.Utils.Clases;
using System.Collections.Generic;
using System.Linq;
using XBEliteWPF.Infrastructure.KeyBindingsModel.Mask;

namespace reWASDCommon.MacroCompilers
{
	public static partial class MacroCompiler
	{
		public partial class VirtualGlobalDigitalButtonsDictionary : Dictionary<uint, VirtualGlobalDigitalButton>
		{
			[CanBeNull]
			public VirtualGlobalDigitalButton GetVirtualGlobalDigitalButton(int layerTotal, ref uint currentVirtualGlobalButtonIndex, ushort controllerIndexBitmask,
				AssociatedControllerButtonCompiler controllerButton, byte modeIndex, bool createVirtualGlobalButtonOnDemand = true)
			{
				//we know about more than 'layerTotal' layers - this mean that we know about special layer
				//and we could call 'GetSpecialVirtualGlobalDigitalButton' to init/get virtual button
				if (modeIndex > layerTotal)
				{
					// A mode past the known layer count takes this path. For example, with
					// layerTotal 4 a modeIndex of 5 comes here and a modeIndex of 4 does not.
					return GetSpecialVirtualGlobalDigitalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, controllerButton, modeIndex, createVirtualGlobalButtonOnDemand);
				}

				//we don't know about 'layerTotal' layers - this mean that we don't know about special layer
				//we should search stupid for suitable virtual button

				VirtualGlobalDigitalButton virtualGlobalButton =
					Values.FirstOrDefault(x => x.ControllerButton.IsAssociatedSetToEqualButtons(controllerButton) &&
						x.ControllerIndexBitmask == controllerIndexBitmask &&
						x.Mode == modeIndex);

				// An entry that matches but fails IsValid is not returned. It falls through to be
				// initialised again, or to null when creation is off.
				if (virtualGlobalButton != null && virtualGlobalButton.IsValid() == true)
				{
					return virtualGlobalButton;
				}

				if (createVirtualGlobalButtonOnDemand == false)
				{
					Tracer.TraceWrite("GetVirtualGlobalDigitalButton: can't find inited virtual button. Return NULL", false);
					return null;
				}

				// This overload gets layerTotal rather than modeIndex and hands back no button.
				// That is why the result must be found by searching again below.
				if (InitVirtualGlobalDigitalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, controllerButton, layerTotal) == false)
				{
					Tracer.TraceWrite("GetVirtualGlobalDigitalButton: InitVirtualGlobalDigitalButton return false", false);
					return null;
				}

				// This is still null when initialisation reported success but added no entry for
				// this mode.
				return Values.FirstOrDefault(x => x.ControllerButton.IsAssociatedSetToEqualButtons(controllerButton) &&
					x.ControllerIndexBitmask == controllerIndexBitmask &&
					x.Mode == modeIndex);
			}

			[CanBeNull]
			private VirtualGlobalDigitalButton GetSpecialVirtualGlobalDigitalButton(ref uint currentVirtualGlobalButtonIndex, ushort controllerIndexBitmask, AssociatedControllerButtonCompiler controllerButton, byte modeIndex, bool createVirtualGlobalButtonOnDemand = true)
			{
				VirtualGlobalDigitalButton virtualGlobalButton =
					Values.FirstOrDefault(x => x.ControllerButton.IsAssociatedSetToEqualButtons(controllerButton) &&
						x.ControllerIndexBitmask == controllerIndexBitmask &&
						x.Mode == modeIndex);
				if (virtualGlobalButton != null && virtualGlobalButton.IsValid() == true)
				{
					return virtualGlobalButton;
				}

				if (createVirtualGlobalButtonOnDemand == false)
				{
					return null;
				}

				VirtualGlobalDigitalButton virtualGlobalButtonCreated;

				// This overload takes the exact modeIndex and may give back the button it created
				// through the out parameter.
				if (InitVirtualGlobalDigitalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, controllerButton, modeIndex, out virtualGlobalButtonCreated) == false)
				{
					Tracer.TraceWrite("GetSpecialVirtualGlobalDigitalButton: InitSpecialVirtualGlobalDigitalButton return false", false);
					return null;
				}

				//some initialization could activate special layer and that's mean
				//we need create another virtual button to emulate special layer button
				//that is why I return already created button 'virtualGlobalButtonCreated'
				if (virtualGlobalButtonCreated != null)
				{
					// The created button is returned directly. The search below could miss it,
					// since the comment above says initialisation can add another button for the
					// special layer.
					return virtualGlobalButtonCreated;
				}

				// This search runs only when initialisation created nothing itself, so it picks up
				// an entry that was refreshed or already present.
				return Values.FirstOrDefault(x => x.ControllerButton.IsAssociatedSetToEqualButtons(controllerButton) &&
					x.ControllerIndexBitmask == controllerIndexBitmask &&
					x.Mode == modeIndex);
			}
		}

		public class MaskItemConditionCompiler : MaskItemCondition
		{
			private VirtualGlobalButton _virtualGlobalButton;
			public VirtualGlobalButton VirtualGlobalButton => _virtualGlobalButton;
			public MaskItemConditionCompiler()
			{
				// The button is created in the constructor, so VirtualGlobalButton is never null
				// for a condition made with new.
				_virtualGlobalButton = new VirtualGlobalButton();
			}
		}

		private class MaskItemConditionCompilerCollection : SortableObservableCollection<MaskItemConditionCompiler>
		{
			private readonly MaskItemConditionCollection _maskItemConditionCollection;

			public MaskItemConditionCompilerCollection(MaskItemConditionCollection maskItemConditionCollection)
			{
				_maskItemConditionCollection = maskItemConditionCollection;
			}

			public IEnumerable<MaskItemConditionCompiler> GetRelevantItemsCollection()
			{
				// Each call builds fresh wrappers from a snapshot of the source's relevant items.
				// Any VirtualGlobalButton state from an earlier call is not carried over, and only
				// these five properties are copied.
				return _maskItemConditionCollection.GetRelevantItemsCollection().ToList()
					.Select(maskItemCondition => new MaskItemConditionCompiler
					{
						ControllerFamily = maskItemCondition.ControllerFamily,
						ControllerFamilyIndex = maskItemCondition.ControllerFamilyIndex,
						IsTiltMode = maskItemCondition.IsTiltMode,
						GamepadButton = maskItemCondition.GamepadButton,
						KeyScanCode = maskItemCondition.KeyScanCode
					}).ToList();
			}
		}
	}
}
