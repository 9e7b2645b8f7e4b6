// Stand-in for the admin operations service that the elevated helper reWASDUACHelper.exe hosts (a
// host program, not part of this library: the services, the driver and their settings are its
// own). Nothing here installs or changes anything: every operation reports that it is not
// supported here (ERROR_NOT_SUPPORTED, or false).
using System.Threading.Tasks;
using JalraLia.NET.Common.Utils;
using reWASDCommon.Infrastructure.Enums;

namespace reWASDCommon
{
    /// <summary>
    /// Each IAdminOperations member goes through NotSupported, either directly or through Failed,
    /// and none of them reads its arguments (ports, addresses, flags).
    /// </summary>
    public class AdminOperationsService : IAdminOperations
    {
        /// <summary>
        /// Writes one trace line that names the operation and returns ERROR_NOT_SUPPORTED as an
        /// int. The int members hand that code back as their result.
        /// </summary>
        private static int NotSupported(string operationName)
        {
            Tracer.TraceWrite($"AdminOperationsService.{operationName}: not supported by this stand-in", false);
            return (int)Win32Error.ERROR_NOT_SUPPORTED;
        }

        /// <summary>
        /// Every int member returns the code from NotSupported, so a caller that checks for 0
        /// treats the install, restart or start as failed.
        /// </summary>
        public int InstallServices() => NotSupported(nameof(InstallServices));

        public int InstallDriver() => NotSupported(nameof(InstallDriver));

        public int RestartServices() => NotSupported(nameof(RestartServices));

        public int StopSystemServices() => NotSupported(nameof(StopSystemServices));

        public int StartSystemServices() => NotSupported(nameof(StartSystemServices));

        public int DeleteNonVolatileRebootKeys() => NotSupported(nameof(DeleteNonVolatileRebootKeys));

        public Task<bool> ChangeESP32DeviceLatency(string serialPort, int value) => Failed(nameof(ChangeESP32DeviceLatency));

        public Task<bool> DeleteESP32DeviceRegKeys(string bluetoothMacAddress) => Failed(nameof(DeleteESP32DeviceRegKeys));

        public Task<bool> DeleteESP32TargetRegValues(string bluetoothMacAddress) => Failed(nameof(DeleteESP32TargetRegValues));

        public Task<bool> SetUsePhysicalUSBHub(bool value) => Failed(nameof(SetUsePhysicalUSBHub));

        public Task<bool> SetAppleTrackPadSupport(bool value) => Failed(nameof(SetAppleTrackPadSupport));

        /// <summary>
        /// The bool members compare the code with 0, the Win32 success value. ERROR_NOT_SUPPORTED
        /// is non-zero, so the result is false.
        /// </summary>
        public bool SetDisableOnCadValue(bool value) => NotSupported(nameof(SetDisableOnCadValue)) == 0;

        public Task<bool> SwitchVirtualAdapter(bool isEnabled) => Failed(nameof(SwitchVirtualAdapter));

        /// <summary>
        /// The code is wrapped in a task that has already completed, so awaiting it returns at once
        /// with ERROR_NOT_SUPPORTED.
        /// </summary>
        public Task<int> InitBluetoothSettingsForRewasd() => Task.FromResult(NotSupported(nameof(InitBluetoothSettingsForRewasd)));

        public Task<int> RemoveBluetoothSettingsForRewasd() => Task.FromResult(NotSupported(nameof(RemoveBluetoothSettingsForRewasd)));

        public Task<bool> ReserveHttpUrl(bool isOverLocalNetwork, int port) => Failed(nameof(ReserveHttpUrl));

        public Task<bool> RemoveHttpUrlReservation(bool isOverLocalNetwork, int port) => Failed(nameof(RemoveHttpUrlReservation));

        public Task<bool> ReserveUDPEmulatorPort(int port) => Failed(nameof(ReserveUDPEmulatorPort));

        public Task<bool> RemoveUDPEmulatorPort(int port) => Failed(nameof(RemoveUDPEmulatorPort));

        /// <summary>
        /// Same comparison as SetDisableOnCadValue, returned as a completed Task&lt;bool&gt;. No
        /// work is scheduled, so a caller that awaits it never waits.
        /// </summary>
        private static Task<bool> Failed(string operationName) => Task.FromResult(NotSupported(operationName) == 0);
    }
}
