/*
 * Repacks one controller input report into a 64-byte record in outputData, starting at outIdx. The
 * record holds two button bitmasks, two flag bytes, four stick bytes with the second byte of each
 * pair inverted, ten bytes that are 0 or 0xFF, two raw bytes and two touch entries. It ends with a
 * running microsecond counter and six floats of acceleration and gyro. totalMicroSec is state the
 * caller keeps between calls, and each call adds to it. inputReport must hold at least 43 bytes,
 * and outputData at least outIdx plus 64.
 */
namespace reWASDCommon.Utils.Converters;

public static class GamepadStateConverter
{
    /// <summary>
    /// outIdx is passed by value, so the caller never sees the end position and must add 64 itself;
    /// every path returns true.
    /// </summary>
    public static bool ConvertToBytes(byte[] inputReport, ref ulong totalMicroSec, int outIdx, ref byte[] outputData)
    {
        outputData[outIdx] = 0;
        bool up;
        bool down;
        bool left;
        bool right;
        // The low nibble of byte 5 is a direction: 0 is up and each step turns one position
        // clockwise, so 3 means down plus right, and 8 to 15 mean no direction.
        switch ((byte)(inputReport[5] & 0x0F))
        {
            case 0:
                up = true;
                down = false;
                left = false;
                right = false;
                break;
            case 1:
                up = true;
                down = false;
                left = false;
                right = true;
                break;
            case 2:
                up = false;
                down = false;
                left = false;
                right = true;
                break;
            case 3:
                up = false;
                down = true;
                left = false;
                right = true;
                break;
            case 4:
                up = false;
                down = true;
                left = false;
                right = false;
                break;
            case 5:
                up = false;
                down = true;
                left = true;
                right = false;
                break;
            case 6:
                up = false;
                down = false;
                left = true;
                right = false;
                break;
            case 7:
                up = true;
                down = false;
                left = true;
                right = false;
                break;
            default:
                up = false;
                down = false;
                left = false;
                right = false;
                break;
        }

        // Bits 7 to 4 of the first byte are left, down, right and up. Plain assignment works here
        // because the byte was just zeroed and this is the first bit set. For example, direction 3
        // gives 0x60.
        if (left)
            outputData[outIdx] = (byte)((byte)0x01 << 7);
        if (down)
            outputData[outIdx] |= (byte)(1 << 6);
        if (right)
            outputData[outIdx] |= (byte)(1 << 5);
        if (up)
            outputData[outIdx] |= (byte)(1 << 4);
        // Bits 3 to 0 take bits 5, 7, 6 and 4 of byte 6, in that order.
        if ((inputReport[6] & (1 << 5)) != 0)
            outputData[outIdx] |= (byte)(1 << 3);
        if ((inputReport[6] & (1 << 7)) != 0)
            outputData[outIdx] |= (byte)(1 << 2);
        if ((inputReport[6] & (1 << 6)) != 0)
            outputData[outIdx] |= (byte)(1 << 1);
        if ((inputReport[6] & (1 << 4)) != 0)
            outputData[outIdx] |= (byte)(1 << 0);

        // In the second bitmask, bits 7, 6, 5 and 4 take bits 4, 5, 6 and 7 of byte 5, and bits 3
        // to 0 take bits 1, 0, 3 and 2 of byte 6.
        outputData[++outIdx] = 0;

        if ((inputReport[5] & (1 << 4)) != 0)
            outputData[outIdx] |= (byte)(1 << 7);
        if ((inputReport[5] & (1 << 5)) != 0)
            outputData[outIdx] |= (byte)(1 << 6);
        if ((inputReport[5] & (1 << 6)) != 0)
            outputData[outIdx] |= (byte)(1 << 5);
        if ((inputReport[5] & (1 << 7)) != 0)
            outputData[outIdx] |= (byte)(1 << 4);
        if ((inputReport[6] & (1 << 1)) != 0)
            outputData[outIdx] |= (byte)(1 << 3);
        if ((inputReport[6] & (1 << 0)) != 0)
            outputData[outIdx] |= (byte)(1 << 2);
        if ((inputReport[6] & (1 << 3)) != 0)
            outputData[outIdx] |= (byte)(1 << 1);
        if ((inputReport[6] & (1 << 2)) != 0)
            outputData[outIdx] |= (byte)(1 << 0);

        // Bits 0 and 1 of byte 7 each become a whole byte holding 0 or 1.
        outputData[++outIdx] = (inputReport[7] & (1 << 0)) != 0 ? (byte)0x01 : (byte)0x00;
        outputData[++outIdx] = (inputReport[7] & (1 << 1)) != 0 ? (byte)0x01 : (byte)0x00;

        // Report bytes 1 to 4 are copied, and the copies of bytes 2 and 4 are flipped to 0xFF
        // minus the value; for example, 0x20 becomes 0xDF and 0x80 becomes 0x7F.
        outputData[++outIdx] = inputReport[1];
        outputData[++outIdx] = inputReport[2];
        outputData[outIdx] = (byte)(0xFF - outputData[outIdx]);
        outputData[++outIdx] = inputReport[3];
        outputData[++outIdx] = inputReport[4];
        outputData[outIdx] = (byte)(0xFF - outputData[outIdx]);

        // Ten bytes that are 0xFF when the input is set and 0 otherwise: the four directions, then
        // bits 5, 7, 6 and 4 of byte 5, then bits 1 and 0 of byte 6.
        outputData[++outIdx] = left ? (byte)0xFF : (byte)0x00;
        outputData[++outIdx] = down ? (byte)0xFF : (byte)0x00;
        outputData[++outIdx] = right ? (byte)0xFF : (byte)0x00;
        outputData[++outIdx] = up ? (byte)0xFF : (byte)0x00;
        outputData[++outIdx] = (inputReport[5] & (1 << 5)) != 0 ? (byte)0xFF : (byte)0x00;
        outputData[++outIdx] = (inputReport[5] & (1 << 7)) != 0 ? (byte)0xFF : (byte)0x00;
        outputData[++outIdx] = (inputReport[5] & (1 << 6)) != 0 ? (byte)0xFF : (byte)0x00;
        outputData[++outIdx] = (inputReport[5] & (1 << 4)) != 0 ? (byte)0xFF : (byte)0x00;
        outputData[++outIdx] = (inputReport[6] & (1 << 1)) != 0 ? (byte)0xFF : (byte)0x00;
        outputData[++outIdx] = (inputReport[6] & (1 << 0)) != 0 ? (byte)0xFF : (byte)0x00;
        // Report bytes 9 and 8 are copied raw, in that order.
        outputData[++outIdx] = inputReport[9];
        outputData[++outIdx] = inputReport[8];
        // Steps past the last byte written, because the touch loop writes at outIdx first and
        // advances afterwards.
        outIdx++;

        // Two touch entries of six bytes each; the second entry reads the report four bytes
        // further on.
        for (int i = 0; i < 2; i++)
        {
            int offset = i == 0 ? 0 : 4;

            // When bit 7 is set the entry writes 0, otherwise 1; the low seven bits follow as the
            // second byte.
            outputData[outIdx++] = (inputReport[35 + offset] & 0x80) != 0 ? (byte)0x00 : (byte)0x01;
            outputData[outIdx++] = (byte)(inputReport[35 + offset] & 0x7F);

            // X is a 12-bit value: the low nibble of byte 37 sits above byte 36. For example, 0x12
            // and 0x34 give 0x234, which is 564, written as two bytes in machine byte order.
            Array.Copy(
                BitConverter.GetBytes(
                    (short)(((ushort)(inputReport[37 + offset] & 0x0F) << 8) | (ushort)inputReport[36 + offset])),
                0,
                outputData,
                outIdx,
                2);
            outIdx += 2;

            // Y is a 12-bit value: byte 38 shifted left by four, plus the high nibble of byte 37.
            // For example, 0x56 and 0x12 give 0x561, which is 1377.
            Array.Copy(
                BitConverter.GetBytes(
                    (short)((ushort)(inputReport[38 + offset] << 4) | ((ushort)(inputReport[37 + offset] & 0xF0) >> 4))),
                0,
                outputData,
                outIdx,
                2);
            outIdx += 2;
        }

        // Bytes 13 to 18 hold three gyro pairs and bytes 19 to 24 hold three acceleration pairs,
        // each pair with its low byte first.
        var gyro = new byte[6];
        var accel = new byte[6 * 2];

        for (int i = 0; i < 6; i++)
            gyro[i] = inputReport[13 + i];

        for (int i = 6; i < 6 * 2; i++)
            accel[i - 6] = inputReport[13 + i];

        // Each pair is read as a signed 16-bit value and divided by 16, and the second and third
        // results are negated. For example, bytes 0x40 and 0x01 give 320, which becomes 20.0.
        double gov = -(short)((gyro[3] << 8) | gyro[2]) / 16.0;
        double gow = (short)((gyro[1] << 8) | gyro[0]) / 16.0;
        double gow2 = -(short)((gyro[5] << 8) | gyro[4]) / 16.0;

        // All three values are negated after dividing by 8192; for example, bytes 0x00 and 0x20
        // give 8192, which becomes -1.0.
        double acceleration_0 = -(short)((accel[1] << 8) | accel[0]) / 8192.0;
        double acceleration_1 = -(short)((accel[3] << 8) | accel[2]) / 8192.0;
        double acceleration_2 = -(short)((accel[5] << 8) | accel[4]) / 8192.0;

        // Bytes 10 and 11 form an unsigned 16-bit value, low byte first.
        uint timestamp = (uint)((ushort)inputReport[10] | (ushort)inputReport[11] << 8);
        // The value is scaled by 0.5333…, truncated toward zero and added to the counter; for
        // example, 1500 adds about 800. Since each call only adds, the counter keeps growing
        // across calls.
        totalMicroSec += (ulong)(timestamp * 0.53333333333333333333333333333333);

        // The counter is written as eight bytes in machine byte order, followed by the three
        // acceleration values as 32-bit floats.
        Array.Copy(BitConverter.GetBytes(totalMicroSec), 0, outputData, outIdx, 8);
        outIdx += 8;

        Array.Copy(BitConverter.GetBytes((float)acceleration_0), 0, outputData, outIdx, 4);
        outIdx += 4;
        Array.Copy(BitConverter.GetBytes((float)acceleration_1), 0, outputData, outIdx, 4);
        outIdx += 4;
        Array.Copy(BitConverter.GetBytes((float)acceleration_2), 0, outputData, outIdx, 4);
        outIdx += 4;

        // The three gyro floats follow in the same order as their input pairs.
        Array.Copy(BitConverter.GetBytes((float)gow), 0, outputData, outIdx, 4);
        outIdx += 4;
        Array.Copy(BitConverter.GetBytes((float)gov), 0, outputData, outIdx, 4);
        outIdx += 4;
        Array.Copy(BitConverter.GetBytes((float)gow2), 0, outputData, outIdx, 4);
        outIdx += 4;

        return true;
    }
}
