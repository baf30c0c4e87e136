/*
 * Decodes a big-endian variable-length unsigned integer at the shared offset, picking a one-, two-
 * or four-byte form from the first byte's top bits, then advances the offset past it.
 */
using System.Security.Cryptography;

public partial class MethodInterpreter
{
    private sealed partial class InstructionReader
    {
        public uint ReadCompressedUInt32()
        {
            uint value;
            byte first = bytes[offset];
            if ((first & 0x80) == 0)
            {
                value = (uint)(first & 0x7F);
                offset++;
            }
            else if ((first & 0x40) == 0)
            {
                // Top bits 10: the low six bits are the high byte, so 0x81 0x02 gives (1 << 8) + 2
                // = 258.
                value = (uint)((first & 0x3F) << 8) + bytes[offset + 1];
                offset += 2;
            }
            else
            {
                // Top bits 11: five low bits plus three bytes give at most 29 bits.
                value = ((uint)(first & 0x1F) << 24)
                    + ((uint)bytes[offset + 1] << 16)
                    + ((uint)bytes[offset + 2] << 8)
                    + bytes[offset + 3];
                offset += 4;
            }

            return value;
        }
    }
}
