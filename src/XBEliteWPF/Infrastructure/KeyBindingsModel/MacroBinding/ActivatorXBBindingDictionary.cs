/*
 * Keeps one binding's activators by type and decides which controller button a new empty activator
 * belongs to. A constructor takes either a host binding, a bare gamepad button or a key scan code.
 * FillEmpty prefers the host binding's current button and falls back to the button captured at
 * construction. The Has properties read the stored activators. A missing key and a stored null
 * both count as no mapping.
 */
using System.Collections.Generic;
using System.Linq;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding
{
    /// <summary>
    /// The activators of one binding by type. The indexer returns null for a missing type instead
    /// of throwing, and an activator stored here gets this dictionary as its HostDictionary.
    /// </summary>
    public class ActivatorXBBindingDictionary : Dictionary<ActivatorType, ActivatorXBBinding>
    {
        /// <summary>
        /// Fallback button for FillEmpty, fixed at construction; the sole source when there is no
        /// host binding.
        /// </summary>
        private readonly AssociatedControllerButton _controllerButton;

        public XBBinding HostXBBinding { get; set; }

        public ActivatorXBBindingDictionary(XBBinding hostXBBinding)
        {
            HostXBBinding = hostXBBinding;
            // Reads hostXBBinding directly, so the host must not be null here. FillEmpty re-reads
            // the host's button first, so a later change on the host still wins over this copy.
            _controllerButton = hostXBBinding.ControllerButton;
        }

        /// <summary>
        /// Leaves HostXBBinding null, so FillEmpty builds activators for this gamepad button alone.
        /// </summary>
        public ActivatorXBBindingDictionary(GamepadButton gamepadButton)
        {
            _controllerButton = new AssociatedControllerButton { GamepadButton = gamepadButton };
        }

        public ActivatorXBBindingDictionary(KeyScanCodeV2 keyScanCode)
        {
            _controllerButton = new AssociatedControllerButton { KeyScanCode = keyScanCode };
        }

        public new ActivatorXBBinding this[ActivatorType activatorType]
        {
            get => TryGetValue(activatorType);
            set
            {
                // Null can be stored under a type; reads then give null just as for a missing
                // type.
                if (value != null)
                    value.HostDictionary = this;
                // The base indexer adds the type or replaces its existing activator.
                base[activatorType] = value;
            }
        }

        public ActivatorXBBinding TryGetValue(ActivatorType activatorType)
        {
            return base.TryGetValue(activatorType, out var activator) ? activator : null;
        }

        /// <summary>
        /// Puts a fresh activator without any mapping into the slot, replacing what was there.
        /// </summary>
        public void FillEmpty(ActivatorType activatorType)
        {
            this[activatorType] = new ActivatorXBBinding(HostXBBinding?.ControllerButton ?? _controllerButton, activatorType);
        }

        private bool HasMapping(ActivatorType activatorType) => TryGetValue(activatorType)?.IsVirtualMappingPresent == true;

        public bool HasSingle => HasMapping(ActivatorType.Single);

        public bool HasLong => HasMapping(ActivatorType.Long);

        public bool HasDouble => HasMapping(ActivatorType.Double);

        public bool HasTriple => HasMapping(ActivatorType.Triple);

        public bool HasRelease => HasMapping(ActivatorType.Release);

        /// <summary>
        /// True when, for example, Long holds an activator with a virtual mapping; null values are
        /// skipped.
        /// </summary>
        public bool IsAnyNonSingleActivatorHasMapping => this.Any(pair => pair.Key != ActivatorType.Single && pair.Value?.IsVirtualMappingPresent == true);
    }
}
