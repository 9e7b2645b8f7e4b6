using System;
using Microsoft.Win32;

namespace JalraLia.NET.Common.Utils
{
    /// <summary>
    /// Settings of the program in the registry. Every path is relative to the program's own key
    /// HKEY_CURRENT_USER\Software\JalraLia\reWASD ("" is that key itself). Reads that fail return
    /// the default; with saveDefault a missing value is stored with its default.
    /// </summary>
    public static class RegistryHelper
    {
        private const string ROOT_PATH = @"Software\JalraLia\reWASD";

        /// <summary>
        /// Key of the "do not show again" flags of the confirmation and reminder boxes.
        /// </summary>
        public const string CONFIRMATION_REG_PATH = "Confirmation";

        public static T GetValue<T>(string path, string name, T defaultValue, bool saveDefault = true)
        {
            try
            {
                using (RegistryKey key = OpenKey(path, false))
                {
                    object value = key?.GetValue(name);
                    if (value != null)
                    {
                        return (T)Convert.ChangeType(value, typeof(T));
                    }
                }

                if (saveDefault)
                {
                    Write(path, name, defaultValue);
                }
            }
            catch (Exception ex)
            {
                Tracer.TraceWrite($"RegistryHelper.GetValue({path}, {name}): {ex.Message}");
            }

            return defaultValue;
        }

        public static string GetString(string path, string name, string defaultValue, bool saveDefault = true)
        {
            return GetValue(path, name, defaultValue, saveDefault);
        }

        /// <summary>
        /// Flags are stored as DWORD 0 or 1.
        /// </summary>
        public static bool GetBool(string path, string name, bool defaultValue)
        {
            return GetValue(path, name, defaultValue ? 1 : 0, false) != 0;
        }

        public static void SetValue(string path, string name, int value)
        {
            Write(path, name, value);
        }

        public static void SetString(string path, string name, string value)
        {
            Write(path, name, value);
        }

        public static bool ValueExists(string path, string name)
        {
            using (RegistryKey key = OpenKey(path, false))
            {
                return key?.GetValue(name) != null;
            }
        }

        public static bool KeyExists(string path, string subKeyName)
        {
            using (RegistryKey key = OpenKey(path + "\\" + subKeyName, false))
            {
                return key != null;
            }
        }

        public static string[] GetRegistrySubKeys(string path)
        {
            using (RegistryKey key = OpenKey(path, false))
            {
                return key?.GetSubKeyNames() ?? new string[0];
            }
        }

        /// <summary>
        /// An int is stored as DWORD, a string as REG_SZ.
        /// </summary>
        private static void Write(string path, string name, object value)
        {
            using (RegistryKey key = OpenKey(path, true))
            {
                key.SetValue(name, value);
            }
        }

        private static RegistryKey OpenKey(string path, bool writable)
        {
            string fullPath = string.IsNullOrEmpty(path) ? ROOT_PATH : ROOT_PATH + "\\" + path;
            return writable
                ? Registry.CurrentUser.CreateSubKey(fullPath)
                : Registry.CurrentUser.OpenSubKey(fullPath);
        }
    }
}
