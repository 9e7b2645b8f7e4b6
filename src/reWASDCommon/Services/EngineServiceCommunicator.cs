/*
 * Talks to the remapping service over a native named pipe on behalf of one engine controller,
 * identified by an id and a gamepad, keyboard or mouse type. The constructor loads, or creates and
 * saves, a persistent internal registry id for keyboard and mouse types. ReinitService opens the
 * pipe and marks the communicator ready. AddEngineController, SetEngineGamepadState and
 * SetEnginePeripheralState wait for that readiness, take a one-slot semaphore so only one
 * transaction uses the pipe at a time, build a binary request and send it through SendPipeRequst.
 * RemoveEngineController and Dispose close the pipe and clear the ready flag, so later requests
 * wait until ReinitService runs again.
 */
using JalraLia.NET.Common.Utils;
using BelsaZo;
using reWASDCommon.Infrastructure;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Network.HTTP.DataTransferObjects;
using System;
using System.Linq;
using System.Threading.Tasks;
using XBEliteWPF.Utils;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;

namespace reWASDCommon.Services;

public class EngineServiceCommunicator : IDisposable
{
    /// <summary>
    /// Created by Init, then closed and nulled by Dispose; while it is null or disconnected,
    /// SendPipeRequst returns null and requests come back invalid.
    /// </summary>
    private NativeNamedPipeClient _engineControllerPipeClient = null;

    /// <summary>
    /// Poll interval used while waiting for readiness; one 60000 ms wait round is 1200 polls.
    /// </summary>
    public const int REWASD_SERVICE_CHECK_TIME = 50; // ms

    /// <summary>
    /// A count of 1 serializes pipe transactions and RemoveEngineController's close, so the pipe is
    /// never closed in the middle of a Transact.
    /// </summary>
    private readonly AsyncSemaphore _engineControllerCommunicatorSemaphore = new AsyncSemaphore(1);
    /// <summary>
    /// Set only after Init's Connect completes and cleared by Dispose; the request methods poll it
    /// before they take the lock.
    /// </summary>
    private bool _isCommunicatorInited = false;
    private readonly ulong _id;
    private readonly uint _type;
    /// <summary>
    /// Stays 0 unless the type is keyboard and the registry value loads or is created;
    /// AddEngineController then falls back to _id.
    /// </summary>
    private readonly ulong _idKeyboardInternal = 0; //generated here for internal purposes
    /// <summary>
    /// Stays 0 unless the type is mouse and the id loads or is created.
    /// </summary>
    private readonly ulong _idMouseInternal = 0; //generated here for internal purposes
    /// <summary>
    /// Length of one wait round in WaitForEngineControllerCommunicatorInited; 60000 fits in a
    /// ushort, whose maximum is 65535.
    /// </summary>
    private const ushort INIT_WAIT_TIMEOUT = 60000; // ms

