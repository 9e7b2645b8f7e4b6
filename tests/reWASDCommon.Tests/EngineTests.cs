/*
 * Drives the engine-controller and HTTP paths against servers the tests start themselves.
 * EngineControllersWpapper registers an engine gamepad and sends its state to the service object,
 * which records each request, and a call succeeds only while that object exists. HttpUtils sends
 * requests to a local HTTP server on the port the test writes to the registry, and the old port is
 * restored in finally. The remaining tests check that events, ConfigInfo and UDP pad state
 * serialize under the names JSON readers expect.
 */
using System.Threading.Tasks;
using BelsaZo;
using JalraLia.NET.Common.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.UDP;
using reWASDCommon.Network.HTTP;
using reWASDCommon.Network.HTTP.DataTransferObjects;
using reWASDCommon.Network.HTTP.DataTransferObjects.Events.Desktop;
using reWASDCommon.Network.HTTP.DataTransferObjects.Events.Emulator;
using Stubs.EngineHttpServer;
using Stubs.EngineService;
using XBEliteWPF.Infrastructure;
using Xunit;

namespace reWASDCommon.Tests
{
    public class EngineTests
    {
        private const uint ENGINE_TYPE_GAMEPAD = (uint)REWASD_ADD_ENGINE_CONTROLLER_TYPE.REWASD_ADD_ENGINE_CONTROLLER_TYPE_GAMEPAD;

        /// <summary>
        /// Buttons and Reserved are arrays inside a struct, so they are null until set here.
        /// </summary>
        private static REWASD_SET_CONTROLLER_STATE_REQUEST GamepadState(ulong id)
        {
            var request = new REWASD_SET_CONTROLLER_STATE_REQUEST { Id = id, Reserved = new byte[7] };
            request.State.Gamepad.Buttons = new ulong[2];
            request.State.Gamepad.Buttons[0] = 1ul; // remap index 0
            request.State.Gamepad.LeftStickX = -12000;
            request.State.Gamepad.RightStickY = 3000;
            // The service receives the LT button bit beside bit 0 with LeftTrigger 1, so the
            // trigger value is also reported as that button.
            request.State.Gamepad.LeftTrigger = 1;
            return request;
        }

        [Fact]
        public async Task EngineGamepadRegistersAndItsStateReachesTheService()
        {
            using (var service = new StandInRemapService())
            using (var engineControllers = new EngineControllersWpapper())
            {
                Assert.True(await engineControllers.AddEngineController(77, ENGINE_TYPE_GAMEPAD, new AddEngineControllerInfo()));
                Assert.True(await engineControllers.SetEngineControllerState(GamepadState(77), true, false, false));

                // Assert.Single confirms that each call reached the service exactly once, and the
                // added record's header carries the add-engine-controller command.
                var added = Assert.Single(service.AddedControllers);
                Assert.Equal((uint)RemapCommand.REWASD_CMD_ADD_ENGINE_CONTROLLER, added.Header.Command);
                Assert.Equal(77ul, added.Id);
                Assert.Equal(ENGINE_TYPE_GAMEPAD, added.Type);

                var state = Assert.Single(service.States);
                Assert.Equal(77ul, state.Id);
                Assert.True(state.Capture);
                Assert.Equal(1ul | (ulong)GamepadButtonIndex.REWASD_CTRLR_BUTTON_LT, state.State.Gamepad.Buttons[0]);
                Assert.Equal(-12000, state.State.Gamepad.LeftStickX);
                Assert.Equal(3000, state.State.Gamepad.RightStickY);
            }
        }

        [Fact]
        public async Task WithoutTheServiceRegistrationAndStateReportFailureAndARetryWithItRegisters()
        {
            using (var engineControllers = new EngineControllersWpapper())
            {
                // With no service both calls return false instead of throwing. Registering again
                // once the service exists succeeds, so a failed attempt leaves the wrapper usable.
                Assert.False(await engineControllers.AddEngineController(78, ENGINE_TYPE_GAMEPAD, new AddEngineControllerInfo()));
                Assert.False(await engineControllers.SetEngineControllerState(GamepadState(78), true, false, false));

                using (var service = new StandInRemapService())
                {
                    Assert.True(await engineControllers.AddEngineController(78, ENGINE_TYPE_GAMEPAD, new AddEngineControllerInfo()));
                    Assert.Equal(78ul, Assert.Single(service.AddedControllers).Id);
                }
            }
        }

