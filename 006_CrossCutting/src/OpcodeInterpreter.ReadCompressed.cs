public partial class OpcodeInterpreter
{
    private sealed partial class H50CC501
    {
        /// <summary>
        /// Decodes a big-endian value of 1, 2 or 4 bytes chosen by the first byte's top bits, then
        /// advances NE94A73A past it; no bounds check before indexing.
        /// </summary>
        public uint ReadCompressedUInt32()
        {
            byte first = H22CBC3D[NE94A73A];
            uint value;
            if ((first & 0x80) == 0)
            {
                value = first & 0x7Fu;
                NE94A73A += 1;
            }
            else if ((first & 0x40) == 0)
            {
                value = ((first & 0x3Fu) << 8) + H22CBC3D[NE94A73A + 1];
                NE94A73A += 2;
            }
            else
            {
                // The four-byte form keeps only five bits of the first byte, so e.g. 0xC0 0x00
                // 0x01 0x00 gives 256.
                value = ((first & 0x1Fu) << 24)
                    + ((uint)H22CBC3D[NE94A73A + 1] << 16)
                    + ((uint)H22CBC3D[NE94A73A + 2] << 8)
                    + H22CBC3D[NE94A73A + 3];
                NE94A73A += 4;
            }

            return value;
        }
    }
}
