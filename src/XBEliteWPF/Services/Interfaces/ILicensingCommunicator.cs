/*
 * Sends licensing requests to the service: a version query, a raw license-control call with a byte
 * buffer and explicit input and output sizes, and reinitialisation. It raises
 * LicensingCommunicatorInited.
 */
using XBEliteWPF.License.Licensing.Enums;
using System.Threading.Tasks;
using XBEliteWPF.Infrastructure;
using reWASDCommon.Infrastructure;
using BelsaZo;

namespace XBEliteWPF.Services.Interfaces;

public interface ILicensingCommunicator
{
    Task<ServiceResponseWrapper<REWASD_GET_VERSION_RESPONSE>> GetVersion();
    Task<ServiceLicensingResponseWrapper<REWASD_LICENSE_CONTROL_RESPONSE>> LicenseControl(byte[] buffer,
        uint inputBufferSize,
        uint outputBufferSize);

    Task ReinitService(bool checkServices = true);
    event LicensingCommunicator.LicensingCommunicatorInitedDelegate LicensingCommunicatorInited;
}
