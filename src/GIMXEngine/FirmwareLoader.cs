/*
 * Flashes firmware onto attached microcontrollers by running external command-line programmers.
 * Before any programmer runs, each firmware image is checked against a stored MD5 sidecar file.
 * The constructor picks the firmware files from a firmware folder beside the executable and sets
 * AreToolsAvailable, which every public write or erase method checks first. The ESP32 write
 * methods unpack a zip archive into a fresh temporary folder, verify each image, build an esptool
 * command line with flash offsets and then delete the folder. The ATmega32U4 write passes the hex
 * file straight to avrdude, and all external programs run through ExecTool with a 60 second limit
 * and logged output.
 */
using reWASDCommon.Infrastructure;
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Threading;
using XBEliteWPF.Utils.XBUtilModel;

#nullable enable
namespace GIMXEngine
{
    /// <summary>
    /// Provides methods for updating the firmware for ReWASD peripherals.
    /// </summary>
    public class FirmwareLoader
    {
        /// <summary>
        /// Base directory of the running application; the avrdude and firmware folders are built
        /// from it by plain string concatenation with a backslash.
        /// </summary>
        private readonly string _solutionPath;
        private readonly string _avrdudePath;

        /// <summary>
        /// Filled by SetFirmwarePath and stays null when no matching file exists, which File.Exists
        /// treats as missing, so AreToolsAvailable then ends false.
        /// </summary>
        private string _gimxFirmwarePath;

        /// <summary>
        /// When several files match the ESP32 pattern, the last one returned by the directory
        /// listing wins.
        /// </summary>
        private string _esp32FirmwarePath;

        /// <summary>
        /// Not part of the AreToolsAvailable check; if no such archive was found, WriteESP32S2
        /// fails at extraction and returns AccessDeniedForFirmware.
        /// </summary>
        private string _esp32S2FirmwarePath;

        /// <summary>
        /// Passed verbatim to avrdude as -P and to esptool as --port.
        /// </summary>
        private string _loaderComPort;

        /// <summary>
        /// Certificate thumbprint for esptool.exe
        /// </summary>
        public static readonly string EsptoolThumbprint = "a29af09d98cc733e44c9f358d147f3246a574bee";
        /// <summary>
        /// Lives under the shared program data directory rather than the application folder, so it
        /// is checked on each ESP32 call and by IsEsptoolExistAndCorrect instead of in the
        /// constructor.
        /// </summary>
        private static readonly string _esptoolPath = Path.Combine(Constants.PROGRAMM_DATA_DIRECTORY_PATH, @"esptool\esptool.exe");

        /// <summary>
        /// Checks whether the utilities needed to update the firmware are available.
        /// </summary>
        public bool AreToolsAvailable { get; private set; }

        /// <summary>
        /// Create an object for updating the firmware for ReWASD peripherals.
        /// </summary>
        /// <param name="loaderComPort">The name of the COM port to which the ESP32 is connected.</param>
        public FirmwareLoader(string loaderComPort)
        {
            _loaderComPort = loaderComPort;
            _solutionPath = AppDomain.CurrentDomain.BaseDirectory;
            _avrdudePath = _solutionPath + @"\avrdude\avrdude.exe";

            // Must run before the availability check because it fills the paths that check
            // inspects; a directory listing failure leaves them null, so the check still yields
            // false.
            SetFirmwarePath();
            // Only avrdude, the GIMX hex and the ESP32 zip are required here; esptool is checked
            // per call by the ESP32 methods.
            AreToolsAvailable = File.Exists(_avrdudePath) && File.Exists(_gimxFirmwarePath) &&
                File.Exists(_esp32FirmwarePath);
        }

