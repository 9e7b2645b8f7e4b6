/*
 * Tests the 1.0 JSON format for external-device relations. It saves three relations twice to one
 * temp file, then inspects the raw file through reWASDRelationsJson. It reads the file back into a
 * fresh collection and compares every relation field by index. A second test checks that an
 * unwritable path makes the save return false.
 */
using System.IO;
using reWASDCommon.Infrastructure.Enums;
using reWASDRelationsJSON_1_0;
using XBEliteWPF.Infrastructure.ExternalDeviceRelations;
using XBEliteWPF.Infrastructure.ExternalDeviceRelationsModel;
using XBEliteWPF.Infrastructure.ExternalDevices;
using Xunit;

namespace reWASDCommon.Tests
{
    public class RelationsTests
    {
        /// <summary>
        /// Builds three relations. Two of them point at the same ESP32 board object, and the third
        /// has only a Bluetooth device type, so the saved file should hold two adapters.
        /// </summary>
        private static ExternalDeviceRelationsCollection Relations()
        {
            var board = new ExternalDevice
            {
                DeviceType = ExternalDeviceType.ESP32, Alias = "Board", SerialPort = "COM3", BaudRate = 921600,
                HardwareDongleBluetoothMacAddress = "AA:BB:CC:DD:EE:FF", HardwareDongleLedPresent = true
            };
            return new ExternalDeviceRelationsCollection
            {
                new ExternalDeviceRelation
                {
                    GameName = "Game", ConfigName = "Main", ControllerId = "1234", ControllerDescription = "Pad",
                    ExternalDevice = board,
                    ExternalClientMacAddress = 0x001A2B3C4D5E, ExternalClientAlias = "Console", ExternalClientConsoleType = ConsoleType.PS5,
                    AuthId = "5678", AuthType = ControllerTypeEnum.SonyDualSenseUSB
                },
                // The same adapter as the first relation, and one Bluetooth relation.
                new ExternalDeviceRelation { GameName = "Game", ConfigName = "Other", ControllerId = "1234", ExternalDevice = board },
                new ExternalDeviceRelation { GameName = "Other game", ConfigName = "Main", ControllerId = "99", ExternalDeviceType = ExternalDeviceType.Bluetooth }
            };
        }

        [Fact]
        public void SavedRelationsReadBackTheSameAndASecondSaveDoesNotDuplicate()
        {
            var saved = Relations();
            var relationsJson = new ExternalDeviceRelationsJSON_1_0();
            // GetTempFileName creates an empty file at once, so the finally block must delete it
            // even if a save or an assertion fails.
            var path = Path.GetTempFileName();
            try
            {
                Assert.True(relationsJson.SaveRelationsToFile(path, saved));
                // Saving the same collection a second time to the same path must replace the
                // file's content, not add to it. The counts below would double if it appended.
                Assert.True(relationsJson.SaveRelationsToFile(path, saved));

                var file = reWASDRelationsJson.FromJson(File.ReadAllText(path));
                // Adapters are stored once each: the shared board counts once and the Bluetooth
                // relation gives the second. Relations keep all three entries.
                Assert.Equal(2, file.ExternalAdapters.Count);
                Assert.Equal(3, file.Relations.Count);

                var read = new ExternalDeviceRelationsCollection();
                // A new writer instance reads the file into an empty collection, so nothing
                // carried over from the saving instance can make the comparison pass.
                Assert.True(new ExternalDeviceRelationsJSON_1_0().ReadRelationsFromFile(path, read));
                Assert.Equal(saved.Count, read.Count);
                // Relations are compared by index, so reading must keep the order in which they
                // were saved.
                for (int i = 0; i < saved.Count; i++)
                {
                    Assert.Equal(saved[i].GameName, read[i].GameName);
                    Assert.Equal(saved[i].ConfigName, read[i].ConfigName);
                    Assert.Equal(saved[i].ControllerId, read[i].ControllerId);
                    Assert.Equal(saved[i].ControllerDescription, read[i].ControllerDescription);
                    // Adapter details are checked through the relation's ExternalDevice*
                    // properties rather than by comparing ExternalDevice objects.
                    Assert.Equal(saved[i].ExternalDeviceId, read[i].ExternalDeviceId);
                    Assert.Equal(saved[i].ExternalDeviceAlias, read[i].ExternalDeviceAlias);
                    Assert.Equal(saved[i].ExternalDeviceBaudRate, read[i].ExternalDeviceBaudRate);
                    Assert.Equal(saved[i].ExternalDeviceHardwareDongleBluetoothMacAddress, read[i].ExternalDeviceHardwareDongleBluetoothMacAddress);
                    Assert.Equal(saved[i].ExternalDeviceHardwareDongleLedPresent, read[i].ExternalDeviceHardwareDongleLedPresent);
                    Assert.Equal(saved[i].ExternalClientMacAddress, read[i].ExternalClientMacAddress);
                    Assert.Equal(saved[i].ExternalClientAlias, read[i].ExternalClientAlias);
                    Assert.Equal(saved[i].ExternalClientConsoleType, read[i].ExternalClientConsoleType);
                    Assert.Equal(saved[i].AuthId, read[i].AuthId);
                    Assert.Equal(saved[i].AuthType, read[i].AuthType);
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void AFileThatCannotBeWrittenIsReportedAsNotSaved()
        {
            // The random directory is never created, so writing relations.json fails. The save
            // must return false instead of throwing.
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "relations.json");
            Assert.False(new ExternalDeviceRelationsJSON_1_0().SaveRelationsToFile(path, Relations()));
        }
    }
}
