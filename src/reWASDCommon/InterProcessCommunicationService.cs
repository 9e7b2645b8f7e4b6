/*
 * Declares two service contracts for calls between processes: one for administrative work such as
 * installing services and drivers, deleting device registry entries, toggling Bluetooth and
 * adapter settings and reserving HTTP and UDP ports, and one for stopping, resetting and colouring
 * LED devices. Each interface and operation carries both the System.ServiceModel and the CoreWCF
 * attributes, so one definition can serve a WCF client proxy and a CoreWCF host alike. Both extend
 * IInterProcessCommunicationServiceWCF and inherit its members.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;
using JalraLia.NET.Common.ColorStuff;
using JalraLia.NET.Common.Interfaces;
using JalraLia.NET.Common.Utils;

namespace reWASDCommon
{
    [ServiceContract]
    [CoreWCF.ServiceContract]
    public interface IAdminOperations : IInterProcessCommunicationServiceWCF
    {
        /// <summary>
        /// Operations in this interface return int, bool, Task&lt;bool&gt; or Task&lt;int&gt;;
        /// under WCF a Task-returning operation is the asynchronous form, and the message contract
        /// carries only the inner bool or int.
        /// </summary>
        [OperationContract]
        [CoreWCF.OperationContract]
        int InstallServices();

		[OperationContract]
		[CoreWCF.OperationContract]
		int InstallDriver();

		[OperationContract]
        [CoreWCF.OperationContractAttribute]
        int RestartServices();

        [OperationContract]
        [CoreWCF.OperationContractAttribute]
        int StopSystemServices();

        [OperationContract]
        [CoreWCF.OperationContractAttribute]
        int StartSystemServices();

		[OperationContract]
		[CoreWCF.OperationContractAttribute]
		int DeleteNonVolatileRebootKeys();

        [OperationContract]
        [CoreWCF.OperationContractAttribute]
        Task<bool> ChangeESP32DeviceLatency(string serialPort, int value);

        [OperationContract]
        [CoreWCF.OperationContractAttribute]
        Task<bool> DeleteESP32DeviceRegKeys(string bluetoothMacAddress);

        [OperationContract]
        [CoreWCF.OperationContractAttribute]
        Task<bool> DeleteESP32TargetRegValues(string bluetoothMacAddress);

		[OperationContract]
        [CoreWCF.OperationContractAttribute]
        Task<bool> SetUsePhysicalUSBHub(bool value);

        [OperationContract]
        [CoreWCF.OperationContractAttribute]
        Task<bool> SetAppleTrackPadSupport(bool value);

        [OperationContract]
        [CoreWCF.OperationContractAttribute]
        bool SetDisableOnCadValue(bool value);

        [OperationContract]
        [CoreWCF.OperationContractAttribute]
        Task<bool> SwitchVirtualAdapter(bool isEnabled);

        [OperationContract]
        [CoreWCF.OperationContractAttribute]
        Task<int> InitBluetoothSettingsForRewasd();

        [OperationContract]
        [CoreWCF.OperationContractAttribute]
        Task<int> RemoveBluetoothSettingsForRewasd();
        
        /// <summary>
        /// Reserve and remove come in matching pairs with identical parameters, a network flag and
        /// port for HTTP and a port alone for UDP.
        /// </summary>
        [OperationContract]
        [CoreWCF.OperationContractAttribute]
        Task<bool> ReserveHttpUrl(bool isOverLocalNetwork, int port);

        [OperationContract]
        [CoreWCF.OperationContractAttribute]
        Task<bool> RemoveHttpUrlReservation(bool isOverLocalNetwork, int port);


        [OperationContract]
        [CoreWCF.OperationContractAttribute]
        Task<bool> ReserveUDPEmulatorPort(int port);

        [OperationContract]
        [CoreWCF.OperationContractAttribute]
        Task<bool> RemoveUDPEmulatorPort(int port);

        
	}

    [ServiceContract]
    [CoreWCF.ServiceContract]
    public interface IThirdPartyOperations : IInterProcessCommunicationServiceWCF
    {
        [OperationContract]
        [CoreWCF.OperationContractAttribute]
        bool Stop();

        [OperationContract]
        [CoreWCF.OperationContractAttribute]
        bool IsAnyServiceRunning();

        [OperationContract]
        [CoreWCF.OperationContractAttribute]
        bool Reset(Infrastructure.LED.LEDDeviceInfo deviceInfo);

        /// <summary>
        /// The only operation here taking a duration, passed as an int in durationMS alongside the
        /// colour and colour mode.
        /// </summary>
        [OperationContract]
        [CoreWCF.OperationContractAttribute]
        bool SetColor(Infrastructure.LED.LEDDeviceInfo deviceInfo, zColor color, Infrastructure.Enums.LEDColorMode colorMode, int durationMS);
    }
}
