/*
 * Keeps a list of engine service communicators, each keyed by a nonzero engine id and one of three
 * type codes for gamepad, keyboard or mouse, and passes add, remove, lookup and state requests on
 * to them. Every method that searches or changes the list does so while holding one static async
 * semaphore of count one, so these calls run one at a time across all instances. Dispose disposes
 * each communicator and sets the list to null; afterwards add and remove start a fresh empty list,
 * while lookup returns no types and state changes return false.
 */
using JalraLia.NET.Common.Utils;
using reWASDCommon.Infrastructure;
using reWASDCommon.Network.HTTP.DataTransferObjects;
using reWASDCommon.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace XBEliteWPF.Infrastructure
{
    public class EngineControllersWpapper : IDisposable
    {
        #region Private fields

        /// <summary>
        /// Add and Remove accept only these three codes; SetEngineControllerState picks them from
        /// its presence flags.
        /// </summary>
        private const uint ENGINE_TYPE_GAMEPAD = 0x0FFFFFFF;
        private const uint ENGINE_TYPE_KEYBOARD = 0x0FFFFFFD;
        private const uint ENGINE_TYPE_MOUSE = 0x0FFFFFFE;

        private List<EngineServiceCommunicator> _engineControllerList;
        /// <summary>
        /// Static, so every wrapper instance shares this single lock.
        /// </summary>
        private static readonly AsyncSemaphore _engineControllersWpapperSemaphore = new AsyncSemaphore(1);

        #endregion

        #region Public properties

        /// <summary>
        /// Hands out the wrapper's own list object, which is null after Dispose.
        /// </summary>
        public List<EngineServiceCommunicator> EngineControllerList => _engineControllerList;

        #endregion

        #region .ctor

        public EngineControllersWpapper()
        {
            _engineControllerList = new List<EngineServiceCommunicator>();
        }

        #endregion
        #region Deconstructor

        /// <summary>
        /// Runs Dispose only if the list is still set, so a wrapper that was already disposed does
        /// nothing here.
        /// </summary>
        ~EngineControllersWpapper()
        {
            if (_engineControllerList != null)
                Dispose();
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// A second call finds the list null and does nothing.
        /// </summary>
        public void Dispose()
        {
            if (_engineControllerList != null)
            {
                if (_engineControllerList.Count > 0)
                {
                    foreach (var item in _engineControllerList)
                    {
                        item.Dispose();
                    }
                }
                _engineControllerList = null;
            }
        }

        #endregion

        #region Public functions

        /// <summary>
        /// Returns each distinct type code registered for the id, in list order; for example, a
        /// gamepad and a keyboard on id 5 give 0x0FFFFFFF then 0x0FFFFFFD. Id 0 or a disposed
        /// wrapper yields an empty list.
        /// </summary>
        public async Task<List<uint>> FindAllEngineTypesById(ulong id)
        {
            var types = new List<uint>();
            if (id == 0 || _engineControllerList == null)
                return types;

            using (await new AsyncLock(_engineControllersWpapperSemaphore).LockAsync())
            {
                // Null entries count as id 0, and since id 0 returned early, they never match.
                var communicatorsById = _engineControllerList.FindAll(x => (x?.GetEngineId() ?? 0) == id);
                if (communicatorsById?.Count > 0)
                {
                    foreach (var communicator in communicatorsById)
                    {
                        var type = communicator.GetEngineType();
                        if (!types.Exists(y => y == type))
                        {
                            types.Add(type);
                        }
                    }
                }
            }
            return types;
        }

        /// <summary>
        /// Returns true at once for an existing, initialised pair; otherwise reinitialises the
        /// service, sends the add request and returns whether the response was valid.
        /// </summary>
        public async Task<bool> AddEngineController(ulong id, uint type, AddEngineControllerInfo info)
        {
            if (id == 0 || (type != ENGINE_TYPE_GAMEPAD &&
                type != ENGINE_TYPE_KEYBOARD && type != ENGINE_TYPE_MOUSE))
                return false;

            if (_engineControllerList == null)
                _engineControllerList = new List<EngineServiceCommunicator>();

            using (await new AsyncLock(_engineControllersWpapperSemaphore).LockAsync())
            {
                Tracer.TraceWrite($"EngineControllersWpapper: AddEngineController: Id = {id}, Type = 0x{type:X}", false);

                var existCommunicator = _engineControllerList.Find(x => x.GetEngineId() == id && x.GetEngineType() == type);
                if (existCommunicator != null)
                {
                    //Already added
                    if (existCommunicator.IsInited())
                        return true;
                    // ReinitService comes before AddEngineController here just as for a new
                    // communicator.
                    await existCommunicator.ReinitService();
                    return (await existCommunicator.AddEngineController()).IsResponseValid;
                }

                //Was not added
                var engineServiceCommunicator = new EngineServiceCommunicator(id, type, info);
                await engineServiceCommunicator.ReinitService();
                var result = await engineServiceCommunicator.AddEngineController();
                // Stored even when the response is invalid, so a later call for the same pair
                // takes the existing-communicator path and retries.
                _engineControllerList.Add(engineServiceCommunicator);
                return result.IsResponseValid;
            }
        }

        /// <summary>
        /// Does nothing for id 0, an unknown type or a pair with no communicator.
        /// </summary>
        public async Task RemoveEngineController(ulong id, uint type)
        {
            if (id == 0 || (type != ENGINE_TYPE_GAMEPAD &&
                type != ENGINE_TYPE_KEYBOARD && type != ENGINE_TYPE_MOUSE))
                return;

            if (_engineControllerList == null)
                _engineControllerList = new List<EngineServiceCommunicator>();

            using (await new AsyncLock(_engineControllersWpapperSemaphore).LockAsync())
            {
                Tracer.TraceWrite($"EngineControllersWpapper: RemoveEngineController: Id = {id}, Type = 0x{type:X}", false);

                var communicator = _engineControllerList.Find(x => x.GetEngineId() == id && x.GetEngineType() == type);
                if (communicator != null)
                {
                    await communicator.RemoveEngineController();
                    // Taken out of the list only after the remove request finishes; it is not
                    // disposed here, and if the request throws it stays listed.
                    _engineControllerList.Remove(communicator);
                }
            }
        }

        #endregion

        #region Regular public functions

        /// <summary>
        /// Sends the request once for each present type that has a communicator, returning false on
        /// a disposed wrapper, id 0 or no present type. A missing communicator is skipped without
        /// error; an invalid response makes the result false, but the remaining types are still
        /// sent. For example, gamepad and mouse present, with only a gamepad communicator that
        /// replies validly, gives true.
        /// </summary>
        public async Task<bool> SetEngineControllerState(BelsaZo.REWASD_SET_CONTROLLER_STATE_REQUEST newRequest, bool isGamepadPresent, bool isKeyboardPresent, bool isMousePresent)
        {
            if (_engineControllerList == null || newRequest.Id == 0 || (!isGamepadPresent && !isKeyboardPresent && !isMousePresent))
                return false;

            bool error = false;
            using (await new AsyncLock(_engineControllersWpapperSemaphore).LockAsync())
            {
                if (isGamepadPresent)
                {
                    // Type is overwritten before each lookup, so each communicator receives the
                    // request carrying its own type code.
                    newRequest.Type = ENGINE_TYPE_GAMEPAD;
                    var communicator = _engineControllerList.Find(x => x.GetEngineId() == newRequest.Id && x.GetEngineType() == newRequest.Type);
                    if (communicator != null)
                    {
                        var result = await communicator.SetEngineGamepadState(newRequest);
                        if (!result.IsResponseValid)
                        {
                            error = true;
                        }
                    }
                }
                if (isKeyboardPresent)
                {
                    newRequest.Type = ENGINE_TYPE_KEYBOARD;
                    var communicator = _engineControllerList.Find(x => x.GetEngineId() == newRequest.Id && x.GetEngineType() == newRequest.Type);
                    if (communicator != null)
                    {
                        // Keyboard and mouse both go through the peripheral call; only the gamepad
                        // uses the gamepad call.
                        var result = await communicator.SetEnginePeripheralState(newRequest);
                        if (!result.IsResponseValid)
                        {
                            error = true;
                        }
                    }
                }
                if (isMousePresent)
                {
                    newRequest.Type = ENGINE_TYPE_MOUSE;
                    var communicator = _engineControllerList.Find(x => x.GetEngineId() == newRequest.Id && x.GetEngineType() == newRequest.Type);
                    if (communicator != null)
                    {
                        var result = await communicator.SetEnginePeripheralState(newRequest);
                        if (!result.IsResponseValid)
                        {
                            error = true;
                        }
                    }
                }
            }

            return (!error);
        }

        #endregion
    }
}
