/*
 * Keeps one controller configuration layer: a list of XBBinding entries keyed by gamepad button,
 * plus directional groups for sticks, mouse, gyro, D-pad and touchpads, adaptive trigger settings,
 * controller bindings, mask bindings and descriptive metadata. Each directional group setter
 * points the group's HostCollection back at this collection, so groups and bindings share one
 * host. Lookups by gamepad button create and append a binding when none exists, so reads can grow
 * the list. Mapping queries scan the main list, ControllerBindings and MaskBindingCollection.
 * Virtual stick and gyro settings are resolved through SubConfigData, depending on whether the
 * instance is a main or shift collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB;
using XBEliteWPF.Infrastructure.KeyBindingsModel.ControllerBindings;
using XBEliteWPF.Infrastructure.KeyBindingsModel.Mask;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XBBindingDirectionalGroups;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.KeyBindingsModel;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel
{
	#region ---------Binding Collections---------

	#region BaseXBBindingCollection

	/// <summary>
	/// With opt-in serialization only members marked JsonProperty are written or read, so
	/// DPADDirectionalGroup, the macro counters, MaskBindingCollection and SubConfigData are not
	/// part of the JSON. JsonObject on a List-derived class makes Newtonsoft write an object rather
	/// than an array, so bindings reach the JSON only through JsonBindingCollection.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class BaseXBBindingCollection : List<XBBinding>, IDisposable
	{
		private LeftStickDirectionalGroup _leftStickDirectionalGroup;
		[JsonProperty("LeftStickDirectionalGroup")]
		public LeftStickDirectionalGroup LeftStickDirectionalGroup
		{
			get => _leftStickDirectionalGroup;
			// The setter dereferences the new value to set HostCollection, so assigning null
			// throws NullReferenceException. The other group setters below follow the same
			// pattern. A group assigned during deserialization is re-pointed at this collection as
			// well.
			set
			{
				_leftStickDirectionalGroup = value;
				_leftStickDirectionalGroup.HostCollection = this;
			}
		}

		private RightStickDirectionalGroup _rightStickDirectionalGroup;
		[JsonProperty("RightStickDirectionalGroup")]
		public RightStickDirectionalGroup RightStickDirectionalGroup
		{
			get => _rightStickDirectionalGroup;
			set
			{
				_rightStickDirectionalGroup = value;
				_rightStickDirectionalGroup.HostCollection = this;
			}
		}

		private AdditionalStickDirectionalGroup _additionalStickDirectionalGroup;
		[JsonProperty("AdditionalStickDirectionalGroup")]
		public AdditionalStickDirectionalGroup AdditionalStickDirectionalGroup
		{
			get => _additionalStickDirectionalGroup;
			set
			{
				_additionalStickDirectionalGroup = value;
				_additionalStickDirectionalGroup.HostCollection = this;
			}
		}

		private MouseDirectionalGroup _mouseDirectionalGroup;
		[JsonProperty("MouseDirectionalGroup")]
		public MouseDirectionalGroup MouseDirectionalGroup
		{
			get => _mouseDirectionalGroup;
			set
			{
				_mouseDirectionalGroup = value;
				_mouseDirectionalGroup.HostCollection = this;
			}
		}

		private GyroTiltDirectionalGroup _gyroTiltDirectionalGroup;
		[JsonProperty("GyroTiltDirectionalGroup")]
		public GyroTiltDirectionalGroup GyroTiltDirectionalGroup
		{
			get => _gyroTiltDirectionalGroup;
			set
			{
				_gyroTiltDirectionalGroup = value;
				_gyroTiltDirectionalGroup.HostCollection = this;
			}
		}

		private Touchpad1DirectionalGroup _touchpad1DirectionalGroup;
		[JsonProperty("Touchpad1DirectionalGroup")]
		public Touchpad1DirectionalGroup Touchpad1DirectionalGroup
		{
			get => _touchpad1DirectionalGroup;
			set
			{
				_touchpad1DirectionalGroup = value;
				_touchpad1DirectionalGroup.HostCollection = this;
			}
		}

		private Touchpad2DirectionalGroup _touchpad2DirectionalGroup;
		[JsonProperty("Touchpad2DirectionalGroup")]
		public Touchpad2DirectionalGroup Touchpad2DirectionalGroup
		{
			get => _touchpad2DirectionalGroup;
			set
			{
				_touchpad2DirectionalGroup = value;
				_touchpad2DirectionalGroup.HostCollection = this;
			}
		}

		/// <summary>
		/// Neither adaptive trigger setting is created by the constructor, so both stay null until
		/// assigned or deserialized.
		/// </summary>
		[JsonProperty("AdaptiveLeftTriggerSettings")]
		public AdaptiveTriggerSettings AdaptiveLeftTriggerSettings { get; set; }

		[JsonProperty("AdaptiveRightTriggerSettings")]
		public AdaptiveTriggerSettings AdaptiveRightTriggerSettings { get; set; }

		/// <summary>
		/// This group has no JsonProperty, so under opt-in serialization only the instance made in
		/// the constructor exists.
		/// </summary>
		private DPADDirectionalGroup _DPADDirectionalGroup;
		public DPADDirectionalGroup DPADDirectionalGroup
		{
			get => _DPADDirectionalGroup;
			set
			{
				_DPADDirectionalGroup = value;
				_DPADDirectionalGroup.HostCollection = this;
			}
		}

		/// <summary>
		/// This list is separate from the collection's own items and is not initialized by the
		/// constructor.
		/// </summary>
		[JsonProperty("BindingCollection")]
		public List<XBBinding> JsonBindingCollection { get; set; }
		
		[JsonProperty("AppName")]
		public string AppName { get; set; }

		[JsonProperty("ProcessNames")]
		public List<string> ProcessNames { get; set; }

		[JsonProperty("Comment")]
		public string Comment { get; set; }

		[JsonProperty("Author")]
		public string Author { get; set; }

		[JsonProperty("ControllerBindings")]
		public ControllerBindingsCollection ControllerBindings { get; set; }


		[JsonProperty("Description")]
		public string Description { get; set; }

		/// <summary>
		/// Defaults to true, so a JSON document without this key leaves it true.
		/// </summary>
		[JsonProperty("IsSameScrollDelta")]
		public bool IsSameScrollDelta { get; set; } = true;

		#region MacroLogic

		/// <summary>
		/// These counters carry no JsonProperty, so they are not serialized and start at 0 on each
		/// new instance.
		/// </summary>
		public int MouseDirectionalGroupMacroCounter { get; set; }
		public int LeftStickDirectionalGroupMacroCounter { get; set; }
		public int RightStickDirectionalGroupMacroCounter { get; set; }
		public int AdditionalStickDirectionalGroupMacroCounter { get; set; }
		public int GyroTiltDirectionalGroupMacroCounter { get; set; }
		public int LeftTouchpadDirectionalGroupMacroCounter { get; set; }
		public int RightTouchpadDirectionalGroupMacroCounter { get; set; }

		#endregion

		#region Base methods

		/// <summary>
		/// Each group receives this collection in its constructor and then again through its
		/// property setter. AdaptiveLeft/RightTriggerSettings, JsonBindingCollection,
		/// MaskBindingCollection and SubConfigData are left unset here.
		/// </summary>
		public BaseXBBindingCollection()
		{
			ControllerBindings = new ControllerBindingsCollection(this, false);
			ProcessNames = new List<string>();
			DPADDirectionalGroup = new DPADDirectionalGroup(this);
			GyroTiltDirectionalGroup = new GyroTiltDirectionalGroup(this);
			LeftStickDirectionalGroup = new LeftStickDirectionalGroup(this);
			RightStickDirectionalGroup = new RightStickDirectionalGroup(this);
			AdditionalStickDirectionalGroup = new AdditionalStickDirectionalGroup(this);
			MouseDirectionalGroup = new MouseDirectionalGroup(this);
			Touchpad1DirectionalGroup = new Touchpad1DirectionalGroup(this);
			Touchpad2DirectionalGroup = new Touchpad2DirectionalGroup(this);
		}

		/// <summary>
		/// Stops at the first match and returns false for an empty list. Only the main list is
		/// scanned; controller and mask bindings are not included.
		/// </summary>
		public bool AnyValue(Func<XBBinding, bool> predicate)
		{
			foreach (var kvp in this)
			{
				if (predicate(kvp))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Runs over the List enumerator, so an action that adds or removes items, for example
		/// through TryGetValue on a missing button, throws InvalidOperationException.
		/// </summary>
		public void ForEachValue(Action<XBBinding> action)
		{
			foreach (var kvp in this)
			{
				action(kvp);
			}
		}

		/// <summary>
		/// Disposes only the left stick, right stick and mouse groups; the other groups and the
		/// binding list are left as they are. Afterwards ControllerBindings is null, so
		/// EnumAllBindings and every IsControllerBindings* property throw NullReferenceException.
		/// </summary>
		public virtual void Dispose()
		{
			ProcessNames.Clear();
			LeftStickDirectionalGroup.Dispose();
			RightStickDirectionalGroup.Dispose();
			MouseDirectionalGroup.Dispose();

			ControllerBindings = null;
			SubConfigData = null;
		}

		/// <summary>
		/// Each inversion flag reads IsXInvert or IsYInvert from the matching directional group
		/// through the helpers below.
		/// </summary>
		public bool IsLeftStickXInverted => IsStickXInverted(Stick.Left);
		public bool IsLeftStickYInverted => IsStickYInverted(Stick.Left);

		public bool IsRightStickXInverted => IsStickXInverted(Stick.Right);

		public bool IsRightStickYInverted => IsStickYInverted(Stick.Right);

		public bool IsAdditionalStickXInverted => IsStickXInverted(Stick.Additional);

		public bool IsAdditionalStickYInverted => IsStickYInverted(Stick.Additional);

		/// <summary>
		/// Maps the Stick value to its group; Stick.Gyro, for instance, returns
		/// GyroTiltDirectionalGroup.IsXInvert. Any value outside the seven handled cases throws.
		/// </summary>
		private bool IsStickXInverted(Stick stick)
		{
			if (stick == Stick.Left)
				return LeftStickDirectionalGroup.IsXInvert;
			if (stick == Stick.Right)
				return RightStickDirectionalGroup.IsXInvert;
			if (stick == Stick.Additional)
				return AdditionalStickDirectionalGroup.IsXInvert;
			if (stick == Stick.Mouse)
				return MouseDirectionalGroup.IsXInvert;
			if (stick == Stick.Gyro)
				return GyroTiltDirectionalGroup.IsXInvert;
			if (stick == Stick.TrackPad1)
				return Touchpad1DirectionalGroup.IsXInvert;
			if (stick == Stick.TrackPad2)
				return Touchpad2DirectionalGroup.IsXInvert;
			throw new Exception("Unspopprted stick enum");
		}

		/// <summary>
		/// Same mapping as IsStickXInverted, but reads IsYInvert; unhandled values throw.
		/// </summary>
		private bool IsStickYInverted(Stick stick)
		{
			if (stick == Stick.Left)
				return LeftStickDirectionalGroup.IsYInvert;
			if (stick == Stick.Right)
				return RightStickDirectionalGroup.IsYInvert;
			if (stick == Stick.Additional)
				return AdditionalStickDirectionalGroup.IsYInvert;
			if (stick == Stick.Mouse)
				return MouseDirectionalGroup.IsYInvert;
			if (stick == Stick.Gyro)
				return GyroTiltDirectionalGroup.IsYInvert;
			if (stick == Stick.TrackPad1)
				return Touchpad1DirectionalGroup.IsYInvert;
			if (stick == Stick.TrackPad2)
				return Touchpad2DirectionalGroup.IsYInvert;
			throw new Exception("Unspopprted stick enum");
		}

		public bool IsLeftStickSwapped => IsStickSwapped(Stick.Left);

		public bool IsRightStickSwapped => IsStickSwapped(Stick.Right);

		/// <summary>
		/// The left stick counts as swapped only when all four directions exist and each is
		/// remapped to a right stick direction, and the right stick the other way round. If three
		/// directions go to the right stick and one goes elsewhere, the result is false. Every
		/// other Stick value returns false.
		/// </summary>
		private bool IsStickSwapped(Stick stick)
		{
			switch (stick)
			{
				case Stick.Left:
				{
					var o = LeftStickDirectionalGroup;
					if (!o.AllDirectionExists)
						return false;

					bool left = o.LeftDirectionValue.RemapedTo.Button.IsRightStickDirection();
					bool up = o.UpDirectionValue.RemapedTo.Button.IsRightStickDirection();
					bool right = o.RightDirectionValue.RemapedTo.Button.IsRightStickDirection();
					bool down = o.DownDirectionValue.RemapedTo.Button.IsRightStickDirection();
					return left && up && right && down;
				}
				case Stick.Right:
				{
					var o = RightStickDirectionalGroup;
					if (!o.AllDirectionExists)
						return false;

					bool left = o.LeftDirectionValue.RemapedTo.Button.IsLeftStickDirection();
					bool up = o.UpDirectionValue.RemapedTo.Button.IsLeftStickDirection();
					bool right = o.RightDirectionValue.RemapedTo.Button.IsLeftStickDirection();
					bool down = o.DownDirectionValue.RemapedTo.Button.IsLeftStickDirection();
					return left && up && right && down;
				}
				default:
					return false;
			}
		}

		#endregion

		#region Get

		/// <summary>
		/// Unlike the indexer, this check never adds a binding.
		/// </summary>
		public bool Contains(GamepadButton type)
		{
			return this.FirstOrDefault(item => item.GamepadButton.Equals(type)) != null;
		}

		/// <summary>
		/// Never returns null: when no binding matches, a new XBBinding for the button is created
		/// and appended. A lookup therefore changes Count, and calling it during enumeration of
		/// this list throws.
		/// </summary>
		public XBBinding TryGetValue(GamepadButton type)
		{
			var value = this.FirstOrDefault(item => item.GamepadButton.Equals(type));
			if (value == null)
			{
				value = new XBBinding(this, type);
				Add(value);
			}

			return value;
		}

		/// <summary>
		/// The getter shares TryGetValue's create-on-miss behaviour. The setter replaces the first
		/// binding whose GamepadButton equals type, or appends the value when none matches.
		/// </summary>
		public XBBinding this[GamepadButton type]
		{
			get => TryGetValue(type);
			set
			{
				var idx = FindIndex(item => item.GamepadButton.Equals(type));
				// idx is an int, so this[idx] resolves to List's positional indexer, not this
				// GamepadButton indexer.
				if (idx == -1)
					Add(value);
				else
					this[idx] = value;
			}
		}

		public XBBinding GetXBBindingByGamepadButton(GamepadButton annotatedButton)
		{
			return TryGetValue(annotatedButton);
		}

		/// <summary>
		/// The result, including what happens for an unknown code, comes entirely from the
		/// ControllerBindings indexer.
		/// </summary>
		public XBBinding GetXBBindingByKeyScanCodeButton(KeyScanCodeV2 ksc)
		{
			return ControllerBindings[ksc];
		}

		/// <summary>
		/// Checks run in a fixed order and the first matching category wins. Buttons in none of
		/// them return null, and AdditionalStickDirectionalGroup is never returned here.
		/// </summary>
		public BaseDirectionalGroup GetDirectionalGroupByXBBinding(GamepadButton gb)
		{
			if (gb.IsLeftStick() || gb.IsLeftStickDiagonalDirection())
				return LeftStickDirectionalGroup;

			if (gb.IsRightStick() || gb.IsRightStickDiagonalDirection())
				return RightStickDirectionalGroup;

			if (gb.IsDPAD())
				return DPADDirectionalGroup;

			if (gb.IsMouseStick())
				return MouseDirectionalGroup;

			if (gb.IsGyroTilt())
				return GyroTiltDirectionalGroup;

			if (gb.IsPhysicalTrackPad1Direction() || gb.IsPhysicalTrack1DiagonalDirection())
				return Touchpad1DirectionalGroup;

			if (gb.IsPhysicalTrackPad2Direction() || gb.IsPhysicalTrack2DiagonalDirection())
				return Touchpad2DirectionalGroup;

			return null;
		}

		/// <summary>
		/// A null argument yields null through the null-conditional checks. The gamepad case is
		/// tested before the key scan code case, so a button flagged as both resolves through the
		/// gamepad lookup.
		/// </summary>
		public XBBinding GetXBBindingByAssociatedControllerButton(AssociatedControllerButton associatedControllerButton)
		{
			if (associatedControllerButton?.IsGamepad == true)
			{
				return GetXBBindingByGamepadButton(associatedControllerButton.GamepadButton);
			}
			if (associatedControllerButton?.IsKeyScanCode == true)
			{
				return GetXBBindingByKeyScanCodeButton(associatedControllerButton.KeyScanCode);
			}

			return null;
		}

		/// <summary>
		/// Lazy: main bindings come first, then controller bindings, then mask items. If
		/// MaskBindingCollection is null, the exception only appears once enumeration reaches the
		/// third loop.
		/// </summary>
		public IEnumerable<XBBinding> EnumAllBindings()
		{
			foreach (var binding in this)
				yield return binding;

			foreach (var controllerBinding in ControllerBindings)
				yield return controllerBinding.XBBinding;

			foreach (var maskItem in MaskBindingCollection)
				yield return maskItem.XBBinding;
		}

		#endregion

		#region MaskSupport

		/// <summary>
		/// Virtual and not set by the base constructor, yet every HasMask* property dereferences
		/// it.
		/// </summary>
		public virtual MaskItemCollection MaskBindingCollection { get; set; }

		public virtual SubConfigData SubConfigData { get; set; }
		#endregion

		#region ControllerBindingsSupport

		#region Properties
		
		/// <summary>
		/// The checks short-circuit left to right, so the first true one ends evaluation.
		/// </summary>
		public virtual bool IsCollectionHasMappings => HasVirtualMapping || HasVirtualGamepadMapping
													   || HasMaskVirtualMapping || HasMaskVirtualGamepadMapping
													   || HasControllerBindingsVirtualMapping || HasControllerBindingsVirtualGamepadMapping
													   || HasHardwareMapping;

		/// <summary>
		/// Same as IsCollectionHasMappings but without the two mask checks.
		/// </summary>
		public bool IsCollectionHasMappingsButNotMasks => HasVirtualMapping || HasVirtualGamepadMapping
															  || HasControllerBindingsVirtualMapping || HasControllerBindingsVirtualGamepadMapping
															  || HasHardwareMapping;

		/// <summary>
		/// A paddle counts as mapped when none of its activators has MappedKey.IsNotMapped. A
		/// paddle with an empty activator dictionary therefore counts as mapped, because Any on an
		/// empty set is false. A paddle with two activators, one of them not mapped, does not
		/// count.
		/// </summary>
		public bool AnyPaddleIsMapped => this.Where(b => b.GamepadButton.IsAnyPaddle())
											 .Any(kvp => !kvp.ActivatorXBBindingDictionary
															.Any(kvp1 => kvp1.Value.MappedKey.IsNotMapped));

		public virtual bool IsCollectionHasMasks => HasMaskVirtualMapping || HasMaskVirtualGamepadMapping;

		/// <summary>
		/// Looks only at the main list; controller and mask bindings have their own properties
		/// below.
		/// </summary>
		public virtual bool HasVirtualMapping => AnyValue(kvp => kvp.IsAnyActivatorVirtualMappingPresent);

		public virtual bool HasVirtualGamepadMapping => AnyValue(kvp => kvp.IsAnyActivatorVirtualGamepadMappingPresent);

		public virtual bool HasMaskVirtualMapping => MaskBindingCollection.Any(mi => mi.XBBinding.IsAnyActivatorVirtualMappingPresent);

		public virtual bool HasKeyboardMaskWithVirtualMapping => MaskBindingCollection.Any(mi => mi.MaskConditions.IsKeyboardPresent() && mi.XBBinding.IsAnyActivatorVirtualMappingPresent);

		public virtual bool HasMouseDigitalMaskWithVirtualMapping => MaskBindingCollection.Any(mi => mi.MaskConditions.IsMouseDigitalPresent() && mi.XBBinding.IsAnyActivatorVirtualMappingPresent);

		/// <summary>
		/// True when the mouse group feeds either virtual stick.
		/// </summary>
		public virtual bool HasMouseDirectionalGroupVirtualMapping => MouseDirectionalGroup.IsBoundToVirtualLeftStick || MouseDirectionalGroup.IsBoundToVirtualRightStick;

		public virtual bool HasMaskVirtualGamepadMapping => MaskBindingCollection.Any(mi => mi.XBBinding.IsAnyActivatorVirtualGamepadMappingPresent);

		public virtual bool HasControllerBindingsVirtualMapping => ControllerBindings.Any(cb => cb.XBBinding.IsAnyActivatorVirtualMappingPresent);
		public virtual bool HasControllerBindingsVirtualGamepadMapping => ControllerBindings.Any(cb => cb.XBBinding.IsAnyActivatorVirtualGamepadMappingPresent);

		/// <summary>
		/// Scans every activator of each main-list binding for direct or macro rumble. Controller
		/// and mask bindings are not checked.
		/// </summary>
		public virtual bool HasRumble => this.Any(kvp => kvp.ActivatorXBBindingDictionary.Any(kvp1 => kvp1.Value.IsRumble || kvp1.Value.HasMacroRumble));

		public virtual bool HasMouseToStick => this.Any(kvp => kvp.ActivatorXBBindingDictionary.Any(kvp1 => kvp1.Value.IsMouseToStick));

		public virtual bool HasHardwareMapping => AnyValue(kvp => kvp.IsRemapedOrUnmapped);
		
		/// <summary>
		/// Only the left and right stick groups take part in this check.
		/// </summary>
		public virtual bool IsHardwareChangesPresent => LeftStickDirectionalGroup.IsHardwareChangesPresent || RightStickDirectionalGroup.IsHardwareChangesPresent;

		/// <summary>
		/// Builds a new list on every call, so changes to the returned list do not affect the
		/// collection.
		/// </summary>
		public List<XBBinding> ButtonMappings => this.Where(kvp => kvp.GamepadButton.IsDigital()).ToList();

		public bool IsShiftCollection => this is ShiftXBBindingCollection;

		public bool IsMainCollection => this is MainXBBindingCollection;

		/// <summary>
		/// True only for a shift collection whose IsRadialMenuShift is true.
		/// </summary>
		public bool IsRadialMenuCollection => IsShiftCollection && (this as ShiftXBBindingCollection)?.IsRadialMenuShift == true;

		public bool IsControllerBindingsEmpty => ControllerBindings.Count == 0;

		public bool IsControllerBindingsPresent => ControllerBindings.Count > 0;

		public bool IsControllerBindingsKeyboardPresent => IsControllerBindingsPresent && (IsControllerBindingsKeyboardStandartPresent || IsControllerBindingsKeyboardConsumerPresent || IsControllerBindingsKeyboardSystemPresent);

		/// <summary>
		/// A controller binding counts when its key scan code is in the standard keyboard category
		/// and it has a virtual mapping, is explicitly unmapped, or has an activator description.
		/// The consumer, system and mouse properties below apply the same three-way test to their
		/// own categories.
		/// </summary>
		public bool IsControllerBindingsKeyboardStandartPresent
		{
			get
			{
				if (IsControllerBindingsPresent)
					return ControllerBindings.Any(x => x.XBBinding.KeyScanCode.IsCategoryKeyboardStandart && (x.XBBinding.IsAnyActivatorVirtualMappingPresent || x.XBBinding.IsUnmapped || x.XBBinding.IsAnyActivatorDescriptionPresent));
				return false;
			}
		}

		public bool IsControllerBindingsKeyboardConsumerPresent
		{
			get
			{
				if (IsControllerBindingsPresent)
					return ControllerBindings.Any(x => x.XBBinding.KeyScanCode.IsCategoryKeyboardConsumer && (x.XBBinding.IsAnyActivatorVirtualMappingPresent || x.XBBinding.IsUnmapped || x.XBBinding.IsAnyActivatorDescriptionPresent));
				return false;
			}
		}

		public bool IsControllerBindingsKeyboardSystemPresent
		{
			get
			{
				if (IsControllerBindingsPresent)
					return ControllerBindings.Any(x => x.XBBinding.KeyScanCode.IsCategoryKeyboardSystem && (x.XBBinding.IsAnyActivatorVirtualMappingPresent || x.XBBinding.IsUnmapped || x.XBBinding.IsAnyActivatorDescriptionPresent));
				return false;
			}
		}

		public bool IsControllerBindingsMousePresent => IsControllerBindingsPresent && (IsControllerBindingsMouseDigitalPresent || IsControllerBindingsMouseAnalogPresent);

		public bool IsControllerBindingsMouseDigitalPresent
		{
			get
			{
				if (IsControllerBindingsPresent)
					return ControllerBindings.Any(x => x.XBBinding.KeyScanCode.IsCategoryMouseDigital && (x.XBBinding.IsAnyActivatorVirtualMappingPresent || x.XBBinding.IsUnmapped || x.XBBinding.IsAnyActivatorDescriptionPresent));
				return false;
			}
		}

		public bool IsControllerBindingsMouseAnalogPresent
		{
			get
			{
				if (IsControllerBindingsPresent)
					return ControllerBindings.Any(x => x.XBBinding.KeyScanCode.IsCategoryMouseAnalog && (x.XBBinding.IsAnyActivatorVirtualMappingPresent || x.XBBinding.IsUnmapped || x.XBBinding.IsAnyActivatorDescriptionPresent));
				return false;
			}
		}

		/// <summary>
		/// A main collection reads AdditionalData[0]; a shift collection asks ConfigData by its
		/// ShiftModificatorNum; any other type yields null. For main and shift collections
		/// SubConfigData must be set, so after Dispose this throws.
		/// </summary>
		public VirtualDeviceSettings VirtualDeviceSettings
		{
			get
			{
				if (this is MainXBBindingCollection)
					return SubConfigData.ConfigData.AdditionalData[0].VirtualDeviceSettings;
				if (this is ShiftXBBindingCollection thisShiftXBBindingCollection)
					return SubConfigData.ConfigData.GetShiftVirtualSticks(thisShiftXBBindingCollection.ShiftModificatorNum);
				return null;
			}
		}

		/// <summary>
		/// Resolves the device settings the same way as VirtualDeviceSettings, then takes the left
		/// virtual stick.
		/// </summary>
		public VirtualStickSettings LeftVirtualStick
		{
			get
			{
				if (this is MainXBBindingCollection)
					return SubConfigData.ConfigData.AdditionalData[0].VirtualDeviceSettings.VirtualLeftStick;
				if (this is ShiftXBBindingCollection thisShiftXBBindingCollection)
					return SubConfigData.ConfigData.GetShiftVirtualSticks(thisShiftXBBindingCollection.ShiftModificatorNum).VirtualLeftStick;
				return null;
			}
		}

		/// <summary>
		/// Same resolution as above, then takes the right virtual stick.
		/// </summary>
		public VirtualStickSettings RightVirtualStick
		{
			get
			{
				if (this is MainXBBindingCollection)
					return SubConfigData.ConfigData.AdditionalData[0].VirtualDeviceSettings.VirtualRightStick;
				if (this is ShiftXBBindingCollection thisShiftXBBindingCollection)
					return SubConfigData.ConfigData.GetShiftVirtualSticks(thisShiftXBBindingCollection.ShiftModificatorNum).VirtualRightStick;
				return null;
			}
		}

		/// <summary>
		/// Same resolution as above, then takes the virtual gyro settings.
		/// </summary>
		public VirtualGyroSettings VirtualGyro
		{
			get
			{
				if (this is MainXBBindingCollection)
					return SubConfigData.ConfigData.AdditionalData[0].VirtualDeviceSettings.VirtualGyro;
				if (this is ShiftXBBindingCollection thisShiftXBBindingCollection)
					return SubConfigData.ConfigData.GetShiftVirtualSticks(thisShiftXBBindingCollection.ShiftModificatorNum).VirtualGyro;
				return null;
			}
		}

		#endregion

		#endregion
	}

	#endregion
	#endregion
}