        /// <summary>
        /// Validates the esptool.exe utility.
        /// </summary>
        /// <returns><see langword="true"/> if <see langword="esptool.exe"/> is present and the certificate matches; otherwise, <see langword="false"/>.</returns>
        public static bool IsEsptoolExistAndCorrect()
        {
            if (!File.Exists(_esptoolPath))
                return false;
            // The thumbprint is lowercased because the stored constant is lowercase, so the
            // comparison ignores case; a file signed with any other certificate returns false.
            return XBUtils.GetCertThumbprint(_esptoolPath).ToLower() == EsptoolThumbprint;
        }

        /// <summary>
        /// Scans the firmware folder once and matches each file by substring in its name plus
        /// extension. Only the extension comparison ignores case, so a .ZIP file matches while a
        /// lowercase name prefix does not. Any exception, such as a missing folder, is logged and
        /// the paths stay as found so far.
        /// </summary>
        private void SetFirmwarePath()
        {
            try
            {
                var files = Directory.GetFiles(_solutionPath + @"\firmware\");
                foreach (var file in files)
                {
                    if (Path.GetFileName(file).Contains("REWASD_GIMX") && Path.GetExtension(file).ToLower() == ".hex")
                        _gimxFirmwarePath = file;

                    // The trailing underscore keeps ESP32-S2 archives out of this match, since
                    // their names carry a hyphen after ESP32.
                    if (Path.GetFileName(file).Contains("REWASD_ESP32_") && Path.GetExtension(file).ToLower() == ".zip")
                        _esp32FirmwarePath = file;

                    if (Path.GetFileName(file).Contains("REWASD_ESP32-S2") && Path.GetExtension(file).ToLower() == ".zip")
                        _esp32S2FirmwarePath = file;
                }

                Logger.LogMessage("SetFirmwarePath: " + _gimxFirmwarePath + " firmware for GIMX file was chosen.");
                Logger.LogMessage("SetFirmwarePath: " + _esp32FirmwarePath + " firmware for ESP32 file was chosen.");
                Logger.LogMessage("SetFirmwarePath: " + _esp32S2FirmwarePath + " firmware for ESP32S2 file was chosen.");
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                AreToolsAvailable = false;
            }
        }

        /// <summary>
        /// Getting an MD5 hash of a file
        /// </summary>
        protected string? GetMD5HashFromFile(string fileName)
        {
            using var md5 = MD5.Create();
            using var stream = File.OpenRead(fileName);
            // BitConverter gives uppercase hex pairs joined by hyphens; removing them leaves 32
            // characters for the 16-byte digest, matching the length CheckMD5File compares.
            return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty);
        }

        /// <summary>
        /// Get a temporary directory to work
        /// </summary>
        public string GetTemporaryDirectory()
        {
            // A random folder name under the user temp path gives each flash call its own folder,
            // so images from different runs do not mix; the caller must delete it.
            string tempDirectory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(tempDirectory);
            return tempDirectory;
        }

        /// <summary>
        /// Compares the file's hash with the first 32 characters of a sidecar named fileName plus
        /// .md5, ignoring case, so a sidecar in the usual md5sum "hash  filename" layout also
        /// matches. A missing file or sidecar, or a sidecar shorter than 32 characters, throws to
        /// the caller instead of returning false.
        /// </summary>
        private bool CheckMD5File(string fileName)
        {
            var newMD5 = GetMD5HashFromFile(fileName)!.ToLower();
            var storedMD5 = File.ReadAllText(fileName + ".md5").Substring(0, 32).ToLower();
            return newMD5 == storedMD5;
        }

        /// <summary>
        /// Flashes the Arduino 32U4 chip using avrdude application.
        /// </summary>
        /// <returns><see langword="true"/> if loaded successfully; otherwise, <see langword="false"/>.</returns>
        public bool WriteGIMX()
        {
            if (!AreToolsAvailable)
            {
                Logger.LogMessage("WriteGIMX: Unable to write firmware due to the lack of components for controller firmware.");
                return false;
            }

            // The hex image is verified before avrdude runs, so a mismatching file is rejected
            // before the chip is touched.
            if (!CheckMD5File(_gimxFirmwarePath))
            {
                Logger.LogMessage("WriteGIMX: Invalid MD5 hashsum for GIMX firmware");
                return false;
            }

            return StartAvrdude();
        }

