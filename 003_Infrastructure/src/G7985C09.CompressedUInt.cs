using System.Security.Cryptography;

public partial class G7985C09
{
    private sealed partial class A62F53B8
    {
        public uint ReadCompressedUInt32()
        {
            uint value;
            byte first = PF3C4B14[BE8E74A2];
            // High bit clear means a single byte holding 0 to 127.
            if ((first & 0x80) == 0)
            {
                value = (uint)(first & 0x7F);
                BE8E74A2++;
            }
            else if ((first & 0x40) == 0)
            {
                // Two-byte form gives 14 bits, so 0x81 0x02 decodes to 0x102 (258).
                value = (uint)((first & 0x3F) << 8) + PF3C4B14[BE8E74A2 + 1];
                BE8E74A2 += 2;
            }
            else
            {
                // Four-byte form keeps only the low five bits of the first byte, so values top out
                // at 29 bits.
                value = ((uint)(first & 0x1F) << 24)
                    + ((uint)PF3C4B14[BE8E74A2 + 1] << 16)
                    + ((uint)PF3C4B14[BE8E74A2 + 2] << 8)
                    + PF3C4B14[BE8E74A2 + 3];
                BE8E74A2 += 4;
            }

            return value;
        }
    }
}
