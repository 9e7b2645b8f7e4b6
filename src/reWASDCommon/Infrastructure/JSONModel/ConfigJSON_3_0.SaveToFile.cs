/*
 * Writes JSON text to a file on a thread-pool thread, and wraps that write in a blocking call that
 * reports success as a bool and any failure through an out exception. It also builds one gamepad
 * mapping entry that adds a relative stick offset, flagged as compensation, from a signed
 * percentage.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.IO;
using System.Management;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;

namespace reWASDCommon.Infrastructure.JSONModel
{
    public partial class ConfigJSON_3_0
    {
        /// <summary>
        /// The StreamWriter(string) constructor creates or overwrites the file, and WriteLine adds
        /// a line terminator after the JSON.
        /// </summary>
        private async Task SaveToFile(string fileName, string jsonString)
        {
            await Task.Run(delegate
            {
                using StreamWriter streamWriter = new StreamWriter(fileName);
                streamWriter.WriteLine(jsonString);
                streamWriter.Close();
            });
        }

        /// <summary>
        /// Returns once the file is written, so callers may read it back at once; a failed write
        /// is returned in exception.
        /// </summary>
        private bool SaveToFile(string fileName, string jsonString, out Exception exception)
        {
            exception = null;
            try
            {
                // The async write runs inside Task.Run so its awaits don't resume on the caller's
                // context. GetResult rethrows the original exception rather than an
                // AggregateException.
                Task.Run(() => SaveToFile(fileName, jsonString)).GetAwaiter().GetResult();
                return true;
            }
            catch (Exception ex)
            {
                exception = ex;
            }
            return false;
        }

        private reWASDConfigJSON_3_0.RewasdJso CreateVirtualStickCompensation(byte gamepadIndex, GamepadButton button, int percentage)
        {
            reWASDConfigJSON_3_0.RewasdJso rewasdJso = new reWASDConfigJSON_3_0.RewasdJso();
            rewasdJso.Gamepad ??= new reWASDConfigJSON_3_0.Gamepad();
            // A negative percentage keeps its size but moves to the opposite direction of the
            // axis, so -50 becomes 50 on the reversed axis.
            if (percentage < 0)
            {
                percentage = Math.Abs(percentage);
                button = button.RevertStickAxis();
            }
            // The entry's Id is one-based, so gamepad index 0 becomes 1.
            rewasdJso.Gamepad.Id = gamepadIndex + 1;
            rewasdJso.Gamepad.ButtonId = (int)button;
            // 32767 is full deflection, and integer division truncates, so 50 percent gives
            // 32767*50/100 = 16383.
            rewasdJso.Gamepad.Value = 32767 * percentage / 100;
            rewasdJso.Gamepad.Absolute = false;
            rewasdJso.Gamepad.Compensation = true;
            string gamepadButtonDescription = XBUtils.GetGamepadButtonDescription(button);
            // The description is set only when the button has a non-empty one.
            if (gamepadButtonDescription != "")
                rewasdJso.Gamepad.Description = gamepadButtonDescription;
            return rewasdJso;
        }
    }
}
