/*
 * Parses hand-written XML snippets with the generated classes for config versions 1.1, 1.2, 2.0
 * and 2.1, checking that elements, attributes and enumerated names land in the expected
 * properties. A second test builds a 2.1 config in memory, then saves, reloads and resaves it,
 * comparing the text of the two files. It also checks that a failed save is reported through an
 * error value. The last test reaches a non-public rumble reader through reflection to confirm that
 * an over-long duration is capped.
 */
using System.Reflection;
using reWASDCommon.Infrastructure.XML;
using Xunit;

namespace reWASDCommon.Tests
{
    public class XmlConfigTests
    {
        [Fact]
        public void EachOlderVersionParsesWithItsClasses()
        {
            var v11 = reWASDConfigXML_1_1.rewasd.Deserialize(
                "<rewasd><version>1.1</version><config><mouse_sensitivity value='5'/><app_name>Game</app_name></config>" +
                "<common><button id='4'><mapping description='jump'><key name='Space'/><hardware id='unmap'/></mapping></button>" +
                "<stick name='right'><zones><zone name='med' value='16000'/></zones>" +
                "<curves><horizontal><point id='1' travel='100' value='200'/></horizontal></curves></stick></common>" +
                "<shifts><shift button_id='5'/></shifts></rewasd>");
            // The version element is read as a decimal, so 1.1 becomes 1.1M.
            Assert.Equal(1.1M, v11.version);
            Assert.Equal("5", v11.config.mouse_sensitivity.value);
            // app_name is read from element text through Value, while mouse_sensitivity is read
            // from its value attribute.
            Assert.Equal("Game", v11.config.app_name.Value);
            Assert.Equal("Space", v11.common.button[0].mapping.key[0].name);
            Assert.Equal("unmap", v11.common.button[0].mapping.hardware.id);
            // Names in the XML such as 'right' and 'med' bind to enum members of the same name in
            // this version's classes.
            Assert.Equal(reWASDConfigXML_1_1.stickName.right, v11.common.stick[0].name);
            Assert.Equal(reWASDConfigXML_1_1.zoneName.med, v11.common.stick[0].zones[0].name);
            Assert.Equal("200", v11.common.stick[0].curves.horizontal[0].value);
            Assert.Equal("5", v11.shifts[0].button_id);

            var v12 = reWASDConfigXML_1_2.rewasd.Deserialize(
                "<rewasd><version>1.2</version><common><button id='4'><rumble><duration value='20'/>" +
                "<amplitude name='trigger_left' value='50'/></rumble></button><button id='6'/>" +
                "<trigger name='right' max='512' hardware_apply='true'><zones><zone name='low' value='30' y_value='40'/></zones></trigger>" +
                "</common></rewasd>");
            Assert.Equal("20", v12.common.button[0].rumble.duration.value);
            Assert.Equal(reWASDConfigXML_1_2.rumbleAmplitudeName.trigger_left, v12.common.button[0].rumble.amplitude[0].name);
            // Button 6 has no rumble element, so its rumble stays null rather than becoming an
            // empty object.
            Assert.Null(v12.common.button[1].rumble);
            Assert.True(v12.common.trigger[0].hardware_apply);
            Assert.Equal("512", v12.common.trigger[0].max);
            Assert.Equal("40", v12.common.trigger[0].zones[0].y_value);

            var v20 = reWASDConfigXML_2_0.rewasd.Deserialize(
                "<rewasd><version>2.0</version><common><button id='4'><mapping><activators>" +
                "<single mode='onetime' times='2'><key order='0' name='A' action='down'/><pause order='1' value='5'/>" +
                "<key order='2' name='A' action='up'/></single></activators></mapping></button><button id='5'/></common>" +
                "<shifts><shift button_id='6' toggle='true'/></shifts></rewasd>");
            // In 2.0, single.mode is a plain string, while 2.1's start.mode is an enum.
            var single = v20.common.button[0].mapping.activators.single;
            Assert.Equal("onetime", single.mode);
            Assert.Equal("2", single.times);
            // Keys and pauses are collected into separate lists. So key[1] is the order-2 key with
            // action 'up', and pause[0] is the order-1 pause.
            Assert.Equal(reWASDConfigXML_2_0.activatorKeyAction.up, single.key[1].action);
            Assert.Equal("1", single.pause[0].order);
            // The @ prefix is needed because long is a C# keyword. With no long element the
            // property stays null.
            Assert.Null(v20.common.button[0].mapping.activators.@long);
            // Button 5 has no mapping element, yet mapping is read without a null check, so
            // mapping is an existing object and only activators is null.
            Assert.Null(v20.common.button[1].mapping.activators);
            Assert.True(v20.shifts[0].toggle);

            // The 2.1 snippet adds app_version, a mapping nested inside a stick zone, and a start
            // activator that carries a rumble.
            var v21 = reWASDConfigXML_2_1.rewasd.Deserialize(
                "<rewasd><version>2.1</version><app_version>7.0.0</app_version><common>" +
                "<stick name='left'><zones><zone name='high' value='24000'><mapping><activators><single mode='hold_until_release'>" +
                "<key order='0' name='W' action='down'/></single></activators></mapping></zone></zones></stick>" +
                "<button id='4' description='A'><mapping><activators><start mode='toggle' expert='true'>" +
                "<rumble order='0'><duration value='9'/><amplitude name='motor_right' value='70'/></rumble>" +
                "</start></activators></mapping></button></common></rewasd>");
            Assert.Equal("7.0.0", v21.app_version);
            Assert.Equal("W", v21.common.stick[0].zones[0].mapping.activators.single.key[0].name);
            var start = v21.common.button[0].mapping.activators.start;
            Assert.Equal(reWASDConfigXML_2_1.activatorBaseModes.toggle, start.mode);
            Assert.True(start.expert);
            Assert.Equal("9", start.rumble[0].duration.value);
            Assert.Equal("70", start.rumble[0].amplitude[0].value);
        }

