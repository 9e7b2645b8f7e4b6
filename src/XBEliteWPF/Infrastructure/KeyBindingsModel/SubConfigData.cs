/*
 * Represents one device entry of a config. The constructor builds the main layer collection at
 * once and sizes its shift layers from the config's LayersCount, so a new device gets the same
 * layer count as the config. Dispose releases the layers and unlinks the config, while the family
 * and the index stay.
 */
using reWASDCommon.Infrastructure.Enums;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel
{
    /// <summary>
    /// The bindings of one device of a config: the Index-th gamepad, keyboard or mouse.
    /// </summary>
    public class SubConfigData
    {
        public SubConfigData(ConfigData configData, ControllerFamily controllerFamily, int index)
        {
            ConfigData = configData;
            ControllerFamily = controllerFamily;
            Index = index;
            MainXBBindingCollection = new MainXBBindingCollection(this);
            // ConfigData must not be null here. For example, a LayersCount of 1 gives no shift
            // layers, and 3 gives layers 1 and 2.
            MainXBBindingCollection.SetLayersCount(configData.LayersCount);
        }

        public ConfigData ConfigData { get; set; }

        public ControllerFamily ControllerFamily { get; }

        public int Index { get; }

        public MainXBBindingCollection MainXBBindingCollection { get; set; }

        public bool IsGamepad => ControllerFamily == ControllerFamily.Gamepad;
        public bool IsKeyboard => ControllerFamily == ControllerFamily.Keyboard;
        public bool IsMouse => ControllerFamily == ControllerFamily.Mouse;
        /// <summary>
        /// True for keyboards and mice, never for a gamepad.
        /// </summary>
        public bool IsPeripheral => IsKeyboard || IsMouse;

        public void Dispose()
        {
            MainXBBindingCollection?.Dispose();
            MainXBBindingCollection = null;
            // After this, MainXBBindingCollection and ConfigData read null.
            ConfigData = null;
        }
    }
}
