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
    }
}