        [Fact]
        public void SavedVersion21ConfigLoadsBackEqual()
        {
            // The object graph is written into directly below, so config, common, shifts and a
            // button's mapping already exist after construction.
            var config = new reWASDConfigXML_2_1.rewasd { version = 2.1M, app_version = "7.0.0" };
            config.config.mouse_sensitivity.value = "4";
            config.config.process_name.Value = "a.exe;b.exe";
            config.common.stick.Add(new reWASDConfigXML_2_1.stick { name = reWASDConfigXML_2_1.stickName.right, x_sensitivity = "9000" });
            var button = new reWASDConfigXML_2_1.button { id = "4", description = "A" };
            button.mapping.activators = new reWASDConfigXML_2_1.activators { single = new reWASDConfigXML_2_1.activatorSingle { mode = "onetime" } };
            button.mapping.activators.single.key.Add(new reWASDConfigXML_2_1.activatorKey { order = "0", name = "Q", action = reWASDConfigXML_2_1.activatorKeyAction.single_down });
            config.common.button.Add(button);
            config.shifts.Add(new reWASDConfigXML_2_1.shift { button_id = "5", toggle = true, description = "B" });
            // The first file is saved from the built object and the second from the reloaded copy,
            // so identical text shows that load-then-save loses nothing.
            string first = Path.GetTempFileName(), second = Path.GetTempFileName();
            try
            {
                // SaveToFile reports failure through the out error instead of throwing, and null
                // means the save succeeded.
                config.SaveToFile(first, out Exception error);
                Assert.Null(error);

                var loaded = reWASDConfigXML_2_1.rewasd.LoadFromFile(first);
                Assert.Equal(2.1M, loaded.version);
                Assert.Equal("a.exe;b.exe", loaded.config.process_name.Value);
                Assert.Equal("9000", loaded.common.stick[0].x_sensitivity);
                Assert.Equal(reWASDConfigXML_2_1.activatorKeyAction.single_down, loaded.common.button[0].mapping.activators.single.key[0].action);
                Assert.Equal("B", loaded.shifts[0].description);
                loaded.SaveToFile(second, out error);
                Assert.Equal(File.ReadAllText(first), File.ReadAllText(second));

                // first is an existing file, so a path beneath it cannot be created, and error
                // must come back non-null.
                config.SaveToFile(Path.Combine(first, "missing", "x.rewasd"), out error);
                Assert.NotNull(error);
            }
            finally
            {
                File.Delete(first);
                File.Delete(second);
            }
        }

        [Fact]
        public void Version21RumbleLongerThan255IsCappedOnRead()
        {
            var v21 = reWASDConfigXML_2_1.rewasd.Deserialize(
                "<rewasd><version>2.1</version><common><button id='4'><mapping><activators><start mode='onetime'>" +
                "<rumble order='1'><duration value='300'/><amplitude name='motor_left' value='50'/></rumble>" +
                "</start></activators></mapping></button></common></rewasd>");
            // The argument array matches ReadRumble's seven parameters: the rumble element, a
            // bool, a uint, and four bytes. The uint in slot 2 starts at 0.
            var args = new object[] { v21.common.button[0].mapping.activators.start.rumble[0], false, 0u, (byte)0, (byte)0, (byte)0, (byte)0 };
            // ReadRumble is non-public, so it is found by reflection with instance and non-public
            // binding flags.
            typeof(reWASDconfigWrapper_2_1).GetMethod("ReadRumble", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(new reWASDconfigWrapper_2_1(), args);
            // Invoke copies by-ref results back into args, so slot 2 now holds the duration: 300
            // in the XML reads back as 255.
            Assert.Equal(255u, args[2]);
        }
    }
}