        [Fact]
        public async Task HttpUtilsGetsAndPostsToTheEngineAndReadsItsError()
        {
            var names = new Dictionary<string, string>();
            using (var engine = new StandInEngineHttpServer())
            {
                engine.Map("GET", "version", _ => new HttpVersion());
                engine.Map("POST", "controllerFriendlyName", body =>
                {
                    var info = JsonConvert.DeserializeObject<ControllerFriendlyNameInfo>(body);
                    names[info.ControllerId] = info.FriendlyName;
                    return BaseResponse.True;
                });
                // The configured port is saved first because the test overwrites the registry
                // value HttpUtils reads the engine port from.
                var port = HttpServerSettings.GetPort();
                RegistryHelper.SetValue(HttpServerSettings.CONFIG_PATH, HttpServerSettings.PORT_VALUE_NAME, engine.Port);
                try
                {
                    // The version route answers with an HttpVersion whose Version must equal
                    // HttpConstants.VERSION.
                    var get = await HttpUtils.SendRequest(() => HttpUtils.GetRequest("version"));
                    Assert.Equal(HttpConstants.VERSION, JsonConvert.DeserializeObject<HttpVersion>(await get.Content.ReadAsStringAsync()).Version);

                    var info = new ControllerFriendlyNameInfo { ControllerId = "42", FriendlyName = "Pad" };
                    // The POST body is the JSON text, and the mapped handler stores the name
                    // before answering BaseResponse.True.
                    var post = await HttpUtils.SendRequest(() => HttpUtils.GetPostRequest(JsonConvert.SerializeObject(info), "controllerFriendlyName"));
                    Assert.True(JsonConvert.DeserializeObject<BaseResponse>(await post.Content.ReadAsStringAsync()).Result);
                    Assert.Equal("Pad", names["42"]);

                    // An unmapped route gives a non-success status, and its body reads as
                    // HttpUtils.ErrorMessage with the server's text.
                    var error = await HttpUtils.SendRequest(() => HttpUtils.GetRequest("missing"));
                    Assert.False(error.IsSuccessStatusCode);
                    var message = JsonConvert.DeserializeObject<HttpUtils.ErrorMessage>(await error.Content.ReadAsStringAsync());
                    Assert.Equal("No route GET missing", message.Message);
                }
                finally
                {
                    RegistryHelper.SetValue(HttpServerSettings.CONFIG_PATH, HttpServerSettings.PORT_VALUE_NAME, port);
                }
            }
        }

        [Fact]
        public void EventsWriteTheirTypesAndSlotsByName()
        {
            // Type and Slot are written as names, not numbers, for desktop and emulator events
            // alike.
            var desktop = JObject.Parse(JsonConvert.SerializeObject(new ConfigAppliedEvent("12345", "Pad", "Game", "Config", Slot.Slot2)));
            Assert.Equal("ConfigApplied", (string)desktop["Type"]);
            Assert.Equal("Slot2", (string)desktop["Slot"]);

            var emulator = JObject.Parse(JsonConvert.SerializeObject(new VibrateEvent(1, 2, 3, 4)));
            Assert.Equal("Vibrate", (string)emulator["Type"]);
        }

        [Fact]
        public void ConfigInfoReadsBackItsNameAndPath()
        {
            // The arguments are game name, config name, path and the autodetect flag, and all four
            // must come back after deserializing.
            var json = JsonConvert.SerializeObject(new ConfigInfo("Game", "Config", @"C:\Game\Config.rewasd", true));

            var config = JsonConvert.DeserializeObject<ConfigInfo>(json);

            Assert.Equal("Game", config.GameName);
            Assert.Equal("Config", config.Name);
            Assert.Equal(@"C:\Game\Config.rewasd", config.Path);
            Assert.True(config.IsAutodetectEnabledForAnySlot);
        }

        [Fact]
        public void UdpServerStateListsEachPadsMeta()
        {
            // The pad's number, profile id and id list must appear under PadNum, ServiceProfileId
            // and PadIds.
            var state = new GamepadUdpServerState { PadList = new List<PadMeta> { PadData.InitializeNewPadMeta(1, 7, new ulong[] { 99 }) } };

            var pad = JObject.Parse(JsonConvert.SerializeObject(state))["PadList"][0];

            Assert.Equal(1, (int)pad["PadNum"]);
            Assert.Equal(7, (int)pad["ServiceProfileId"]);
            Assert.Equal(99ul, (ulong)pad["PadIds"][0]);
        }
    }
}