    public EngineServiceCommunicator(ulong id, uint type, AddEngineControllerInfo info)
    {
        _id = id;
        _type = type;

        Tracer.TraceWrite($"EngineServiceCommunicator: Constructor: Id = {_id}, Type = 0x{_type:X}",
            false);

        // Any exception in the registry steps is swallowed; fields not yet assigned keep their 0
        // defaults, and construction still succeeds.
        try
        {
            // Keyboard engines reuse the id saved as EngineKeyboardId under the Controllers key
            // for this id, so the same engine id maps to the same internal id across runs; a
            // missing or empty value gets a new random id that is written back.
            if (IsEngineTypeKeyboard())
            {
                var keyboardIdString = RegistryHelper.GetString(@"Controllers\" + id, "EngineKeyboardId",
                    "", false);
                if (string.IsNullOrEmpty(keyboardIdString))
                {
                    _idKeyboardInternal = XBUtils.RNGRandomULong();

                    Tracer.TraceWrite(
                        $"EngineServiceCommunicator: Constructor: generate new EngineKeyboardId {_idKeyboardInternal}",
                        false);
                    RegistryHelper.SetString(@"Controllers\" + id, "EngineKeyboardId",
                        _idKeyboardInternal.ToString());
                }
                else
                {
                    // Convert throws on non-numeric text; the catch below then leaves the internal
                    // id at 0.
                    _idKeyboardInternal = Convert.ToUInt64(keyboardIdString);
                }

                Tracer.TraceWrite(
                    $"EngineServiceCommunicator: Constructor: EngineKeyboardId = {_idKeyboardInternal}", false);
            }

            if (IsEngineTypeMouse())
            {
                var mouseIdString = RegistryHelper.GetString(@"Controllers\" + id, "EngineMouseId", "", false);
                if (string.IsNullOrEmpty(mouseIdString))
                {
                    _idMouseInternal = XBUtils.RNGRandomULong();
                    // Runs only when a new mouse id is created and info lists a mouse-touchpad
                    // type: the first such type is stored as EngineControllerType under the new
                    // id's own registry key, and info.Name is saved as that id's friendly name.
                    if (info.EngineControllerTypes.Any(x => x.IsMouseTouchpad()))
                    {
                        var findItem = info.EngineControllerTypes.Find(x => x.IsMouseTouchpad());
                        RegistryHelper.SetValue(@"Controllers\" + _idMouseInternal, "EngineControllerType",
                            (int)findItem);
                        XBUtils.SetControllerSavedFriendlyName(_idMouseInternal.ToString(), info.Name);
                    }

                    Tracer.TraceWrite(
                        $"EngineServiceCommunicator: Constructor: generate new EngineMouseId {_idMouseInternal}",
                        false);
                    RegistryHelper.SetString(@"Controllers\" + id, "EngineMouseId",
                        _idMouseInternal.ToString());
                }
                else
                {
                    _idMouseInternal = Convert.ToUInt64(mouseIdString);
                }

                Tracer.TraceWrite(
                    $"EngineServiceCommunicator: Constructor: EngineMouseId = {_idMouseInternal}", false);
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Closes the pipe only if Dispose has not already nulled the client.
    /// </summary>
    ~EngineServiceCommunicator()
    {
        if (_engineControllerPipeClient != null)
        {
            Dispose();
        }
    }

    /// <summary>
    /// A second call finds a null client and only logs again and clears the flag again; afterwards,
    /// IsInited is false and the request methods wait until ReinitService reconnects.
    /// </summary>
    public void Dispose()
    {
        Tracer.TraceWrite($"EngineServiceCommunicator: Dispose: Id = {_id}, Type = 0x{_type:X}", false);

        _engineControllerPipeClient?.Close();
        _engineControllerPipeClient = null;
        _isCommunicatorInited = false;
    }

    /// <summary>
    /// Must run before any request can proceed, because the request methods wait on the flag that
    /// Init sets.
    /// </summary>
    public async Task ReinitService()
    {
        await Init();
    }

    private async Task Init()
    {
        // Each call assigns a new client to the field; if Connect throws, the flag stays false and
        // waiting requests keep waiting.
        _engineControllerPipeClient = new NativeNamedPipeClient();
        await _engineControllerPipeClient.Connect();

        _isCommunicatorInited = true;
    }

    /// <summary>
    /// The inner loop polls every 50 ms for up to 60000 ms, and the outer loop then starts a new
    /// round, so the method returns only once the flag is set, and its result is always true.
    /// </summary>
    private async Task<bool> WaitForEngineControllerCommunicatorInited()
    {
        while (!_isCommunicatorInited)
        {
            var curWaitTime = 0;
            while (!_isCommunicatorInited && curWaitTime < INIT_WAIT_TIMEOUT)
            {
                await Task.Delay(REWASD_SERVICE_CHECK_TIME);
                curWaitTime += REWASD_SERVICE_CHECK_TIME;
            }
        }

        return true;
    }

    public ulong GetEngineId()
    {
        return _id;
    }

    public uint GetEngineType()
    {
        return _type;
    }

    public bool IsEngineTypeGamepad()
    {
        return _type == (uint)REWASD_ADD_ENGINE_CONTROLLER_TYPE.REWASD_ADD_ENGINE_CONTROLLER_TYPE_GAMEPAD;
    }

    public bool IsEngineTypeKeyboard()
    {
        return _type == (uint)REWASD_ADD_ENGINE_CONTROLLER_TYPE.REWASD_ADD_ENGINE_CONTROLLER_TYPE_KEYBOARD;
    }

    public bool IsEngineTypeMouse()
    {
        return _type == (uint)REWASD_ADD_ENGINE_CONTROLLER_TYPE.REWASD_ADD_ENGINE_CONTROLLER_TYPE_MOUSE;
    }

    public bool IsInited()
    {
        // Needs both the flag and a live connection, because the flag alone stays true if the pipe
        // drops after Init.
        return _isCommunicatorInited && _engineControllerPipeClient?.IsConnected() == true;
    }

    /// <summary>
    /// Returns IsResponseValid false when _id or _type is 0, when serialization yields null, or
    /// when the pipe returns no bytes; otherwise it parses the reply bytes into the response
    /// structure.
    /// </summary>
    public async Task<ServiceResponseWrapper<REWASD_ADD_ENGINE_CONTROLLER_RESPONSE>> AddEngineController()
    {
        // Waits before taking the lock, so a caller still waiting for readiness does not hold the
        // semaphore.
        await WaitForEngineControllerCommunicatorInited();

        using (await new AsyncLock(_engineControllerCommunicatorSemaphore).LockAsync())
        {
            Tracer.TraceWrite($"EngineServiceCommunicator: AddEngineController: Id = {_id}, Type = 0x{_type:X}",
                false);
            var result = new ServiceResponseWrapper<REWASD_ADD_ENGINE_CONTROLLER_RESPONSE>(default, false);
            if (_id == 0 || _type == 0)
            {
                return result;
            }

            REWASD_ADD_ENGINE_CONTROLLER_REQUEST request = REWASD_ADD_ENGINE_CONTROLLER_REQUEST.CreateBlankInstance();
            {
                // Header size is the marshaled size of the request struct itself.
                request.Header.Size = (uint)System.Runtime.InteropServices.Marshal.SizeOf(request);
                request.Header.Command = (uint)RemapCommand.REWASD_CMD_ADD_ENGINE_CONTROLLER;
                // Keyboard and mouse engines register under their internal id when one was loaded;
                // a gamepad, or a 0 internal id, uses _id. For example, a keyboard type with an
                // internal id of 0 sends request.Id = _id.
                if (IsEngineTypeKeyboard() && _idKeyboardInternal != 0)
                {
                    request.Id = _idKeyboardInternal;
                    Tracer.TraceWrite($"EngineServiceCommunicator: AddEngineController: EngineKeyboardId = {_idKeyboardInternal}", false);
                }
                else if (IsEngineTypeMouse() && _idMouseInternal != 0)
                {
                    request.Id = _idMouseInternal;
                    Tracer.TraceWrite($"EngineServiceCommunicator: AddEngineController: EngineMouseId = {_idMouseInternal}", false);
                }
                else
                    request.Id = _id;
                request.Type = _type;

                // GuiEngineContext is always the outer _id, even when Id holds the internal one.
                request.GuiEngineContext = _id;
            }

            byte[] dataToSend = request.ObjectToByteArray();
            if (dataToSend == null)
            {
                return result;
            }

            // The reply buffer is sized to exactly the marshaled response struct.
            var response = await EngineControllerSendPipeRequst(dataToSend,
            (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(REWASD_ADD_ENGINE_CONTROLLER_RESPONSE)));
            if ((response != null) && (response.Length > 0))
            {
                result.ServiceResponse = response.ByteArrayToStructure<REWASD_ADD_ENGINE_CONTROLLER_RESPONSE>();
                result.IsResponseValid = true;
            }

            return result;
        }
    }

    /// <summary>
    /// Does not wait for readiness; it takes the lock so that any transaction in flight finishes
    /// before Dispose closes the pipe.
    /// </summary>
    public async Task RemoveEngineController()
    {
        using (await new AsyncLock(_engineControllerCommunicatorSemaphore).LockAsync())
        {
            Tracer.TraceWrite(
                $"EngineServiceCommunicator: RemoveEngineController: Id = {_id}, Type = 0x{_type:X}", false);

            Dispose();
        }
    }

    public async Task<ServiceResponseWrapper<REWASD_SET_CONTROLLER_STATE_RESPONSE>> SetEngineGamepadState(
        REWASD_SET_CONTROLLER_STATE_REQUEST newRequest)
    {
        await WaitForEngineControllerCommunicatorInited();

        using (await new AsyncLock(_engineControllerCommunicatorSemaphore).LockAsync())
        {
            var result = new ServiceResponseWrapper<REWASD_SET_CONTROLLER_STATE_RESPONSE>(default, false);

            // Checks the request's own Id and Type, not this communicator's, and returns an
            // invalid result before any byte is sent.
            if (newRequest.Id == 0 ||
                newRequest.Type != (uint)REWASD_ADD_ENGINE_CONTROLLER_TYPE.REWASD_ADD_ENGINE_CONTROLLER_TYPE_GAMEPAD)
            {
                return result;
            }

            // The bytes sent are the fixed part and one 128-byte state view (GetBytes below), not
            // the marshaled struct, which holds every view.
            newRequest.Header.Size = (uint)XBEliteWPF.Infrastructure.XBEliteService.ServiceStructSizes.REWASD_SET_CONTROLLER_STATE_REQUEST_SIZE;
            newRequest.Header.Command = (uint)RemapCommand.REWASD_CMD_SET_CONTROLLER_STATE;
            newRequest.Capture = true;

            //set trigger flags if trigger > 0
            if (newRequest.State.Gamepad.LeftTrigger > 0)
            {
                // Any nonzero trigger value ORs the LT bit into Buttons[0]; OR only adds bits, so
                // a button bit the caller already set is never cleared.
                newRequest.State.Gamepad.Buttons[0] |= (ulong)GamepadButtonIndex.REWASD_CTRLR_BUTTON_LT;
            }

            if (newRequest.State.Gamepad.RightTrigger > 0)
            {
                newRequest.State.Gamepad.Buttons[0] |= (ulong)GamepadButtonIndex.REWASD_CTRLR_BUTTON_RT;
            }

            // A finger counts as touching when X or Y is nonzero, so a touch reported at exactly
            // (0,0) is treated as no touch.
            var isLeftFingerTouched = newRequest.State.Gamepad.LeftFinger.X != 0 || newRequest.State.Gamepad.LeftFinger.Y != 0;
            var isRightFingerTouched = newRequest.State.Gamepad.RightFinger.X != 0 || newRequest.State.Gamepad.RightFinger.Y != 0;
            // Two touching fingers set the two-hands gesture bit and one finger sets the one-hand
            // bit; the two bits are never set together.
            if (isLeftFingerTouched && isRightFingerTouched)
            {
                newRequest.State.Gamepad.Buttons[0] |= (ulong)GamepadButtonIndex.REWASD_CTRLR_BUTTON_BTN_GESTURE_TWO_HANDS;
            }
            else if (isLeftFingerTouched || isRightFingerTouched)
            {
                newRequest.State.Gamepad.Buttons[0] |= (ulong)GamepadButtonIndex.REWASD_CTRLR_BUTTON_BTN_GESTURE_ONE_HANDS;
            }

            // Each touching finger marks one of four zones split at X 960 and Y 471: zone 1 is
            // X<960,Y<471; zone 2 is X>=960,Y<471; zone 3 is X<960,Y>=471; zone 4 is
            // X>=960,Y>=471. For example, left at (100,100) and right at (1000,500) set zones 1
            // and 4, while two fingers in the same zone set one bit.
            if (isLeftFingerTouched || isRightFingerTouched)
            {
                var isQuadrant1 = false;
                var isQuadrant2 = false;
                var isQuadrant3 = false;
                var isQuadrant4 = false;

                if (isLeftFingerTouched)
                {
                    if ((newRequest.State.Gamepad.LeftFinger.X < 960) && (newRequest.State.Gamepad.LeftFinger.Y < 471))
                    {
                        isQuadrant1 = true;
                    }

                    if ((newRequest.State.Gamepad.LeftFinger.X >= 960) && (newRequest.State.Gamepad.LeftFinger.Y < 471))
                    {
                        isQuadrant2 = true;
                    }

                    if ((newRequest.State.Gamepad.LeftFinger.X < 960) && (newRequest.State.Gamepad.LeftFinger.Y >= 471))
                    {
                        isQuadrant3 = true;
                    }

                    if ((newRequest.State.Gamepad.LeftFinger.X >= 960) && (newRequest.State.Gamepad.LeftFinger.Y >= 471))
                    {
                        isQuadrant4 = true;
                    }
                }

                if (isRightFingerTouched)
                {
                    if ((newRequest.State.Gamepad.RightFinger.X < 960) && (newRequest.State.Gamepad.RightFinger.Y < 471))
                    {
                        isQuadrant1 = true;
                    }

                    if ((newRequest.State.Gamepad.RightFinger.X >= 960) && (newRequest.State.Gamepad.RightFinger.Y < 471))
                    {
                        isQuadrant2 = true;
                    }

                    if ((newRequest.State.Gamepad.RightFinger.X < 960) && (newRequest.State.Gamepad.RightFinger.Y >= 471))
                    {
                        isQuadrant3 = true;
                    }

                    if ((newRequest.State.Gamepad.RightFinger.X >= 960) && (newRequest.State.Gamepad.RightFinger.Y >= 471))
                    {
                        isQuadrant4 = true;
                    }
                }

                if (isQuadrant1)
                {
                    newRequest.State.Gamepad.Buttons[0] |= (ulong)GamepadButtonIndex.REWASD_CTRLR_BUTTON_BTN_TOUCH_ZONE_PAD1;
                }

                if (isQuadrant2)
                {
                    newRequest.State.Gamepad.Buttons[0] |= (ulong)GamepadButtonIndex.REWASD_CTRLR_BUTTON_BTN_TOUCH_ZONE_PAD2;
                }

                if (isQuadrant3)
                {
                    newRequest.State.Gamepad.Buttons[0] |= (ulong)GamepadButtonIndex.REWASD_CTRLR_BUTTON_BTN_TOUCH_ZONE_PAD3;
                }

                if (isQuadrant4)
                {
                    newRequest.State.Gamepad.Buttons[0] |= (ulong)GamepadButtonIndex.REWASD_CTRLR_BUTTON_BTN_TOUCH_ZONE_PAD4;
                }
            }

            // Serialized only after all flag changes, so the added trigger, gesture and zone bits
            // are in the bytes sent.
            var dataToSend = XBEliteWPF.Utils.Extensions.REWASD_REQUEST_RESPONSE_Extensions.GetBytes(newRequest, newRequest.Type);

            var response = await EngineControllerSendPipeRequst(dataToSend,
                (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(REWASD_SET_CONTROLLER_STATE_RESPONSE)));
            // A null or empty reply leaves the result invalid; non-empty bytes are parsed as the
            // response struct.
            if ((response != null) && (response.Length > 0))
            {
                result.ServiceResponse = response.ByteArrayToStructure<REWASD_SET_CONTROLLER_STATE_RESPONSE>();
                result.IsResponseValid = true;
            }

            return result;
        }
    }

    public async Task<ServiceResponseWrapper<REWASD_SET_CONTROLLER_STATE_RESPONSE>> SetEnginePeripheralState(
        REWASD_SET_CONTROLLER_STATE_REQUEST newRequest)
    {
        await WaitForEngineControllerCommunicatorInited();

        using (await new AsyncLock(_engineControllerCommunicatorSemaphore).LockAsync())
        {
            var result = new ServiceResponseWrapper<REWASD_SET_CONTROLLER_STATE_RESPONSE>(default, false);

            // Accepts only keyboard or mouse request types with a nonzero Id; gamepad requests
            // belong to SetEngineGamepadState.
            if (newRequest.Id == 0 ||
                (newRequest.Type != (uint)REWASD_ADD_ENGINE_CONTROLLER_TYPE.REWASD_ADD_ENGINE_CONTROLLER_TYPE_KEYBOARD &&
                 newRequest.Type != (uint)REWASD_ADD_ENGINE_CONTROLLER_TYPE.REWASD_ADD_ENGINE_CONTROLLER_TYPE_MOUSE))
            {
                return result;
            }

            var requestId = newRequest.Id;
            // The bytes sent are the fixed part and one 128-byte state view (GetBytes below), not
            // the marshaled struct, which holds every view.
            newRequest.Header.Size = (uint)XBEliteWPF.Infrastructure.XBEliteService.ServiceStructSizes.REWASD_SET_CONTROLLER_STATE_REQUEST_SIZE;
            newRequest.Header.Command = (uint)RemapCommand.REWASD_CMD_SET_CONTROLLER_STATE;
            newRequest.Capture = true;
            // The internal id is chosen by this communicator's _type, not by newRequest.Type, so
            // on a gamepad communicator the request Id is sent unchanged.
            if (IsEngineTypeKeyboard())
            {
                newRequest.Id = _idKeyboardInternal;
            }
            if (IsEngineTypeMouse())
            {
                newRequest.Id = _idMouseInternal;
            }
            var dataToSend = XBEliteWPF.Utils.Extensions.REWASD_REQUEST_RESPONSE_Extensions.GetBytes(newRequest, newRequest.Type);
            // Id is set back to the value passed in right after serializing, so the internal id
            // appears only in dataToSend.
            newRequest.Id = requestId;

            var response = await EngineControllerSendPipeRequst(dataToSend,
                (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(REWASD_SET_CONTROLLER_STATE_RESPONSE)));
            if ((response != null) && (response.Length > 0))
            {
                result.ServiceResponse = response.ByteArrayToStructure<REWASD_SET_CONTROLLER_STATE_RESPONSE>();
                result.IsResponseValid = true;
            }

            return result;
        }
    }

    /// <summary>
    /// Reads the field at call time; after Dispose it is null, and the call returns null.
    /// </summary>
    private async Task<byte[]> EngineControllerSendPipeRequst(byte[] dataToSend, uint responseSize)
    {
        return await SendPipeRequst(_engineControllerPipeClient, dataToSend, responseSize);
    }

    /// <summary>
    /// Returns null when the client is null or disconnected, or when Transact throws, which gets
    /// traced; otherwise it returns a copy of the responseSize-byte buffer, whatever Transact wrote
    /// into it. For example, a responseSize of 0 gives an empty array, which callers treat as
    /// invalid.
    /// </summary>
    private async Task<byte[]> SendPipeRequst(NativeNamedPipeClient pipeClient, byte[] dataToSend, uint responseSize)
    {
        byte[] response = null;

        try
        {
            if (pipeClient?.IsConnected() == true)
            {
                var pipeDataBuffer = new byte[responseSize];

                await pipeClient.Transact(dataToSend, pipeDataBuffer, (int)responseSize);

                response = pipeDataBuffer.ToArray();
            }
        }
        catch (Exception ex)
        {
            Tracer.TraceException(ex, "SendPipeRequst");
        }

        return response;
    }
}
