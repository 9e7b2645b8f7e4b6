using reWASDCommon.Utils.Converters;
using Xunit;

namespace reWASDCommon.Tests
{
    public class GamepadStateConverterTests
    {
        [Fact]
        public void Ds4ReportBecomesDsuPadRecord()
        {
            var report = new byte[64];
            report[1] = 0x10; // left X
            report[2] = 0x20; // left Y, inverted
            report[3] = 0x30; // right X
            report[4] = 0x40; // right Y, inverted
            report[5] = 0x20 | 0x01; // cross, hat up-right
            report[6] = 0x01 | 0x20; // L1, options
            report[7] = 0x01; // PS
            report[8] = 0x11; // L2
            report[9] = 0x22; // R2
            report[10] = 0xDC; // timestamp delta 1500 = 0x05DC
            report[11] = 0x05;
            report[13] = 0xA0; // gyro raw 160 in the second output gyro slot
            report[19] = 0x00; // accel raw 8192 on the first axis
            report[20] = 0x20;
            report[35] = 0x05; // touch 1 active, id 5
            report[36] = 0x34;
            report[37] = 0x12;
            report[38] = 0x56;
            report[39] = 0x80; // touch 2 not active
            ulong total = 100;
            var output = new byte[70];

            Assert.True(GamepadStateConverter.ConvertToBytes(report, ref total, 2, ref output));

            Assert.Equal(0x20 | 0x10 | 0x08, output[2]); // right, up, options
            Assert.Equal(0x40 | 0x04, output[3]); // cross, L1
            Assert.Equal(1, output[4]); // PS
            Assert.Equal(0, output[5]); // touch button
            Assert.Equal(new byte[] { 0x10, 0xDF, 0x30, 0xBF }, output.Skip(6).Take(4).ToArray());
            Assert.Equal(new byte[] { 0, 0, 0xFF, 0xFF, 0xFF, 0, 0, 0, 0, 0xFF, 0x22, 0x11 }, output.Skip(10).Take(12).ToArray());
            Assert.Equal(new byte[] { 1, 5 }, output.Skip(22).Take(2).ToArray());
            Assert.Equal(0x234, BitConverter.ToInt16(output, 24));
            Assert.Equal(0x561, BitConverter.ToInt16(output, 26));
            Assert.Equal(0, output[28]);
            Assert.Equal(900UL, total);
            Assert.Equal(900UL, BitConverter.ToUInt64(output, 34));
            Assert.Equal(-1f, BitConverter.ToSingle(output, 42));
            Assert.Equal(0f, BitConverter.ToSingle(output, 46));
            Assert.Equal(10f, BitConverter.ToSingle(output, 54));
        }
    }
}
