/*
 * Converts between an in-memory ExternalDeviceRelationsCollection and a version 1.0 relations JSON
 * file, in both directions. Saving fills a reWASDRelationsJson root kept on the instance. Each
 * distinct external device gets a numbered adapter entry, and each relation refers to its adapter
 * by that number. The root is then serialized, written to disk, and the service is asked to give
 * users full access to the file. Reading checks the path, deserializes the file, rebuilds the
 * adapters into a map keyed by id, and appends one relation per usable entry to the caller's
 * collection. Both public methods return false and write a trace line for null or missing input.
 */
using Newtonsoft.Json;
using JsonSubTypes;
using System;
using JalraLia.NET.Common.Utils;
using System.IO;
using XBEliteWPF.Utils.XBUtilModel;
using reWASDCommon.Utils;
using reWASDRelationsJSON_1_0;
using Newtonsoft.Json.Converters;
using XBEliteWPF.Infrastructure.ExternalDevices;
using XBEliteWPF.Infrastructure.ExternalDeviceRelations;
using XBEliteWPF.Utils.Extensions;
using System.Linq;
using reWASDCommon.Services;
using System.Collections.Generic;

namespace XBEliteWPF.Infrastructure.ExternalDeviceRelationsModel
{
    public class ExternalDeviceRelationsJSON_1_0
    {
        /// <summary>
        /// Root object reused by every save. It is created in the constructor or, if that failed,
        /// on the first save through JsonGet(true).
        /// </summary>
        private reWASDRelationsJSON_1_0.reWASDRelationsJson _reWASDrelationsJson;
        private bool _jsonSchemaInit = false;

        private bool JsonSchemaInit
        {
            get
            {
                return _jsonSchemaInit;
            }
        }

        /// <summary>
        /// A failure here is only traced, so the instance is still usable; the root is then created
        /// later by JsonGet when a save asks for it.
        /// </summary>
        public ExternalDeviceRelationsJSON_1_0()
        {
            try
            {
                _reWASDrelationsJson = JsonCreate();
            }
            catch (Exception ex)
            {
                Tracer.TraceException(ex);
            }
        }

        private reWASDRelationsJson JsonCreate()
        {
            var res = new reWASDRelationsJson();

            return res;
        }

