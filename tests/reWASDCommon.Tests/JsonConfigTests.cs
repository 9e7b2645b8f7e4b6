/*
 * Checks the 3.0 JSON config model. A sample covering most sections is read into RewasdJson and
 * written back with the same content, and masks compare by content. ConfigJSON_3_0 validates files
 * against its schema and reads the version and app name, giving 0.0 and an empty string for
 * unreadable input. The file tests work on temporary files, while the default-profile test reads
 * profiles by resource name.
 */
using Newtonsoft.Json.Linq;
using reWASDConfigJSON_3_0;
using Xunit;

namespace reWASDCommon.Tests
{
    public class JsonConfigTests
    {
        // A config in the shape ConfigJSON_3_0's writer gives: a gamepad and a keyboard, a shift
        // triggered by a button, single and combined masks, a remap, a macro, a layer jump and a
        // hardware unmap.
        private const string Sample = """
            {
              "schemaVersion": 3.0,
              "appVersion": "7.0.0",
              "config": {
                "appName": "game.exe",
                "author": "me",
                "processNames": [ "game.exe" ],
                "minTimeUnit": 1,
                "led": { "default": { "mode": "breath", "loop": true, "colors": [ [ 255, 0, 16 ] ] } }
              },
              "devices": {
                "hardware": [
                  {
                    "id": 1,
                    "name": "gamepad",
                    "default": {
                      "sticks": [ { "name": "left", "zones": [ { "name": "low", "x": 3000, "y": 2500 } ], "sensitivity": { "x": 20000 } } ],
                      "triggers": [ { "name": "right", "adaptiveDescription": "Rifle", "adaptiveMode": 2 } ],
                      "vibration": [ { "motor": { "name": "left", "amplitude": 70, "turnedOff": true } } ]
                    },
                    "shifts": [ { "shiftId": 1, "sticks": [ { "name": "gyro", "tilt": true } ] } ]
                  },
                  { "id": 21, "name": "keyboard", "type": "standard", "groupId": 1, "keyboard": { "config": { "repeatMode": "fixed", "repeatValue": 10 } } }
                ],
                "groups": [ { "id": 1, "name": "keyboard" } ],
                "virtual": { "gamepads": [ { "id": 1, "type": "ds4", "udp": true } ] }
              },
              "shifts": [
                { "id": 1, "type": "toggle", "set": [ { "deviceId": 1, "buttonId": 5, "description": "Y" } ], "unheritableMasks": [ 2 ] }
              ],
              "masks": [
                { "id": 1, "set": [ { "deviceId": 1, "buttonId": 1, "description": "A" } ] },
                { "id": 2, "set": [ { "deviceId": 1, "buttonId": 1 }, { "deviceId": 21, "buttonId": 30 } ] },
                { "id": 3, "radialMenuSet": [ { "circleId": 1, "sectorId": 2 } ] }
              ],
              "mappings": [
                {
                  "condition": { "mask": { "id": 1, "activator": { "type": "single", "mode": "holdUntilRelease" } } },
                  "macros": [ { "keyboard": { "buttonId": 30, "description": "A" } } ]
                },
                {
                  "condition": { "shiftId": 1, "mask": { "id": 2, "activator": { "type": "long", "mode": "onetime", "params": { "expert": true, "times": 3, "delay": 20 } } } },
                  "description": "combo",
                  "macros": [
                    { "gamepad": { "id": 1, "buttonId": 2, "action": "down", "description": "B" } },
                    { "pause": { "value": 300 } },
                    { "gamepad": { "id": 1, "buttonId": 2, "action": "up" } },
                    { "mouse": { "direction": "left" } },
                    { "rumble": { "macro": true, "duration": 100, "amplitude": { "motor": { "left": 50 } } } },
                    { "break": {} },
                    { "userCommand": { "id": 1 } }
                  ],
                  "jumpToLayer": { "layer": 0, "delay": 200, "postpone": true }
                },
                {
                  "condition": { "hardware": { "deviceId": 1, "stick": "left", "axis": "x" } },
                  "hardware": { "unmap": true }
                }
              ],
              "userCommands": [ { "id": 1, "type": 7 } ],
              "radialMenuCircles": [ { "id": 1, "sectors": [ 1, 2 ], "scale": 80 } ],
              "radialMenuSectors": [ { "id": 1, "parentCircleId": 1 }, { "id": 2, "parentCircleId": 1, "color": [ 0, 128, 255 ] } ]
            }
            """;

