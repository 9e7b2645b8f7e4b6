using System.Collections.Generic;
using System.Linq;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel.ControllerBindings
{
    /// <summary>
    /// Key and mouse button bindings of one collection, one per key scan code.
    /// </summary>
    public class ControllerBindingsCollection : List<ControllerBinding>
    {
        public ControllerBindingsCollection(BaseXBBindingCollection hostCollection, bool createOnDemand)
        {
            HostCollection = hostCollection;
            CreateOnDemand = createOnDemand;
        }

        public BaseXBBindingCollection HostCollection { get; set; }

        /// <summary>
        /// When set, reading a key that has no binding adds a new one; otherwise the read gives
        /// null.
        /// </summary>
        public bool CreateOnDemand { get; set; }

        public bool Contains(KeyScanCodeV2 keyScanCode) => this.Any(x => Equals(x.KeyScanCode, keyScanCode));

        public XBBinding this[KeyScanCodeV2 keyScanCode]
        {
            get
            {
                ControllerBinding controllerBinding = this.FirstOrDefault(x => Equals(x.KeyScanCode, keyScanCode));
                if (controllerBinding == null && CreateOnDemand)
                {
                    controllerBinding = new ControllerBinding(keyScanCode, new XBBinding(HostCollection, keyScanCode), this);
                    Add(controllerBinding);
                }

                return controllerBinding?.XBBinding;
            }
            // A new binding takes the key it is stored under and replaces the old one, if any.
            set
            {
                RemoveAll(x => Equals(x.KeyScanCode, keyScanCode));
                if (value != null)
                {
                    Add(new ControllerBinding(keyScanCode, value, this));
                }
            }
        }
    }
}
