/*
 * Describes a supported controller by its type, its Icon and IconBT strings, and its
 * SupportedControllerType category. The interface is internal because it has no access modifier.
 */
using reWASDCommon.Infrastructure.Enums;

namespace reWASDCommon.Infrastructure.SupportedControllers.Controllers.Interfaces;
interface ISupportedControllerInfo
{
    ControllerTypeEnum ControllerType { get; }
    string Icon { get; }
    string IconBT { get; }

    SupportedControllerType InfoType { get; }
}
