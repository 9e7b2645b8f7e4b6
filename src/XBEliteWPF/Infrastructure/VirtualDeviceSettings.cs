/*
 * Groups the virtual left stick, right stick and gyro settings of one layer and forwards their
 * property changes as one OnSettingsChanged event, except changes to "Label". Each property setter
 * moves the handler from the old child object to the new one, so replaced children stop raising
 * events here. A layer built with a nonzero shiftIndex and a main instance also listens to the
 * main and copies its flash deadzone values. Dispose removes that subscription and disposes the
 * children, and the instance cannot be used after that.
 */
using System;
using System.ComponentModel;
using reWASDCommon.Infrastructure.Enums;

namespace XBEliteWPF.Infrastructure
{
    public class VirtualDeviceSettings
    {
        private VirtualStickSettings _virtualLeftStick;
        private VirtualStickSettings _virtualRightStick;
        private VirtualGyroSettings _virtualGyro;

        public VirtualStickSettings VirtualLeftStick
        {
            get => _virtualLeftStick;
            // The old child is unsubscribed before it is replaced; a null value throws when the
            // handler is attached.
            set
            {
                if (_virtualLeftStick != null) _virtualLeftStick.PropertyChanged -= SettingsChanged;
                _virtualLeftStick = value;
                _virtualLeftStick.PropertyChanged += SettingsChanged;
            }
        }

        public VirtualStickSettings VirtualRightStick
        {
            get => _virtualRightStick;
            set
            {
                if (_virtualRightStick != null) _virtualRightStick.PropertyChanged -= SettingsChanged;
                _virtualRightStick = value;
                _virtualRightStick.PropertyChanged += SettingsChanged;
            }
        }

        public VirtualGyroSettings VirtualGyro
        {
            get => _virtualGyro;
            set
            {
                if (_virtualGyro != null) _virtualGyro.PropertyChanged -= SettingsChanged;
                _virtualGyro = value;
                _virtualGyro.PropertyChanged += SettingsChanged;
            }
        }

        public event EventHandler OnSettingsChanged;

        private void SettingsChanged(object s, PropertyChangedEventArgs e)
        {
            // Changes to "Label" are not forwarded to listeners.
            if (e.PropertyName == "Label") return;

            // The sender passed on is the child settings object, not this instance.
            OnSettingsChanged?.Invoke(s, e);
        }

        private VirtualDeviceSettings MainVirtualDeviceSettings;

        /// <summary>
        /// The main instance is always passed to the children, but this layer listens to it only
        /// when both main and a nonzero shiftIndex are given.
        /// </summary>
        public VirtualDeviceSettings(int shiftIndex, VirtualDeviceSettings main = null)
        {
            VirtualLeftStick = new VirtualStickSettings(Stick.Left, shiftIndex, main);
            VirtualRightStick = new VirtualStickSettings(Stick.Right, shiftIndex, main);
            VirtualGyro = new VirtualGyroSettings(shiftIndex, main);

            // A shift layer (shiftIndex not 0) with a main follows the main's Nintendo Switch Pro
            // flash deadzone. This subscription keeps a reference from main to this instance
            // until Dispose.
            if (main != null && shiftIndex != 0)
            {
                MainVirtualDeviceSettings = main;
                MainVirtualDeviceSettings.OnSettingsChanged += MainVirtualDeviceSettings_OnSettingsChanged;
            }
        }

        /// <summary>
        /// Runs on every forwarded change of the main, whichever property changed, and copies the
        /// flash deadzone of both sticks; the gyro is not synced.
        /// </summary>
        private void MainVirtualDeviceSettings_OnSettingsChanged(object sender, EventArgs e)
        {
            VirtualLeftStick.NintendoSwitchProStickFlashDeadzone = MainVirtualDeviceSettings.VirtualLeftStick.NintendoSwitchProStickFlashDeadzone;
            VirtualRightStick.NintendoSwitchProStickFlashDeadzone = MainVirtualDeviceSettings.VirtualRightStick.NintendoSwitchProStickFlashDeadzone;
        }

        public bool IsAnyVirtualSettingsNonDefault() =>
            VirtualLeftStick.IsVirtualStickSettingsNonDefault(false) || VirtualRightStick.IsVirtualStickSettingsNonDefault(false) || VirtualGyro.IsVirtualGyroSettingsNonDefault();

        /// <summary>
        /// Leaves the child fields null, so any later call that uses a child, such as CopyTo,
        /// throws.
        /// </summary>
        public void Dispose()
        {
            if (MainVirtualDeviceSettings != null)
                MainVirtualDeviceSettings.OnSettingsChanged -= MainVirtualDeviceSettings_OnSettingsChanged;
            _virtualLeftStick.Dispose();
            _virtualLeftStick = null;
            _virtualRightStick.Dispose();
            _virtualRightStick = null;
            _virtualGyro.Dispose();
            _virtualGyro = null;
        }

        /// <summary>
        /// Copies into the target's existing children through the fields, not the setters, so the
        /// target's event subscriptions stay as they were; the target must not be disposed.
        /// </summary>
        public void CopyTo(VirtualDeviceSettings item)
        {
            _virtualLeftStick.CopyTo(item._virtualLeftStick);
            _virtualRightStick.CopyTo(item._virtualRightStick);
            _virtualGyro.CopyTo(item._virtualGyro);
        }
    }
}
