/*
 * Signals other running processes through registered window messages and manages the engine's
 * entry under the current user's Run key. SendTrayMessage turns a name into a system-wide message
 * id and broadcasts it, and the shutdown methods send a fixed name through it. The autorun methods
 * write or remove the Run value and ignore any failure.
 */
using JalraLia.NET.Common.Utils;
using Microsoft.Win32;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;

namespace reWASDCommon.Infrastructure
{
    public static class TrayAgentCommunicator
    {
        [DllImport("User32.dll")]

        public static extern uint RegisterWindowMessage(string str);

        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern Int32 BroadcastSystemMessage(
            uint flags, ref uint lpInfo, uint Msg, uint wParam, uint lParam);

        public static void ShutdownAgentAndEngine()
        {
            ShutdownEngine();
        }

        public static void ShutdownEngine()
        {
            SendTrayMessage(
                "{A8D537A0-84DC-4F31-AA95-0B4DA69D0508}", wParam: 0, lParam: 0);
        }

        public static void SendTrayMessage(string recepient, uint wParam = 0, uint lParam = 0)
        {
            // RegisterWindowMessage returns the same id for the same string in every process, so
            // receivers that register this name recognise the broadcast.
            var nMsgId = RegisterWindowMessage(recepient);
            uint t = 24 /*BSM_APPLICATIONS | BSM_ALLDESKTOPS*/;
            BroadcastSystemMessage(
              50 /*BSF_IGNORECURRENTTASK | BSF_POSTMESSAGE | BSF_FORCEIFHUNG*/,
              ref t,
              nMsgId,
              wParam,
              lParam);
        }

        public static void SyncAutorunValue()
        {
            try
            {
                // The Run entry is written only when the stored setting converts to true;
                // otherwise the registry is left unchanged.
                if (Convert.ToBoolean(RegistryHelper.GetValue("Config", "AutorunService", 1, false)))
                {
                    Registry.SetValue(
                        @"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Run",
                        "reWASD Engine",
                        "\"" + Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + "\\reWASDEngine.exe" + "\"");
                }
            }
            catch (Exception ex)
            { }
        }

        public static void DeleteAutorunValue()
        {
            try
            {
                // A missing key or value throws here, and the empty catch swallows it.
                Registry.CurrentUser.OpenSubKey(
                    @"Software\Microsoft\Windows\CurrentVersion\Run", true)
                    .DeleteValue("Rewasd Engine");
            }
            catch (Exception ex)
            { }
        }
    }
}
