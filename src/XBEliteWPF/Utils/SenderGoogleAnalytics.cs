/*
 * Sends usage events to the Google Analytics collect endpoint as URL query parameters. Static
 * helpers build event-specific parameters and all route through SendMessageEvent, which creates a
 * fresh instance so the registry opt-in flag is read again for each event. SendMessage adds the
 * tracking, client, product and locale fields, reads the user agent once per process, and fires
 * the request on a new thread that swallows errors. The client id is created and stored in the
 * registry when the class is first used, so it stays the same across runs.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using JalraLia.NET.Common.Utils;
using XBEliteWPF.Infrastructure;

namespace XBEliteWPF.Utils
{
    public class SenderGoogleAnalytics
    {
        /// <summary>
        /// Browser user agent string, filled lazily by InitUserAgent and set on every request.
        /// </summary>
        private static string UA;

        /* == Fields == */
        //This fields needed for google analytics events
        static string m_tid = "UA-00000000-1";                    //Google account UID
        /// <summary>
        /// Evaluated once at type initialization; it reads the stored install key or creates one.
        /// </summary>
        static string m_сid = GetUniqueIdOfClient();              //Client unique id
        static string m_productId = "rewasd";                     //Application name
        /// <summary>
        /// Culture of whichever thread first touches the class, captured once and not refreshed
        /// later.
        /// </summary>
        static string m_locale = Thread.CurrentThread.CurrentCulture.Name;
        /* == Fields end == */

        [DllImport("urlmon.dll", CharSet = CharSet.Ansi, ExactSpelling = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private static extern int ObtainUserAgentString(int dwOption, StringBuilder userAgent, ref int length);

        /// <summary>
        /// Set once the user agent has been read, so later sends skip the native call.
        /// </summary>
        static bool isUAInited = false;
        bool m_bSendStat;                   //Option for sending statistics (stored in the registry)
        public SenderGoogleAnalytics()
        {
            // The default of 1 converts to true, so reporting stays on unless the stored value is
            // false or 0.
            m_bSendStat = Convert.ToBoolean(RegistryHelper.GetValue("", "AllowAnonymousReport", 1));
        }

        static void InitUserAgent()
        {
            // The builder's capacity matches the length passed by reference to the native call.
            int uaLen = 260;
            var sb = new StringBuilder(uaLen);
            ObtainUserAgentString(0, sb, ref uaLen);
            UA = sb.ToString();
            isUAInited = true;
        }
        public static string GetUniqueIdOfClient()
        {
            // An empty stored value means no id exists yet; a new GUID is generated and saved so
            // later runs reuse it.
            string sId = RegistryHelper.GetString("", "InstallKey", "");
            if (sId == "")
            {
                sId = Guid.NewGuid().ToString();
                RegistryHelper.SetString("", "InstallKey", sId);
            }
            return sId;
        }

        /// <summary>
        /// Optional parts are appended only when non-empty, and the value only when non-negative,
        /// so the default -1 leaves it out. Example: ("GUI", "ConfigNumber", "3") gives
        /// "&amp;av=7.0.0&amp;t=event&amp;ec=GUI&amp;ea=ConfigNumber&amp;el=3".
        /// </summary>
        public static void SendMessageEvent(string str_category = "", string str_action = "", string str_label = "", long event_value = -1, bool forceSend = false)
        {
            string str_url_params = string.Format("&av={0}.{1}.{2}", 7, 0, 0);     //App version
            str_url_params += "&t=event";
            if (!string.IsNullOrEmpty(str_category))
            {
                str_url_params = str_url_params + "&ec=" + str_category;
            }
            if (!string.IsNullOrEmpty(str_action))
            {
                str_url_params = str_url_params + "&ea=" + str_action;
            }
            if (!string.IsNullOrEmpty(str_label))
            {
                str_url_params = str_url_params + "&el=" + str_label;
            }
            if (event_value >= 0)
            {
                str_url_params = str_url_params + "&ev=" + Convert.ToString(event_value);
            }

            // A new instance per event, so the opt-in flag is read again from the registry each
            // time.
            new SenderGoogleAnalytics().SendMessage(str_url_params, forceSend);
        }
        private void SendMessage(string str_params, bool forceSend)
        {
            // forceSend overrides the user's opt-out.
            if (!m_bSendStat && !forceSend)
            {
                return;
            }

            if (!isUAInited)
            {
                InitUserAgent();
            }

            string str_url_base = "http://www.google-analytics.com/collect?v=1";
            str_url_base += string.Format("&tid={0}&cid={1}&an={2}&ul={3}", m_tid, m_сid, m_productId, m_locale); //UID + Unique client id + app name + app language
            str_url_base += str_params;
            // Runs on its own thread so the caller never waits on the network. Any failure is
            // ignored, including the exception GetResponse throws for an error HTTP status.
            Thread T = new Thread(() =>
            {
                try
                {
                    HttpWebRequest Request = (HttpWebRequest)WebRequest.Create(str_url_base);
                    Request.UserAgent = UA;
                    Request.Credentials = CredentialCache.DefaultCredentials;
                    HttpWebResponse response = (HttpWebResponse)Request.GetResponse();
                    // Closing the response releases the connection; the body is never read.
                    response.Close();
                }
                catch (Exception)
                {
                }
            });
            T.Start();
        }

        /// <summary>
        /// The enum name becomes the event label, and val becomes the event value, which is omitted
        /// when negative.
        /// </summary>
        public static void SendDebugEvent(DebugEventCode errCode, int val = -1)
        {
            SendMessageEvent("GUI", "DebugEvent", errCode.ToString(), val);
        }

        public static void SendNewProfileAddedEvent(string number)
        {
            SendMessageEvent("GUI", "ConfigNumber", number);
        }

        /// <summary>
        /// Sends controller info only the first time an id is seen. The registry key is written
        /// before sending, so later calls with the same id do nothing, even if the first send
        /// failed.
        /// </summary>
        public static void SendControllerInfoEvent(string Id, string InfoString)
        {
            string tmpStr = InfoString;
            if (RegistryHelper.KeyExists("Controllers", Id) == false)
            {
                RegistryHelper.SetString(@"Controllers\" + Id, "Info", tmpStr);
                SendMessageEvent("GUI", "ControllerInfo", tmpStr);
            }
        }

        public static void SendProfileAppliedEvent(string category, string label, long value = -1)
        {
            SendMessageEvent("GUI", category + " Apply", label, value);
        }

        /// <summary>
        /// Sends exactly one mapping-type event, then feature events. Virtual mapping or any macro
        /// counts as app-side mapping. Example: hardware mapping alone gives "Gamepad mapping
        /// only", and both kinds give "Mixed mapping". With neither kind present, "Unmaps only" is
        /// sent if unmapping exists and "Mixed mapping" otherwise.
        /// </summary>
        public static void SendProfileAppliedEvent(bool hwMappingWithoutUnmappingPresent, bool virtualMappingPresent, bool unmappingPresent,
            MacroInfo macroInfo, bool isMouseAnalogPresent, bool isRumblePresent,
            int shiftOldAmount, int shiftToggleAmount, bool needMacroFeature, bool needAdvancedMappingFeature, bool needRapidFireFeature, bool needRadialMenuFeature,
            string controllerFamily)
        {
            bool needSendMappingPresence = virtualMappingPresent || macroInfo.IsMacroPresent;
            if (hwMappingWithoutUnmappingPresent && !needSendMappingPresence)
                SendProfileAppliedEvent(controllerFamily, "Gamepad mapping only", -1);
            else if (!hwMappingWithoutUnmappingPresent && needSendMappingPresence)
                SendProfileAppliedEvent(controllerFamily, "reWASD mapping only", -1);
            else if (unmappingPresent && !hwMappingWithoutUnmappingPresent && !needSendMappingPresence)
                SendProfileAppliedEvent(controllerFamily, "Unmaps only", -1);
            else
                SendProfileAppliedEvent(controllerFamily, "Mixed mapping", -1);

            // Non-short-circuit OR; any single needed feature marks the config as cut off.
            if (needMacroFeature | needAdvancedMappingFeature | needRapidFireFeature | needRadialMenuFeature)
                SendProfileAppliedEvent(controllerFamily, "Config is cut off", -1);

            // Per-type macro lengths are sent only when macros exist and the macro feature is not
            // flagged as needed. Hold-until-release needs a length above 1, while the other kinds
            // need at least 1.
            if (macroInfo.IsMacroPresent && !needMacroFeature)
            {
                foreach (MacroInfo.MacroTypeInfo mt in macroInfo.MacroTypes)
                {

                    if (mt.MaxToggleLength >= 1)
                        SendMessageEvent(controllerFamily + " Macros", "Toggle", mt.Name, mt.MaxToggleLength);
                    if (mt.MaxHoldUntilReleaseLength > 1)
                        SendMessageEvent(controllerFamily + " Macros", "HoldUntilRelease", mt.Name, mt.MaxHoldUntilReleaseLength);
                    if (mt.MaxOnetimeLength >= 1)
                        SendMessageEvent(controllerFamily + " Macros", "OneTime", mt.Name, mt.MaxOnetimeLength);
                    if (mt.MaxRepeatLength >= 1)
                        SendMessageEvent(controllerFamily + " Macros", "Repeat", mt.Name, mt.MaxRepeatLength);
                    if (mt.MaxTurboLength >= 1)
                        SendMessageEvent(controllerFamily + " Macros", "Turbo", mt.Name, mt.MaxTurboLength);
                }
            }
            if (macroInfo.LongActivatorMaxLength > 0)
                SendProfileAppliedEvent(controllerFamily, "Long", macroInfo.LongActivatorMaxLength);
            if (macroInfo.DoubleActivatorMaxLength > 0)
                SendProfileAppliedEvent(controllerFamily, "Double", macroInfo.DoubleActivatorMaxLength);
            if (macroInfo.TripleActivatorMaxLength > 0)
                SendProfileAppliedEvent(controllerFamily, "Triple", macroInfo.TripleActivatorMaxLength);
            if (macroInfo.StartActivatorMaxLength > 0)
                SendProfileAppliedEvent(controllerFamily, "Start", macroInfo.StartActivatorMaxLength);
            if (macroInfo.ReleaseActivatorMaxLength > 0)
                SendProfileAppliedEvent(controllerFamily, "Release", macroInfo.ReleaseActivatorMaxLength);
            if (isRumblePresent)
                SendProfileAppliedEvent(controllerFamily, "Rumble", -1);
            if (isMouseAnalogPresent)
                SendProfileAppliedEvent(controllerFamily, "MouseToStick", -1);
            if (shiftOldAmount > 0)
                SendProfileAppliedEvent(controllerFamily, "ShiftOld", shiftOldAmount);
            if (shiftToggleAmount > 0)
                SendProfileAppliedEvent(controllerFamily, "ShiftToggle", shiftToggleAmount);
            // Sent on every call, even when the amount is zero.
            SendProfileAppliedEvent(controllerFamily, "MacrosAmount", macroInfo.LongMacroAmount);
        }

        public static void SendComboEditorError(string label, long value = -1)
        {
            SendMessageEvent("GUI", "ComboEditorError", label, value);
        }
    }
}