        /// <summary>
        /// Runs a programmer hidden with both streams captured and waits up to 60 seconds. It then
        /// logs stdout line by line, followed by stderr, and returns the exit code. wrongBootMode
        /// is set when any stdout line contains the boot mode message; stderr is not searched. On
        /// timeout the process is killed and a TimeoutException propagates to the caller.
        /// </summary>
        private int ExecTool(string exe, string arguments, out bool wrongBootMode)
        {
            wrongBootMode = false;

            // Start the command
            int timeout = 60000;
            var process = new System.Diagnostics.Process()
            {
                StartInfo = new System.Diagnostics.ProcessStartInfo()
                {
                    FileName = exe,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true,
                    Arguments = arguments
                }
            };

            Logger.LogMessage("ExecTool: Write firmware process started.");

            process.Start();

            // Both streams are drained while the tool runs, so a large amount of output cannot
            // fill the pipe buffer and block the tool.
            var standardOutputTask = process.StandardOutput.ReadToEndAsync();
            var standardErrorTask = process.StandardError.ReadToEndAsync();
            if (!process.WaitForExit(timeout))
            {
                process.Kill();
                throw new TimeoutException($"TimeoutException: esptool process did not return a response within {timeout / 1000} seconds.");
            }

            Thread.Sleep(500);

            // Result blocks until the read task finishes, which happens once the tool has closed
            // its output.
            using var standardOutput = new StringReader(standardOutputTask.Result);
            while (standardOutput.Peek() != -1)
            {
                var line = standardOutput.ReadLine();
                if (line != null)
                {
                    if (line.Contains("Wrong boot mode detected"))
                        wrongBootMode = true;
                    Logger.LogMessage(line);
                }
            }

            using var standardError = new StringReader(standardErrorTask.Result);
            while (standardError.Peek() != -1)
            {
                Logger.LogMessage(standardError.ReadLine());
            }

            return process.ExitCode;
        }

        /// <summary>
        /// Execution codes for write firmware methods in this class.
        /// </summary>
        public enum FirwareUpdateResult
        {
            /// <summary>
            /// Firmware writing completed successfully.
            /// </summary>
            Success = 0,
            /// <summary>
            /// An error occurred while writing the firmware.
            /// </summary>
            Falied = 1,
            /// <summary>
            /// Wrong boot mode detected.
            /// </summary>
            WrongBootMode = 2,
            /// <summary>
            /// The required utility was not found.
            /// </summary>
            NoTools = 3,
            /// <summary>
            /// Failed to extract firmware files to a temporary folder.
            /// </summary>
            AccessDeniedForFirmware = 4
        }

        /// <summary>
        /// Deletes the flash for the required ESP32 chip family.
        /// </summary>
        /// <param name="isEsp32S2"><see langword="true"/> if the EPS32-S2 chip is flashed, otherwise <see langword="false"/>.</param>
        /// <returns>Firmware writing operation result (<see cref="FirwareUpdateResult"/>).</returns>
        public FirwareUpdateResult ClearESP32(bool isEsp32S2)
        {
            // esptool is checked here on every call because the constructor's availability flag
            // does not include it.
            if (!AreToolsAvailable || !File.Exists(_esptoolPath))
            {
                Logger.LogMessage("ClearESP32: Unable to write firmware due to the lack of components for controller firmware.");
                return FirwareUpdateResult.NoTools;
            }
            string chipType = isEsp32S2 ? "esp32s2" : "esp32";
            string arguments = $"--port {_loaderComPort} --chip {chipType} erase_flash";

            // erase_flash wipes the whole flash of the chosen chip family; no firmware file is
            // involved, so no MD5 check is made.
            return StartEsptool(arguments);
        }

