public partial class OpcodeInterpreter
{
    private sealed partial class InstructionReader
    {
        /// <summary>
        /// Decodes a big-endian value of 1, 2 or 4 bytes chosen by the first byte's top bits, then
        /// advances _position past it; no bounds check before indexing.
        /// </summary>
        public uint ReadCompressedUInt32()
        {
            byte first = _code[_position];
            uint value;
            if ((first & 0x80) == 0)
            {
                value = first & 0x7Fu;
                _position += 1;
            }
            else if ((first & 0x40) == 0)
            {
                value = ((first & 0x3Fu) << 8) + _code[_position + 1];
                _position += 2;
            }
            else
            {
                // The four-byte form keeps only five bits of the first byte, so e.g. 0xC0 0x00
                // 0x01 0x00 gives 256.
                value = ((first & 0x1Fu) << 24)
                    + ((uint)_code[_position + 1] << 16)
                    + ((uint)_code[_position + 2] << 8)
                    + _code[_position + 3];
                _position += 4;
            }

            return value;
        }
    }
}
