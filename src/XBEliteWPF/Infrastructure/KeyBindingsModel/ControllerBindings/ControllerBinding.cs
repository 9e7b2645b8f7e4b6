using System.Linq;
using XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel.ControllerBindings
{
    /// <summary>
    /// The binding of one keyboard key or mouse button of a collection.
    /// </summary>
    public class ControllerBinding
    {
        public ControllerBinding(XBBinding xbBinding, ControllerBindingsCollection hostCollection)
        {
            XBBinding = xbBinding;
            HostCollection = hostCollection;
        }

        public ControllerBinding(KeyScanCodeV2 keyScanCode, XBBinding xbBinding, ControllerBindingsCollection hostCollection)
            : this(xbBinding, hostCollection)
        {
            XBBinding.KeyScanCode = keyScanCode;
        }

        public XBBinding XBBinding { get; set; }

        public ControllerBindingsCollection HostCollection { get; set; }

        public KeyScanCodeV2 KeyScanCode => XBBinding?.KeyScanCode;

        /// <summary>
        /// The readers build a key's activators with an empty gamepad button; this points each of
        /// them at the key, which their key-based rules (turbo, toggle) read.
        /// </summary>
        public void Validate()
        {
            foreach (ActivatorXBBinding activator in XBBinding.ActivatorXBBindingDictionary.Values.Where(x => x != null))
            {
                if (activator.ControllerButton?.IsKeyScanCode != true || !Equals(activator.KeyScanCode, KeyScanCode))
                {
                    activator.ControllerButton = new AssociatedControllerButton { KeyScanCode = KeyScanCode };
                }
            }
        }
    }
}