        /// <summary>
        /// Writes the firmware for the ESP32 chip using esptool application.
        /// </summary>
        /// <param name="configFileName">Initial configuration file name.</param>
        /// <param name="onlyUpdate">Flag for controller firmware update without the initial configuration file.</param>
        /// <returns>Firmware writing operation result (<see cref="FirwareUpdateResult"/>).</returns>
        public FirwareUpdateResult WriteESP32(string configFileName, bool onlyUpdate)
        {
            if (!AreToolsAvailable || !File.Exists(_esptoolPath))
            {
                Logger.LogMessage("WriteESP32: Unable to write firmware due to the lack of components for controller firmware.");
                return FirwareUpdateResult.NoTools;
            }

            string tempDirectory = GetTemporaryDirectory();

            try
            {
                // Any extraction failure (unreadable archive, null path, existing file, no access)
                // removes the partly filled folder and is reported as AccessDeniedForFirmware
                // whatever the actual cause.
                ZipFile.ExtractToDirectory(_esp32FirmwarePath, tempDirectory);
            }
            catch (Exception)
            {
                try
                {
                    Directory.Delete(tempDirectory, true);
                }
                catch { }

                Logger.LogMessage("WriteESP32: Unable to extract firmware to temp folder.");
                return FirwareUpdateResult.AccessDeniedForFirmware;
            }

            // All five images must match their sidecars, including generic_dongle.bin and
            // atom_matrix_dongle.bin, which are not in the fixed write list below. A missing
            // sidecar throws out of this method rather than returning Falied.
            if (!CheckMD5File(tempDirectory + @"\bootloader.bin") || !CheckMD5File(tempDirectory + @"\partition-table.bin") ||
                !CheckMD5File(tempDirectory + @"\ReWASDDongle.bin") || !CheckMD5File(tempDirectory + @"\generic_dongle.bin") ||
                !CheckMD5File(tempDirectory + @"\atom_matrix_dongle.bin"))
            {
                Logger.LogMessage("WriteESP32: Invalid MD5 hashsum for ESP32 firmware");

                try
                {
                    Directory.Delete(tempDirectory, true);
                }
                catch { }

                return FirwareUpdateResult.Falied;
            }

            // Writes the bootloader at 0x1000, the partition table at 0x8000 and the application
            // at 0x10000. The paths are quoted because the temp folder may contain spaces.
            // default_reset and hard_reset let esptool move the chip into its bootloader and back
            // through the serial control lines.
            string arguments = $"--port {_loaderComPort} --baud 500000 --chip esp32 --before default_reset --after hard_reset " +
            $"write_flash 0x1000 \"{tempDirectory}\\bootloader.bin\" 0x8000 \"{tempDirectory}\\partition-table.bin\" 0x10000 \"{tempDirectory}\\ReWASDDongle.bin\"";

            // The configuration image goes at 0xF000, between the partition table and the
            // application. It is read from the extracted folder, so configFileName must name a
            // file inside the archive, for example generic_dongle.bin.
            if (!onlyUpdate)
                arguments += $" 0xF000 \"{tempDirectory}\\{configFileName}\"";

            var result = StartEsptool(arguments);

            try
            {
                // Cleanup failures are ignored because the flash result is already known.
                Directory.Delete(tempDirectory, true);
            }
            catch { }

            return result;
        }

