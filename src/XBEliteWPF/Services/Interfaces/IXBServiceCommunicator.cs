/*
 * Declares the asynchronous contract through which the WPF side asks a service to add, read,
 * enable and delete controller profiles, read and change controller state, drive LEDs, rumble and
 * adaptive triggers, and list radios and Bluetooth devices. Some members hand back the raw
 * ServiceResponseWrapper around a REWASD response struct, while others reduce the answer to a
 * list, a bool, a state object or a Slot. Controllers are addressed by a ulong id paired with a
 * uint type, and profiles by a ushort service profile id. SendControllerVibration is the only
 * member that returns void, so it cannot be awaited.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BelsaZo;
using reWASDCommon.Infrastructure;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.LED;
using XBEliteWPF.Infrastructure;

namespace XBEliteWPF.Services.Interfaces
{
	public interface IXBServiceCommunicator
	{
		/// <summary>
		/// Returns a bare Task, so callers learn only of completion or a faulted task, never a
		/// result.
		/// </summary>
		Task CheckServiceAreStarted();

		/// <summary>
		/// Only profile and controllerType are required; oldProfileId and flags default to 0, the
		/// three bools to false and both remap objects to null, so a plain call passes just the
		/// first two arguments.
		/// </summary>
		Task<ServiceResponseWrapper<REWASD_ADD_PROFILE_RESPONSE>> AddProfile(REWASD_CONTROLLER_PROFILE profile,
			ControllerTypeEnum[] controllerType, ushort oldProfileId = 0, ushort flags = 0, bool showGuiMessages = false,
			EnableRemapBundle enableRemapBundle = null, EnableRemapResponse enableRemapResponse = null, bool skipValidation = false);

		Task<ServiceResponseWrapper<REWASD_GET_VERSION_RESPONSE>> GetVersion();

		Task<ServiceResponseWrapper<REWASD_GET_PROFILE_INFO_RESPONSE>> GetProfileInfo();

		Task<ServiceResponseWrapper<REWASD_GET_PROFILE_RESPONSE>> GetProfile(ushort serviceProfileId);

		Task<ServiceResponseWrapper<REWASD_GET_PROFILE_STATE_RESPONSE>> GetProfileState(ushort serviceProfileId, bool isPoller = false);

		Task<ServiceResponseWrapper<REWASD_DEL_PROFILES_RESPONSE>> DeleteAllProfiles();

		Task<ServiceResponseWrapper<REWASD_DEL_PROFILES_RESPONSE>> DeleteProfile(ushort serviceProfileId);

		Task<ServiceResponseWrapper<REWASD_DEL_PROFILES_RESPONSE>> DeleteProfiles(ushort[] serviceProfileIDs);

		Task<ServiceResponseWrapper<REWASD_GET_CONTROLLER_LIST_RESPONSE>> GetControllersResponse();

		/// <summary>
		/// Takes the same id and type pair that the LED, vibration and gyro members use to pick a
		/// controller; isPoller defaults to false, as in GetProfileState.
		/// </summary>
		Task<ServiceResponseWrapper<REWASD_GET_CONTROLLER_STATE_RESPONSE>> GetControllerState(ulong id, uint type, bool isPoller = false);

		Task<ServiceResponseWrapper<REWASD_SET_CONTROLLER_STATE_RESPONSE>> SetControllerState(REWASD_SET_CONTROLLER_STATE_REQUEST newRequest);

		/// <summary>
		/// Unlike GetControllersResponse, this returns a plain list of controller info rather than
		/// the response wrapper, and all three switches default to false.
		/// </summary>
		Task<List<REWASD_CONTROLLER_INFO>> GetControllersList(bool disableFilters = false, bool traceControllers = false,
			bool showGuiMessages = false);

		Task<List<REWASD_CONTROLLER_PROFILE_EX>> GetProfilesList();

		Task<GamepadState> GetGamepadPressedButtons(ulong id, uint type, ControllerTypeEnum controllerType,
			bool returnElitePhysSlot = false);

		Task<MouseState> GetMousePressedButtons(ulong id, uint type, ControllerTypeEnum controllerType);

		Task<GamepadState> GetVirtualGamepadPressedButtons(ushort serviceProfileId);

		Task<byte[]> GetVirtualControllerReport(ushort serviceProfileId);

		/// <summary>
		/// The nullable Slot lets this report no slot as null, whereas GetProfileSlot's result type
		/// is a non-nullable Slot.
		/// </summary>
		Task<Slot?> GetActivePhysicalSlot(ulong id, uint type, ControllerTypeEnum controllerType);

		Task<ServiceResponseWrapper<REWASD_GET_RADIO_INFO_RESPONSE>> GetRadioInfoResponse();

		Task<List<REWASD_RADIO_INFO>> GetRadioInfoList();

		Task<List<BluetoothDeviceInfo>> GetBluetoothDeviceInfoList(uint flags);

		Task<bool> IsControllerPressedButton(ulong id, uint type, ControllerTypeEnum controllerType);

		/// <summary>
		/// profileId, flag, flagOverride and force have the same defaults here and in
		/// SetGamepadRGBLed; the Default variants below take only the controller and the LED bits
		/// or colour.
		/// </summary>
		Task<bool> SetGamepadPlayerLed(ulong id, uint type, PlayerLedBits playerLeds, ushort profileId = 0, uint flag = 0,
			bool flagOverride = false, bool force = false);

		Task<bool> SetGamepadRGBLed(ulong id, uint type, byte red, byte green, byte blue, ushort profileId = 0,
			uint flag = 0, bool flagOverride = false, bool force = false);

		Task<bool> SetGamepadPlayerLedDefault(ulong id, uint type, PlayerLedBits playerLeds);

		Task<bool> SetDualSenseMicLedOptions(ulong id, uint type, bool pulsation = false);

		Task<bool> SetGamepadRGBLedDefault(ulong id, uint type, byte red, byte green, byte blue);

		Task<bool> SetProfileActiveState(ushort serviceProfileId, bool enabled = true, bool debugMacroCommands = false,
			bool debugMaskProcessing = false, bool setProfileVariables = false, byte[] profileVariablesMask = null,
			long[] profileVariables = null, bool showGuiMessages = false);

		Task<Slot> GetProfileSlot(ushort serviceProfileId);

		Task<ServiceResponseWrapper<REWASD_SET_PROFILE_STATE_RESPONSE>> SetProfileState(REWASD_SET_PROFILE_INFO[] info,
			bool setProfileVariables = false);

		/// <summary>
		/// Plural form of SetProfileActiveState: an array of profile ids and an array of bool
		/// states replace the single id and flag, and the remap bundle and response may be passed
		/// as in AddProfile.
		/// </summary>
		Task<bool> SetProfilesActiveState(ushort[] serviceProfileId, bool[] status, bool showGuiMessages = false,
			EnableRemapBundle enableRemapBundle = null, EnableRemapResponse enableRemapResponse = null);

		Task<bool> SetOverlayRadialMenuActiveSector(ushort serviceProfileId, int mainSectorIndex, int subSectorIndex,
			bool isCloseOnApply, bool showSubmenuBroadcastApplyReceived = false);

		Task<bool> JumpToPrevLayer(ushort serviceProfileId);

		Task<ServiceResponseWrapper<REWASD_SET_CONTROLLER_OPTIONS_RESPONSE>> SetControllerOptions(REWASD_SET_CONTROLLER_OPTIONS_REQUEST newRequest);

		/// <summary>
		/// Both sides default to strong mode with intensity 7, so a call with only id and type sets
		/// left and right alike.
		/// </summary>
		Task<bool> SteamDeckSetMotorIntensitySettings(ulong id, uint type, bool leftIntensityStrong = true, byte leftIntensity = 7,
			bool rightIntensityStrong = true, byte rightIntensity = 7);

		Task<ServiceResponseWrapper<REWASD_SET_ADAPTIVE_TRIGGERS_RESPONSE>> SetAdaptiveTrigger(ulong id, uint type,
			bool leftTrigger = false, bool rightTrigger = false, byte[] leftAdaptiveTriggerData = null, byte[] rightAdaptiveTriggerData = null,
			ushort profileId = 0);

		Task<bool> ControllerKeyboardMouseInput(ulong id, uint type);

		Task<bool> ControllerPowerDown(ulong id, uint type);

		Task<bool> ControllerChangeMasterAddress(ulong id, uint type, ulong masterBthAddr);

		Task<bool> ControllerStartManualSoftwareGyroReCalibration(ulong id, uint type);

		Task<bool> ControllerStartManualHardwareGyroReCalibration(ulong id, uint type);

		Task<bool> ControllerUpdateGyroCalibrationMode(ulong id, uint type);

		/// <summary>
		/// The void return gives callers no completion or success signal; rumbleDuration defaults
		/// to 300 and amplitude to 50.
		/// </summary>
		void SendControllerVibration(ulong id, uint type, ushort rumbleDuration = 300, byte amplitude = 50, ushort profileId = 0);

		Task<bool> SwitchControllerToHidMode(ulong id, uint type);

		Task ReinitService(bool checkServices = true);

		Task SetFileUsersFullAccess(string filePath);

		/// <summary>
		/// Exclusive-capture profiles, hidden applied configs and special profiles each get a list
		/// query and a delete; the first two also offer a lookup by a ulong id, and hidden applied
		/// configs alone can be deleted per id.
		/// </summary>
		Task<List<REWASD_CONTROLLER_PROFILE_EX>> GetExclusiveCaptureProfilesList();

		Task DeleteExclusiveCaptureProfiles();

		Task<List<REWASD_CONTROLLER_PROFILE_EX>> FindExclusiveCaptureProfile(ulong id);

		Task<List<REWASD_CONTROLLER_PROFILE_EX>> GetHiddenAppliedConfigsList();

		Task DeleteAllHiddenAppliedConfigs();

		Task DeleteHiddenAppliedConfig(ulong id);

		Task<List<REWASD_CONTROLLER_PROFILE_EX>> FindHiddenAppliedConfig(ulong id);

		Task DeleteSpecialProfiles();

		Task<List<REWASD_CONTROLLER_PROFILE_EX>> GetSpecialProfilesList();
	}
}
