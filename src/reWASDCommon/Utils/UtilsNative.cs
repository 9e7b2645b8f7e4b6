using System;
using Microsoft.Win32;

namespace reWASDCommon.Utils
{
    public static class UtilsNative
    {
        /// <summary>
        /// Windows 10 and later carry CurrentMajorVersionNumber; older versions, and systems that
        /// are not Windows, give false.
        /// </summary>
        public static bool IsWindows10OrHigher()
        {
            try
            {
                object major = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion",
                    "CurrentMajorVersionNumber", null);
                return major != null && Convert.ToInt32(major) >= 10;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