        /// <summary>
        /// Writes the firmware for the ESP32S2 chip using esptool application.
        /// </summary>
        /// <param name="onlyUpdate">Flag for controller firmware update without the initial configuration file.</param>
        /// <returns>Firmware writing operation result (<see cref="FirwareUpdateResult"/>).</returns>
        public FirwareUpdateResult WriteESP32S2(bool onlyUpdate)
        {
            if (!AreToolsAvailable || !File.Exists(_esptoolPath))
            {
                Logger.LogMessage("WriteESP32S2: Unable to write firmware due to the lack of components for controller firmware.");
                return FirwareUpdateResult.NoTools;
            }

            string tempDirectory = GetTemporaryDirectory();

            try
            {
                ZipFile.ExtractToDirectory(_esp32S2FirmwarePath, tempDirectory);
            }
            catch (Exception)
            {
                try
                {
                    Directory.Delete(tempDirectory, true);
                }
                catch { }

                Logger.LogMessage("WriteESP32: Unable to extract firmware to temp folder.");
                return FirwareUpdateResult.AccessDeniedForFirmware;
            }

            // Same checks as WriteESP32, using the bridge images of the S2 archive.
            if (!CheckMD5File(tempDirectory + @"\bootloader.bin") || !CheckMD5File(tempDirectory + @"\partition-table.bin") ||
                !CheckMD5File(tempDirectory + @"\ReWASDBridge.bin") || !CheckMD5File(tempDirectory + @"\generic_bridge.bin"))
            {
                Logger.LogMessage("WriteESP32: Invalid MD5 hashsum for ESP32 firmware");

                try
                {
                    Directory.Delete(tempDirectory, true);
                }
                catch { }

                return FirwareUpdateResult.Falied;
            }

            string arguments = $"--port {_loaderComPort} --baud 500000 --chip esp32s2 --before default_reset --after hard_reset " +
                $"write_flash 0x1000 \"{tempDirectory}\\bootloader.bin\" 0x8000 \"{tempDirectory}\\partition-table.bin\" 0x10000 \"{tempDirectory}\\ReWASDBridge.bin\"";

            // Unlike WriteESP32, the configuration image here is fixed to generic_bridge.bin.
            if (!onlyUpdate)
                arguments += $" 0xF000 \"{tempDirectory}\\generic_bridge.bin\"";

            var result = StartEsptool(arguments);

            try
            {
                Directory.Delete(tempDirectory, true);
            }
            catch { }

            return result;
        }

        /// <summary>
        /// Maps a tool run to a result code. A detected wrong boot mode wins over the exit code. A
        /// nonzero exit code is turned into an exception so it shares the logging path with
        /// timeouts and launch failures, and every exception becomes Falied.
        /// </summary>
        private FirwareUpdateResult StartEsptool(string arguments)
        {
            try
            {
                Logger.LogMessage("StartEsptool: esptool " + _loaderComPort + " port.");
                Logger.LogMessage("StartEsptool: Arguments: " + arguments);
                int code = ExecTool(_esptoolPath, arguments, out bool wrongBootMode);
                if (wrongBootMode)
                    return FirwareUpdateResult.WrongBootMode;
                if (code != 0)
                {
                    throw new TimeoutException("Write firmware failed");
                }
                Logger.LogMessage("StartEsptool: Write firmware process finished successfully.");
                return FirwareUpdateResult.Success;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                Logger.LogMessage("StartEsptool: Write firmware process finished with errors!");
                return FirwareUpdateResult.Falied;
            }
        }

        private bool StartAvrdude()
        {
            var isSuccess = false;
            try
            {
                // -p names the ATmega32U4 part, -c avr109 selects the serial bootloader protocol,
                // -D skips avrdude's automatic chip erase, and the trailing :i marks the file as
                // Intel hex.
                string arguments = $"-p atmega32u4 -c avr109 -P {_loaderComPort} -D -U flash:w:\"{_gimxFirmwarePath}\":i";
                Logger.LogMessage("StartAvrdude: AVR boot loader appeared on " + _loaderComPort + " port.");
                Logger.LogMessage("StartAvrdude: Arguments: " + arguments);
                // The boot mode flag is discarded here; only the exit code decides success.
                int code = ExecTool(_avrdudePath, arguments, out bool _);
                if (code != 0)
                {
                    throw new TimeoutException("Write firmware failed");
                }
                Logger.LogMessage("StartAvrdude: Write firmware process finished successfully.");
                isSuccess = true;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                Logger.LogMessage("StartAvrdude: Write firmware process finished with errors!");
                isSuccess = false;
            }
            return isSuccess;
        }
    }
}
