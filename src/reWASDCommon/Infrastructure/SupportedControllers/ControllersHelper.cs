/*
 * Keeps one static list of controller descriptions and a dictionary over that list, keyed by
 * controller type.
 */
using System.Collections.Generic;
using System.Linq;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.SupportedControllers.Base;
using reWASDCommon.Infrastructure.SupportedControllers.Controllers;

namespace reWASDCommon.Infrastructure.SupportedControllers
{
    /// <summary>
    /// One description of every supported controller, gamepads first. The list order decides which
    /// entry ConvertPhysicalTypeToEnum returns when two gamepads share a service code.
    /// </summary>
    public static class ControllersHelper
    {
        /// <summary>
        /// Built once when the type is initialized. Each entry is a single instance, shared by
        /// every reader of the list and of the dictionary.
        /// </summary>
        public static List<SupportedControllerInfo> SupportedControllers { get; } = new List<SupportedControllerInfo>
        {
            new Unknown(),
            new XboxOne(),
            new XboxOneX(),
            new XboxElite(),
            new XboxElite2(),
            new SonyDualSenseUSB(),
            new SonyDualSenseBT(),
            new SonyDualSenseEdgeUSB(),
            new SonyDualSenseEdgeBT(),
            new Steam(),
            new AzeronCyro(),
            new RazerWolverine2(),
            new PelvinoNexusUSB(),
            new PelvinoNexusBT(),
            new ThrustmasterDA4(),
            new SNES(),
            new SNESNso(),
            new SegaGenesis(),
            new SwitchOnlineN64(),
            new WiiRemote(),
            new WiiNunchuk(),
            new WiiClassic(),
            new Sensor(),
            new Consumer(),
            new System(),
            new MaxKeyboard(),
            new MaxMouse(),
            new EngineController_Keyboard(),
            new EngineController_Mouse(),
            new EngineController_MouseTouchpad()
        };

        /// <summary>
        /// Must stay below SupportedControllers, because static initializers run in declaration
        /// order; placed above it, the list would still be null here. ToDictionary throws if two
        /// entries report the same ControllerType, which is why SonyDualSenseEdgeUSB overrides it
        /// rather than inheriting the one from SonyDualSenseUSB. A type that is absent from the
        /// list, such as Xbox360, is not a key.
        /// </summary>
        public static Dictionary<ControllerTypeEnum, SupportedControllerInfo> SupportedControllersDictionary { get; } =
            SupportedControllers.ToDictionary(info => info.ControllerType);
    }
}
