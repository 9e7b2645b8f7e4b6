/*
 * Splits the range from Low up to the given maximum into three zones by placing Med and High one
 * third and two thirds of the way along.
 */
using System;
using Newtonsoft.Json;

namespace reWASDCommon.Infrastructure.KeyBindingsModel;

[JsonObject(MemberSerialization.OptOut)]
public class ZoneValues
{     
    public ushort Low { get; set; }          
    public ushort Med { get; set; }          
    public ushort High { get; set; }

    public ushort RightDeadZone { get; set; }

    public ZoneValues(ushort maxValue, ushort low = 10)
    {              
        RightDeadZone = maxValue;
        Low = low;
        // Integer division runs before the cast, so Floor changes nothing. With maxValue 100 and
        // low 10, Med is 10 + 90/3 = 40 and High is 10 + 30*2 = 70.
        Med = (ushort)Math.Floor((double)(Low + (RightDeadZone - Low) / 3));
        High = (ushort)Math.Floor((double)(Low + (RightDeadZone - Low) / 3 * 2));
    }
}