        [Fact]
        public void ConfigJsonReadAndWrittenKeepsItsContent()
        {
            // The written text is passed as the failure message so a mismatch shows what the
            // writer produced.
            string written = RewasdJson.FromJson(Sample).ToJson();

            // The comparison is between parsed tokens, so formatting differences in the written
            // text do not matter but missing or changed values do.
            Assert.True(JToken.DeepEquals(JToken.Parse(Sample), JToken.Parse(written)), written);
        }

        [Fact]
        public void MasksAreFoundByContentAsTheWriterSkipsDuplicates()
        {
            var masks = new List<Mask>();
            // The two masks are built separately and share only their content.
            masks.Add(new MaskMask { Id = 4, Set = new List<Set> { new Set { DeviceId = 1, ButtonId = 2 } } });

            // An equal Id is not enough: the second assert differs only in DeviceId and finds no
            // match.
            Assert.True(masks.Exists(x => x.MaskMask.Equals(new MaskMask { Id = 4, Set = new List<Set> { new Set { DeviceId = 1, ButtonId = 2 } } })));
            Assert.False(masks.Exists(x => x.MaskMask.Equals(new MaskMask { Id = 4, Set = new List<Set> { new Set { DeviceId = 2, ButtonId = 2 } } })));
        }

        // The config check (schema, version, app name) through ConfigJSON_3_0 itself.
        [Fact]
        public void ConfigIsCheckedBySchemaAndGivesVersionAndAppName()
        {
            // The bad inputs are a hardware id given as a string, a shift type outside the
            // schema's names, and a file cut off mid-object.
            var configJson = new reWASDCommon.Infrastructure.JSONModel.ConfigJSON_3_0();
            JObject misshapen = JObject.Parse(Sample);
            misshapen["devices"]["hardware"][0]["id"] = "one";
            JObject unknownName = JObject.Parse(Sample);
            unknownName["shifts"][0]["type"] = "sometimes";
            string valid = TempFile(Sample);
            string invalid = TempFile(misshapen.ToString());
            string broken = TempFile("{ \"schemaVersion\": 3.0, \"config\": ");

            // SchemaValidateConfig takes a file path and returns false for both schema violations
            // rather than throwing.
            Assert.True(configJson.SchemaValidateConfig(valid));
            Assert.False(configJson.SchemaValidateConfig(invalid));
            Assert.False(configJson.SchemaValidateConfig(TempFile(unknownName.ToString())));
            Assert.Equal(3.0, configJson.GetVersionFromFile(valid));
            Assert.Equal("game.exe", configJson.GetAppNameFromFile(valid));
            // Unparsable JSON gives 0.0 and an empty string, and a nonexistent file gives 0.0,
            // without throwing.
            Assert.Equal(0.0, configJson.GetVersionFromFile(broken));
            Assert.Equal("", configJson.GetAppNameFromFile(broken));
            Assert.Equal(0.0, configJson.GetVersionFromFile(Path.Combine(Path.GetTempPath(), "missing.rewasd")));
        }

        // The default profiles, by the names LoadFromFile takes from the resources, and the radial
        // menu one as the recovery of a broken preset writes it out.
        [Fact]
        public void ShippedDefaultProfilesLoadByTheirResourceNames()
        {
            var configJson = new reWASDCommon.Infrastructure.JSONModel.ConfigJSON_3_0();

            // These are bare names with no directory, and GetVersionFromFile must still find the
            // shipped profiles by them.
            Assert.Equal(3.0, configJson.GetVersionFromFile("Default.rewasd"));
            Assert.Equal(3.0, configJson.GetVersionFromFile("LizardMode.rewasd"));
            Assert.Equal(3.0, configJson.GetVersionFromFile("SteamDeckLizardMode.rewasd"));
            // GetDefaultConfig returns the profile text for the full resource name, which is
            // written to a temporary file and then read like any config file.
            Assert.Equal(3.0, configJson.GetVersionFromFile(TempFile(reWASDCommon.Utils.UtilsCommon.GetDefaultConfig("reWASDCommon.Profiles.DefaultRadialMenu.rewasd"))));
        }

        private static string TempFile(string content)
        {
            // GetTempFileName creates an empty file with a unique name, and WriteAllText then
            // replaces its content.
            string file = Path.GetTempFileName();
            File.WriteAllText(file, content);
            return file;
        }
    }
}
