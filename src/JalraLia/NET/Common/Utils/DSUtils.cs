using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Windows.Input;

namespace JalraLia.NET.Common.Utils
{
    public static class DSUtils
    {
        /// <summary>
        /// Translation kinds of user32 MapVirtualKey.
        /// </summary>
        public enum MapType : uint
        {
            MAPVK_VSC_TO_VK = 1,
            MAPVK_VK_TO_VSC_EX = 4
        }

        [DllImport("user32.dll")]
        public static extern uint MapVirtualKey(uint uCode, MapType uMapType);

        /// <summary>
        /// The DirectInput code of a key: its set-1 scan code, with bit 7 set for an extended
        /// (E0/E1-prefixed) key, e.g. 0x1D for the left and 0x9D for the right Ctrl.
        /// </summary>
        public static int GetScanCodeFromKey(Key key)
        {
            uint scanCode = MapVirtualKey((uint)KeyInterop.VirtualKeyFromKey(key), MapType.MAPVK_VK_TO_VSC_EX);
            return (int)((scanCode & 0xFF) | ((scanCode & 0xFF00) != 0 ? 0x80u : 0u));
        }

        /// <summary>
        /// Opens the file, trying again after delayMs while another process holds it. After the
        /// last of the tries, or at once when the file or its folder is missing, it returns null.
        /// </summary>
        public static FileStream WaitForFile(string fullPath, FileMode mode, FileAccess access, FileShare share, int tries, int delayMs)
        {
            for (int i = 1; ; i++)
            {
                try
                {
                    return new FileStream(fullPath, mode, access, share);
                }
                catch (IOException ex)
                {
                    if (ex is FileNotFoundException || ex is DirectoryNotFoundException || i >= tries)
                    {
                        Tracer.TraceWrite($"WaitForFile({fullPath}): {ex.Message}", false);
                        return null;
                    }

                    Thread.Sleep(delayMs);
                }
            }
        }

        /// <summary>
        /// The text of a fixed, zero-padded char buffer, cut at the first null character.
        /// </summary>
        public static string ConvertCharArrayToStringUntilNullSymbol(char[] chars)
        {
            if (chars == null)
            {
                return string.Empty;
            }

            int length = Array.IndexOf(chars, '\0');
            return new string(chars, 0, length < 0 ? chars.Length : length);
        }

        /// <summary>
        /// Gives everyone full control of the file, so the service and every user can rewrite it.
        /// </summary>
        public static void GrantAccess(string fullPath)
        {
            FileInfo fileInfo = new FileInfo(fullPath);
            FileSecurity fileSecurity = fileInfo.GetAccessControl();
            fileSecurity.SetAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                FileSystemRights.FullControl, AccessControlType.Allow));
            fileInfo.SetAccessControl(fileSecurity);
        }
    }
}
