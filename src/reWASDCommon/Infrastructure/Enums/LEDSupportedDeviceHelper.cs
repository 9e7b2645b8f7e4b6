/*
 * Lists the LED device choices shown to the user: every LEDSupportedDevice value except
 * DeviceIndependant.
 */
using JalraLia.NET.Common.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using reWASDCommon.Infrastructure;
using reWASDCommon.Infrastructure.JSONModel;
using reWASDCommon.Services;
using reWASDEngine;
using reWASDEngine.Services;
using System;
using System.Collections.Generic;
using XBEliteWPF.Infrastructure;

namespace reWASDCommon.Infrastructure.Enums
{
    public static class LEDSupportedDeviceHelper
    {
        public static List<LEDSupportedDevice> GetUserAvailableItems()
        {
            // Enum.GetValues returns the values sorted by their underlying number, so the list
            // keeps that order.
            var lst = new List<LEDSupportedDevice>((LEDSupportedDevice[])Enum.GetValues(typeof(LEDSupportedDevice)));
            lst.Remove(LEDSupportedDevice.DeviceIndependant);
            return lst;
        }
    }
}
