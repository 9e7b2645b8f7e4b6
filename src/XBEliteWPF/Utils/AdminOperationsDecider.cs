/*
 * Exposes a set of administrative operations, such as installing services and drivers, reserving
 * HTTP URLs and UDP ports, clearing ESP32 registry entries and changing device settings, through
 * one shared object. None of the public methods does the work itself. Each packs its arguments, if
 * it has any, into an object array and passes them with an operation name to a decider method
 * inherited from BaseAdminOperationsDecider, then returns that method's int or bool. The class
 * also gives the base class the helper program, mutex, pipe and verb names it needs. Callers reach
 * it through the static Instance property.
 */
using System;
using System.Threading.Tasks;
using JalraLia.NET.Common.WCF;
using reWASDCommon;

namespace XBEliteWPF.Utils;

public class AdminOperationsDecider : BaseAdminOperationsDecider<IAdminOperations, AdminOperationsService>,
    IAdminOperations
{
  /// <summary>
  /// Holds the single shared instance, which is created the first time Instance is read and reused
  /// after that.
  /// </summary>
  private static AdminOperationsDecider _instance;

  /// <summary>
  /// These four overrides give the base class a helper executable name, a mutex name, a pipe name
  /// and the shell verb "runas", which on Windows asks to start a process with elevated rights.
  /// </summary>
  protected override string HelperApplicationName => "reWASDUACHelper.exe";
  protected override string HelperApplicationMutex => "reWASDUACWCFMutexName";
  protected override string PipeName => "reWASDUACWCFPipeName";
  protected override string RunVerb => "runas";

  public static AdminOperationsDecider Instance
  {
    get
    {
      if( _instance == null )
      {
        _instance = new AdminOperationsDecider();
      }

      return _instance;
    }
  }

   /// <summary>
   /// The string passed here, not the C# method name, selects the operation. Renaming the method
   /// leaves behaviour unchanged, but editing the string changes what runs.
   /// </summary>
   public int InstallServices() 
   {
       return DecideAndExecuteIntServiceOperation("InstallServices");
   }
   
   public int InstallDriver() 
   {
       return DecideAndExecuteIntServiceOperation("InstallDriver");
   }

   public int RestartServices() 
   {
       return DecideAndExecuteIntServiceOperation("RestartServices");
   }

   public int StopSystemServices() 
   {
       return DecideAndExecuteIntServiceOperation("StopSystemServices");
   }
   
   public int StartSystemServices() 
   {
       return DecideAndExecuteIntServiceOperation("StartSystemServices");
   }

   public async Task<bool> ReserveHttpUrl(bool isOverLocalNetwork, int port) 
   {
       // Arguments are boxed in the same order as the method's parameters, so reordering the array
       // changes what the operation receives.
       var @params = new object[] { isOverLocalNetwork, port };
       var result = await DecideAndExecuteBoolServiceOperationAsync(@params, "ReserveHttpUrl");

       return result;
   }
   
   public async Task<bool> RemoveHttpUrlReservation(bool isOverLocalNetwork, int port) 
   {
       var @params = new object[] { isOverLocalNetwork, port };
       var result = await DecideAndExecuteBoolServiceOperationAsync(@params, "RemoveHttpUrlReservation");

       return result;
   }
   
   public async Task<bool> ReserveUDPEmulatorPort(int port) 
   {
       var @params = new object[] { port };
       var result = await DecideAndExecuteBoolServiceOperationAsync(@params, "ReserveUDPEmulatorPort");

       return result;
   }
   
   public async Task<bool> RemoveUDPEmulatorPort(int port) 
   {
       var @params = new object[] { port };
       var result = await DecideAndExecuteBoolServiceOperationAsync(@params, "RemoveUDPEmulatorPort");

       return result;
   }

   public int DeleteNonVolatileRebootKeys() 
   {
       return DecideAndExecuteIntServiceOperation("DeleteNonVolatileRebootKeys");
   }
   
   public async Task<bool> DeleteESP32DeviceRegKeys(string bluetoothMacAddress) 
   {
       // The MAC address string is passed on as given, with no formatting or null check here.
       var @params = new object[] { bluetoothMacAddress };
       var result = await DecideAndExecuteBoolServiceOperationAsync(@params, "DeleteESP32DeviceRegKeys");
       
       return result;
   }

   public async Task<bool> SetUsePhysicalUSBHub(bool value)
   {
     var @params = new object[] { value };
     var result = await DecideAndExecuteBoolServiceOperationAsync( @params, "SetUsePhysicalUSBHub" );

     return result;
   }
   
   public async Task<bool> SetAppleTrackPadSupport(bool value)
   {
     var @params = new object[] { value };
     var result = await DecideAndExecuteBoolServiceOperationAsync( @params, "SetAppleTrackPadSupport" );

     return result;
   }
   
   /// <summary>
   /// The serial port comes first and the latency value second, matching the parameter order.
   /// </summary>
   public async Task<bool> ChangeESP32DeviceLatency( string serialPort, int value ) 
   {
     var @params = new object[] { serialPort, value };
     var result = await DecideAndExecuteBoolServiceOperationAsync(@params, "ChangeESP32DeviceLatency");

     return result;
   }
   
   public async Task<bool> DeleteESP32TargetRegValues(string bluetoothMacAddress) 
   {
       var @params = new object[] { bluetoothMacAddress };
       var result = await DecideAndExecuteBoolServiceOperationAsync(@params, "DeleteESP32TargetRegValues");
       
       return result;
   }

   public async Task<bool> SwitchVirtualAdapter(bool isEnabled)
   {
     var @params = new object[] { isEnabled };
     var result = await DecideAndExecuteBoolServiceOperationAsync( @params, "SwitchVirtualAdapter" );

     return result;
   }
   
   /// <summary>
   /// Unlike its neighbours, this method is synchronous and uses the WithParams variant, so the
   /// caller blocks until the bool result comes back.
   /// </summary>
   public bool SetDisableOnCadValue(bool value)
   {
     var @params = new object[] { value };
		 var result = DecideAndExecuteBoolServiceOperationWithParams( @params, "SetDisableOnCadValue" );

		 return result;
   }

   /// <summary>
   /// Takes no arguments, so it uses the async int variant that receives only the operation name.
   /// </summary>
   public async Task<int> InitBluetoothSettingsForRewasd()
   {
     var result = await DecideAndExecuteIntServiceOperationAsync( "InitBluetoothSettingsForRewasd" );

     return result;
   }
   
   public async Task<int> RemoveBluetoothSettingsForRewasd()
   {
     var result = await DecideAndExecuteIntServiceOperationAsync( "RemoveBluetoothSettingsForRewasd" );

     return result;
   }
}