        /// <summary>
        /// Returns the cached root. With createOnDemand it builds and stores a new one when none
        /// exists, so later calls get the same object; otherwise it returns null.
        /// </summary>
        private reWASDRelationsJson JsonGet(bool createOnDemand = false)
        {
            if (_reWASDrelationsJson != null)
            {
                return _reWASDrelationsJson;
            }
            else if (createOnDemand == true)
            {
                this._reWASDrelationsJson = JsonCreate();
                return _reWASDrelationsJson;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the root's adapter list. When the list is missing and createOnDemand is true, it
        /// attaches a new empty list so that additions reach the serialized root. A null root gives
        /// null.
        /// </summary>
        private List<ExternalAdapter> JsonGetExternalAdapters(ref reWASDRelationsJson json, bool createOnDemand = true)
        {
            if(json == null)
            {
                return null;
            }

            if(json.ExternalAdapters != null)
            {
                return json.ExternalAdapters;
            }
            else if(createOnDemand == true)
            {
                json.ExternalAdapters = new List<ExternalAdapter>();
                return json.ExternalAdapters;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Same contract as JsonGetExternalAdapters, for the relations list.
        /// </summary>
        private List<Relation> JsonGetRelations(ref reWASDRelationsJson json, bool createOnDemand = true)
        {
            if (json == null)
            {
                return null;
            }

            if (json.Relations != null)
            {
                return json.Relations;
            }
            else if (createOnDemand == true)
            {
                json.Relations = new List<Relation>();
                return json.Relations;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Maps the device type to the schema's adapter name. Any other value throws, and
        /// SaveRelationsToFile does not catch it, so the exception leaves the save before any file
        /// is written.
        /// </summary>
        private ExternalAdapterName ConvertAdapterName(reWASDCommon.Infrastructure.Enums.ExternalDeviceType externalDeviceType)
        {
            switch (externalDeviceType)
            {
                case reWASDCommon.Infrastructure.Enums.ExternalDeviceType.Bluetooth:
                    {
                        return ExternalAdapterName.Bluetooth;
                    }
                case reWASDCommon.Infrastructure.Enums.ExternalDeviceType.GIMX:
                    {
                        return ExternalAdapterName.Gimx;
                    }
                case reWASDCommon.Infrastructure.Enums.ExternalDeviceType.ESP32:
                    {
                        return ExternalAdapterName.Esp32;
                    }
                case reWASDCommon.Infrastructure.Enums.ExternalDeviceType.ESP32S2:
                    {
                        return ExternalAdapterName.Esp32s2;
                    }
                case reWASDCommon.Infrastructure.Enums.ExternalDeviceType.ESP32S3:
                    {
                        return ExternalAdapterName.Esp32s3;
                    }
                default:
                    {
                        throw new Exception("Invalid ExternalDeviceType");
                    }
            }
        }

        /// <summary>
        /// Gives the text used as a relation's adapter description when the device has no alias.
        /// Unlisted types throw.
        /// </summary>
        private string ConvertExternalDeviceTypeToString(reWASDCommon.Infrastructure.Enums.ExternalDeviceType externalDeviceType)
        {
            switch (externalDeviceType)
            {
                case reWASDCommon.Infrastructure.Enums.ExternalDeviceType.Bluetooth:
                    {
                        return "Bluetooth";
                    }
                case reWASDCommon.Infrastructure.Enums.ExternalDeviceType.GIMX:
                    {
                        return "GIMX";
                    }
                case reWASDCommon.Infrastructure.Enums.ExternalDeviceType.ESP32:
                    {
                        return "ESP32";
                    }
                case reWASDCommon.Infrastructure.Enums.ExternalDeviceType.ESP32S2:
                    {
                        return "ESP32S2";
                    }
                case reWASDCommon.Infrastructure.Enums.ExternalDeviceType.ESP32S3:
                    {
                        return "ESP32S3";
                    }
                default:
                    {
                        throw new Exception("Invalid ExternalDeviceType");
                    }
            }
        }

        /// <summary>
        /// Gives the console description written next to the numeric console type.
        /// </summary>
        private string ConvertConsoleTypeToString(reWASDCommon.Infrastructure.Enums.ConsoleType consoleType)
        {
            switch (consoleType)
            {
                case reWASDCommon.Infrastructure.Enums.ConsoleType.PS4:
                    {
                        return "PS4";
                    }
                case reWASDCommon.Infrastructure.Enums.ConsoleType.PS5:
                    {
                        return "PS5";
                    }
                case reWASDCommon.Infrastructure.Enums.ConsoleType.Xbox:
                    {
                        return "Xbox";
                    }
                case reWASDCommon.Infrastructure.Enums.ConsoleType.NintendoSwitch:
                    {
                        return "NintendoSwitch";
                    }
                default:
                    {
                        // This is reached only for ConsoleType.Unknown or an unlisted value. The
                        // save path filters out Unknown before calling.
                        throw new Exception("Invalid ExternalDeviceType");
                    }
            }
        }

        /// <summary>
        /// Save relations from collection to file.
        /// File format - JSON 1.0
        /// </summary>
        /// <param name="filePath">Relations file name</param>
        /// <param name="collection">Relations collection</param>
        public bool SaveRelationsToFile(string filePath, ExternalDeviceRelationsCollection collection)
        {
            if (collection == null)
            {
                Tracer.TraceWrite($"ExternalDeviceRelationsJSON_1.0_write: collection is NULL (error, skip saving relation file)", false);
                return false;
            }

            // The root object is created once and kept on the instance; each save empties its
            // lists and fills them again.
            var jsonRoot = JsonGet(true);
            if (jsonRoot == null)
            {
                Tracer.TraceWrite($"ExternalDeviceRelationsJSON_1.0_write: json object is NULL (error, skip saving relation file)", false);
                return false;
            }

            var jsonExternalAdapters = JsonGetExternalAdapters(ref jsonRoot, true);
            if (jsonExternalAdapters == null)
            {
                Tracer.TraceWrite($"ExternalDeviceRelationsJSON_1.0_write: jsonExternalAdapters object is NULL (error, skip saving relation file)", false);
                return false;
            }

            var jsonRelations = JsonGetRelations(ref jsonRoot, true);
            if (jsonRelations == null)
            {
                Tracer.TraceWrite($"ExternalDeviceRelationsJSON_1.0_write: jsonRelations object is NULL (error, skip saving relation file)", false);
                return false;
            }

            // Clearing the reused lists stops a second save from listing the previous save's
            // adapters and relations again.
            jsonExternalAdapters.Clear();
            jsonRelations.Clear();

            jsonRoot.SchemaVersion = 1.0f;
            jsonRoot.AppVersion = "7" + "." + "0" + "." + "0";

            // Maps each adapter id to the ExternalDeviceId it stands for. Ids start at 1, so a key
            // of 0 can only come from a lookup that found nothing.
            var adapterMapping = new Dictionary<int, string>();
            var adapterIndex = 1;
            foreach (var item in collection)
            {
                // Only the first relation seen for a device creates its adapter, so that
                // relation's type, alias, port and dongle fields win. For example, relations on
                // devices A, B, A give adapters 1 (A) and 2 (B).
                if (!adapterMapping.Any(x => x.Value == item.ExternalDeviceId))
                {
                    var externalAdapter = new ExternalAdapter();
                    externalAdapter.Id = adapterIndex;
                    externalAdapter.Name = ConvertAdapterName(item.ExternalDeviceType);
                    if (!string.IsNullOrEmpty(item.ExternalDeviceAlias))
                    {
                        externalAdapter.Alias = item.ExternalDeviceAlias;
                    }
                    // Bluetooth adapters never store a serial port. Other types store the port
                    // upper-cased, for example "com3" becomes "COM3".
                    if (item.ExternalDeviceType != reWASDCommon.Infrastructure.Enums.ExternalDeviceType.Bluetooth
                        && !string.IsNullOrEmpty(item.ExternalDeviceSerialPort))
                    {
                        externalAdapter.SerialPort = item.ExternalDeviceSerialPort.ToUpper();
                    }
                    // Baud rate, dongle MAC and LED flag are written only for ESP32. A zero baud
                    // rate and a false LED flag are left out of the file.
                    if (item.ExternalDeviceType == reWASDCommon.Infrastructure.Enums.ExternalDeviceType.ESP32)
                    {
                        if(item.ExternalDeviceBaudRate > 0)
                        {
                            externalAdapter.BaudRate = item.ExternalDeviceBaudRate;
                        }
                        if (!string.IsNullOrEmpty(item.ExternalDeviceHardwareDongleBluetoothMacAddress))
                        {
                            externalAdapter.HardwareDongleBluetoothMacAddress = item.ExternalDeviceHardwareDongleBluetoothMacAddress.ToUpper();
                        }
                        if (item.ExternalDeviceHardwareDongleLedPresent)
                        {
                            externalAdapter.hardwareDongleLedPresent = true;
                        }
                    }
                    jsonExternalAdapters.Add(externalAdapter);
                    adapterMapping.Add(adapterIndex, item.ExternalDeviceId);
                    adapterIndex++;
                }
            }

            // This second pass needs every adapter numbered first, so that each relation can look
            // up its adapter id.
            foreach (var item in collection)
            {
                var relation = new Relation();
                relation.ControllerId = item.ControllerId;
                relation.AppName = item.GameName;
                relation.ConfigName = item.ConfigName;

                if (!string.IsNullOrEmpty(item.ControllerDescription))
                {
                    relation.ControllerDescription = item.ControllerDescription;
                }

                // FirstOrDefault returns a default pair with Key 0 when no adapter matches. In the
                // A, B, A example, the third relation gets Key 1.
                var adapter = adapterMapping.FirstOrDefault(x => x.Value == item.ExternalDeviceId);
                if(adapter.Key == 0)
                {
                    Tracer.TraceWrite($"ExternalDeviceRelationsJSON_1.0_write: adapter.Key is zero (skip saving relation for {item.ExternalDeviceId})", false);
                    continue;
                }
                relation.ExternalAdapterId = adapter.Key;
                // The description is the alias, or else the type name, followed by the port and,
                // for ESP32, the dongle MAC. For example, an ESP32 with no alias, port "com3" and
                // MAC "aa:bb" gives "ESP32 (COM3) (AA:BB)". The port is appended here even for
                // Bluetooth.
                relation.ExternalAdapterDescription = (!string.IsNullOrEmpty(item.ExternalDeviceAlias)) ? (item.ExternalDeviceAlias) : (ConvertExternalDeviceTypeToString(item.ExternalDeviceType));
                if (!string.IsNullOrEmpty(item.ExternalDeviceSerialPort))
                {
                    relation.ExternalAdapterDescription += " (" + item.ExternalDeviceSerialPort.ToUpper() + ")";
                }
                if (item.ExternalDeviceType == reWASDCommon.Infrastructure.Enums.ExternalDeviceType.ESP32 && !string.IsNullOrEmpty(item.ExternalDeviceHardwareDongleBluetoothMacAddress))
                {
                    relation.ExternalAdapterDescription += " (" + item.ExternalDeviceHardwareDongleBluetoothMacAddress.ToUpper() + ")";
                }

                // A client MAC of 0 means there is no target, so ExternalTarget stays null and is
                // left out. Otherwise the number is written as colon-separated text.
                if (item.ExternalClientMacAddress != 0)
                {
                    relation.ExternalTarget = new ExternalTarget();
                    relation.ExternalTarget.Address = item.ExternalClientMacAddress.MacAddressToString(":");
                    relation.ExternalTarget.Alias = item.ExternalClientAlias;
                    // Unknown is left out here, which keeps ConvertConsoleTypeToString from
                    // throwing. The console type is stored as the enum's numeric value.
                    if (item.ExternalClientConsoleType != reWASDCommon.Infrastructure.Enums.ConsoleType.Unknown)
                    {
                        relation.ExternalTarget.ConsoleType = (long)item.ExternalClientConsoleType;
                        relation.ExternalTarget.ConsoleDescription = ConvertConsoleTypeToString(item.ExternalClientConsoleType);
                    }
                }

                // An authorization block is written only when there is an auth id. Its type is the
                // numeric enum value, and its description comes from the enum's GetDescription.
                if (!string.IsNullOrEmpty(item.AuthId))
                {
                    relation.Authorization = new Authorization();
                    relation.Authorization.Id = item.AuthId;
                    relation.Authorization.Type = (long)item.AuthType;
                    relation.Authorization.Description = item.AuthType.GetDescription();
                }

                jsonRelations.Add(relation);
            }

            var jsonString = Serialize.ToJson(jsonRoot);

            // Any failure in writing or in setting file access is traced and turned into false.
            if (this.SaveToFile(filePath, jsonString, out var exception) == true)
            {
                return true;
            }
            else
            {
                if (exception != null)
                {
                    Tracer.TraceException(exception);
                }
                return false;
            }
        }

        private bool ReadRelationsFromFileInternal(string filePath, ExternalDeviceRelationsCollection collection)
        {
            reWASDRelationsJson rewasdRelationsJson;
            // An exception from loading is traced and rethrown, and ReadRelationsFromFile catches
            // it. A false result with no exception (an empty path) falls through with a null
            // object and is reported just below.
            if (this.LoadFromFile(filePath, out rewasdRelationsJson, out var exception) == false)
            {
                if (exception != null)
                {
                    Tracer.TraceException(exception);
                    throw exception;
                }
            }

            if (rewasdRelationsJson == null)
            {
                Tracer.TraceWrite($"ExternalDeviceRelationsJSON_1.0_read: rewasdRelationsJson object is NULL (error, skip reading relation file)", false);
                return false;
            }

            if (rewasdRelationsJson.ExternalAdapters == null)
            {
                Tracer.TraceWrite($"ExternalDeviceRelationsJSON_1.0_read: ExternalAdapters is NULL (error, skip reading relation file)", false);
                return false;
            }

            if (rewasdRelationsJson.Relations == null)
            {
                Tracer.TraceWrite($"ExternalDeviceRelationsJSON_1.0_read: Relations is NULL (error, skip reading relation file)", false);
                return false;
            }

            Tracer.TraceWrite($"ExternalDeviceRelationsJSON_1.0_read: {$"Adapters = {rewasdRelationsJson.ExternalAdapters.Count}. "}{$"Relations = {rewasdRelationsJson.Relations.Count}"}", false);

            // Adapter ids from the file map to rebuilt devices. A duplicate id makes Add throw, so
            // the read fails before any relation reaches the collection.
            var adapterMapping = new Dictionary<long, ExternalDevice>();
            foreach (var adapterItem in rewasdRelationsJson.ExternalAdapters)
            {
                var device = new ExternalDevice();
                // An unlisted adapter name has no case, so DeviceType keeps whatever value a new
                // ExternalDevice starts with.
                switch(adapterItem.Name)
                {
                    case ExternalAdapterName.Bluetooth:
                        {
                            device.DeviceType = reWASDCommon.Infrastructure.Enums.ExternalDeviceType.Bluetooth;
                            break;
                        }
                    case ExternalAdapterName.Gimx:
                        {
                            device.DeviceType = reWASDCommon.Infrastructure.Enums.ExternalDeviceType.GIMX;
                            break;
                        }
                    case ExternalAdapterName.Esp32:
                        {
                            device.DeviceType = reWASDCommon.Infrastructure.Enums.ExternalDeviceType.ESP32;
                            break;
                        }
                    case ExternalAdapterName.Esp32s2:
                        {
                            device.DeviceType = reWASDCommon.Infrastructure.Enums.ExternalDeviceType.ESP32S2;
                            break;
                        }
                    case ExternalAdapterName.Esp32s3:
                        {
                            device.DeviceType = reWASDCommon.Infrastructure.Enums.ExternalDeviceType.ESP32S3;
                            break;
                        }
                }
                if (!string.IsNullOrEmpty(adapterItem.Alias))
                {
                    device.Alias = adapterItem.Alias;
                }
                // As in saving, a serial port is taken only for non-Bluetooth adapters.
                if (adapterItem.Name != ExternalAdapterName.Bluetooth
                    && !string.IsNullOrEmpty(adapterItem.SerialPort))
                {
                    device.SerialPort = adapterItem.SerialPort;
                }
                // Baud rate, dongle MAC and LED flag are read only for ESP32. A missing or
                // non-positive baud rate and a missing or false LED flag are left unset.
                if (adapterItem.Name == ExternalAdapterName.Esp32)
                {
                    if(adapterItem.BaudRate != null)
                    {
                        if(adapterItem.BaudRate.GetValueOrDefault() > 0)
                        {
                            device.BaudRate = (uint)adapterItem.BaudRate;
                        }
                    }
                    if (!string.IsNullOrEmpty(adapterItem.HardwareDongleBluetoothMacAddress))
                    {
                        device.HardwareDongleBluetoothMacAddress = adapterItem.HardwareDongleBluetoothMacAddress;
                    }
                    if(adapterItem.hardwareDongleLedPresent != null)
                    {
                        if(adapterItem.hardwareDongleLedPresent == true)
                        {
                            device.HardwareDongleLedPresent = true;
                        }
                    }
                }
                adapterMapping.Add(adapterItem.Id, device);
            }

            foreach (var relationItem in rewasdRelationsJson.Relations)
            {
                // Entries without an adapter id, controller id, app name or config name are
                // dropped without a trace line.
                if(relationItem.ExternalAdapterId == 0 
                    || 
                    (string.IsNullOrEmpty(relationItem.ControllerId) 
                     || string.IsNullOrEmpty(relationItem.AppName) 
                     || string.IsNullOrEmpty(relationItem.ConfigName)))
                {
                    continue;
                }

                var relation = new ExternalDeviceRelation();
                var adapter = adapterMapping.FirstOrDefault(x => x.Key == relationItem.ExternalAdapterId);
                // Id 0 was already skipped above, so a matching key means the adapter exists. An
                // unknown id gives the default Key 0, which never equals it, so that relation is
                // dropped.
                if (adapter.Key == relationItem.ExternalAdapterId)
                {
                    relation.ExternalDeviceType = adapter.Value.DeviceType;
                    relation.ExternalDeviceAlias = adapter.Value.Alias;
                    relation.ExternalDeviceSerialPort = adapter.Value.SerialPort;
                    relation.ExternalDeviceHardwareDongleBluetoothMacAddress = adapter.Value.HardwareDongleBluetoothMacAddress;
                    relation.ExternalDeviceHardwareDongleLedPresent = adapter.Value.HardwareDongleLedPresent;
                    relation.ExternalDeviceBaudRate = adapter.Value.BaudRate;

                    relation.GameName = relationItem.AppName;
                    relation.ConfigName = relationItem.ConfigName;
                    relation.ControllerId = relationItem.ControllerId;
                    if (!string.IsNullOrEmpty(relationItem.ControllerDescription))
                    {
                        relation.ControllerDescription = relationItem.ControllerDescription;
                    }

                    if (relationItem.ExternalTarget != null)
                    {
                        if (!string.IsNullOrEmpty(relationItem.ExternalTarget.Address))
                        {
                            // The address text is turned back into the number the save side wrote
                            // with MacAddressToString.
                            relation.ExternalClientMacAddress = relationItem.ExternalTarget.Address.MacAddressToUlong();
                        }
                        if (!string.IsNullOrEmpty(relationItem.ExternalTarget.Alias))
                        {
                            relation.ExternalClientAlias = relationItem.ExternalTarget.Alias;
                        }
                        if (relationItem.ExternalTarget.ConsoleType != null)
                        {
                            // Console and auth types that are zero or negative are not cast, so
                            // the relation keeps its default for those.
                            if(relationItem.ExternalTarget.ConsoleType > 0)
                            {
                                relation.ExternalClientConsoleType = (reWASDCommon.Infrastructure.Enums.ConsoleType)relationItem.ExternalTarget.ConsoleType;
                            }
                        }
                    }

                    if (relationItem.Authorization != null)
                    {
                        if (!string.IsNullOrEmpty(relationItem.Authorization.Id))
                        {
                            relation.AuthId = relationItem.Authorization.Id;
                        }
                        if (relationItem.Authorization.Type != null)
                        {
                            if(relationItem.Authorization.Type > 0)
                            {
                                relation.AuthType = (reWASDCommon.Infrastructure.Enums.ControllerTypeEnum)relationItem.Authorization.Type;
                            }
                        }
                        if (!string.IsNullOrEmpty(relationItem.Authorization.Description))
                        {
                            relation.AuthDescription = relationItem.Authorization.Description;
                        }
                    }

                    // Relations are appended. The collection is not cleared first, so reading into
                    // a filled collection adds to what it already holds.
                    collection.Add(relation);
                }
            }

            return true;
        }

        /// <summary>
        /// Read relations from file and add them to collection.
        /// File format - JSON 1.0
        /// Warning: code expect that file is correct
        /// </summary>
        /// <param name="filePath">Relation file name and full path</param>
        /// <param name="collection">Destination relations collection</param>
        public bool ReadRelationsFromFile(string filePath, ExternalDeviceRelationsCollection collection)
        {
            // Stays false when the file is skipped by the first-character check or when reading
            // throws.
            var result = false;

            if (filePath == null)
            {
                Tracer.TraceWrite($"ExternalDeviceRelationsJSON_1.0_read: relations file path is NULL", false);
                return false;
            }
            if (File.Exists(filePath) == false)
            {
                Tracer.TraceWrite($"ExternalDeviceRelationsJSON_1.0_read: relations file is not exist", false);
                return false;
            }

            // The file is parsed only when XBUtils.CheckProfileFirstChar accepts it with '{'.
            // Otherwise the method returns false without reading.
            if (XBUtils.CheckProfileFirstChar(filePath, '{') == true)
            {
                try
                {
                    // Exceptions rethrown by the internal reader end here as a trace and a false
                    // result.
                    result = this.ReadRelationsFromFileInternal(filePath, collection);
                }
                catch (Exception ex)
                {
                    Tracer.TraceException(ex);
                }
            }

            return result;
        }

        /// <summary>
        /// Opens the file through DSUtils.WaitForFile with FileMode.Create, so an existing file is
        /// truncated. FileShare.None keeps others out while writing. If the later access call
        /// fails, the exception still propagates, so the save reports false even though the JSON
        /// was already written.
        /// </summary>
        private async Task SaveToFile(string fileName, string jsonString)
        {
            StreamWriter sw = null;
            FileStream file = null;
            try
            {
                file = DSUtils.WaitForFile(
                fileName,
                FileMode.Create,
                FileAccess.Write,
                FileShare.None,
                50,
                100);

                sw = new StreamWriter(file);
                sw.WriteLine(jsonString);
                sw.Close();
                file.Close();

                // Once the file is closed, the service is asked to grant users full access to it.
                var service = await XBServiceCommunicatorLite.GetInstance();
                await service.SetFileUsersFullAccess(fileName);
            }
            finally
            {
                sw?.Dispose();
                file?.Dispose();
            }
        }

        private bool SaveToFile(string fileName, string jsonString, out Exception exception)
        {
            exception = null;
            try
            {
                // The async writer runs on the thread pool, so its awaits do not try to resume on
                // the caller's context while this thread blocks. GetResult rethrows the original
                // exception rather than an AggregateException.
                Task.Run(() => SaveToFile(fileName, jsonString)).GetAwaiter().GetResult();
                return true;
            }
            catch (Exception ex)
            {
                exception = ex;
                return false;
            }
        }

        /// <summary>
        /// Returns false for a null or empty name without touching the disk, and for a failed load,
        /// with the exception handed back. A true result can still carry whatever FromJson
        /// returned.
        /// </summary>
        private bool LoadFromFile(string fileName, out reWASDRelationsJson obj, out Exception exception)
        {
            exception = null;
            obj = null;
            if (!string.IsNullOrEmpty(fileName))
            {
                try
                {
                    obj = this.LoadFromFile(fileName);
                    return true;
                }
                catch (Exception ex)
                {
                    exception = ex;
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// FileShare.Read lets other readers open the file at the same time. The whole text is read
        /// before it is deserialized with reWASDRelationsJson.FromJson.
        /// </summary>
        private reWASDRelationsJson LoadFromFile(string fileName)
        {
            FileStream file = null;
            StreamReader sr = null;
            try
            {
                file = DSUtils.WaitForFile(
                    fileName,
                    FileMode.Open,
                    FileAccess.Read,
                    FileShare.Read,
                    50,
                    100);

                sr = new StreamReader(file);
                var jsonString = sr.ReadToEnd();
                sr.Close();
                file.Close();

                return reWASDRelationsJson.FromJson(jsonString);
            }
            finally
            {
                file?.Dispose();
                sr?.Dispose();
            }
        }
    }
}
