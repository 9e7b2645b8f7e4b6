using System;
using System.Collections.Generic;
using System.Linq;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel.XBBindingDirectionalGroups
{
    /// <summary>
    /// Four directions of one physical input (stick, DPAD, mouse, gyro, touchpad). The group keeps
    /// no bindings of its own: each direction value is the binding of the host collection for that
    /// direction's button.
    /// </summary>
    public abstract class BaseDirectionalGroup : IDisposable
    {
        private static readonly HashSet<GamepadButton> RightwardButtons = new HashSet<GamepadButton>
        {
            GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT, GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT, GamepadButton.BTN_THUMBSTICK_3_RIGHT,
            GamepadButton.BTN_DPAD_RIGHT, GamepadButton.BTN_MOUSE_RIGHT, GamepadButton.BTN_GYRO_TILT_RIGHT,
            GamepadButton.BTN_TRACKPAD_1_RIGHT, GamepadButton.BTN_TRACKPAD_2_RIGHT
        };

        private static readonly HashSet<GamepadButton> DownwardButtons = new HashSet<GamepadButton>
        {
            GamepadButton.BTN_LEFT_THUMBSTICK_DOWN, GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN, GamepadButton.BTN_THUMBSTICK_3_DOWN,
            GamepadButton.BTN_DPAD_DOWN, GamepadButton.BTN_MOUSE_DOWN, GamepadButton.BTN_GYRO_TILT_DOWN,
            GamepadButton.BTN_TRACKPAD_1_DOWN, GamepadButton.BTN_TRACKPAD_2_DOWN
        };

        protected BaseDirectionalGroup(BaseXBBindingCollection baseHostCollection)
        {
            HostCollection = baseHostCollection;
        }

        public BaseXBBindingCollection HostCollection { get; set; }

        public bool IsLeftStickGroup => this is LeftStickDirectionalGroup;
        public bool IsRightStickGroup => this is RightStickDirectionalGroup;
        public bool IsAdditionalStickGroup => this is AdditionalStickDirectionalGroup;
        public bool IsGyroTiltGroup => this is GyroTiltDirectionalGroup;
        public bool IsTrackPad1Group => this is Touchpad1DirectionalGroup;
        public bool IsTrackPad2Group => this is Touchpad2DirectionalGroup;
        public bool IsAnyTrackPadGroup => IsTrackPad1Group || IsTrackPad2Group;

        public abstract string GroupLabel { get; }

        public abstract GamepadButton LeftDirection { get; }
        public abstract GamepadButton UpDirection { get; }
        public abstract GamepadButton RightDirection { get; }
        public abstract GamepadButton DownDirection { get; }

        /// <summary>
        /// Reading a direction goes through the host indexer, which adds a binding for a button the
        /// collection does not hold yet.
        /// </summary>
        public XBBinding LeftDirectionValue => HostCollection[LeftDirection];
        public XBBinding UpDirectionValue => HostCollection[UpDirection];
        public XBBinding RightDirectionValue => HostCollection[RightDirection];
        public XBBinding DownDirectionValue => HostCollection[DownDirection];

        protected IEnumerable<XBBinding> DirectionValues => new[] { LeftDirectionValue, UpDirectionValue, RightDirectionValue, DownDirectionValue };

        public bool AllDirectionExists => HostCollection.Contains(LeftDirection) && HostCollection.Contains(UpDirection)
                                          && HostCollection.Contains(RightDirection) && HostCollection.Contains(DownDirection);

        public bool IsUnmapped => DirectionValues.All(x => x.IsUnmapped);

        public bool IsAnyDirectionRemapedOrUnmapped => DirectionValues.Any(x => x.IsRemapedOrUnmapped);

        public bool IsAnyDirectionVirtualMappingPresent => DirectionValues.Any(x => x.IsAnyActivatorVirtualMappingPresent);

        public bool IsAnyDirectionRadialMenuMappingPresent =>
            DirectionValues.Any(x => x.ActivatorXBBindingDictionary.Any(a => a.Value.IsAnyRadialMenuCommandPresent));

        /// <summary>
        /// An axis counts as inverted when its negative direction is remapped to a positive one of
        /// any stick, so a swapped stick can be inverted as well.
        /// </summary>
        public bool IsXInvert => RightwardButtons.Contains(LeftDirectionValue.RemapedTo.Button);

        public bool IsYInvert => DownwardButtons.Contains(UpDirectionValue.RemapedTo.Button);

        public void Unmap()
        {
            foreach (XBBinding direction in DirectionValues)
            {
                direction.RemapedTo = GamepadButtonDescription.Unmapped;
            }
        }

        /// <summary>
        /// Swaps the hardware targets of the two X directions; calling it twice restores them.
        /// </summary>
        public void InvertStickX(bool inverse, bool for_nested_collection)
        {
            XBBinding left = LeftDirectionValue;
            XBBinding right = RightDirectionValue;
            (left.RemapedTo, right.RemapedTo) = (right.RemapedTo, left.RemapedTo);
        }

        public void InvertStickY(bool inverse, bool for_nested_collection)
        {
            XBBinding up = UpDirectionValue;
            XBBinding down = DownDirectionValue;
            (up.RemapedTo, down.RemapedTo) = (down.RemapedTo, up.RemapedTo);
        }

        public virtual void Dispose()
        {
            HostCollection = null;
        }
    }
}
