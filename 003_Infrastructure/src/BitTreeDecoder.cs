/// <summary>
/// Reads a numBitLevels-bit number by walking a tree held in models: the index starts at 1, and
/// each call's result is added after the index is shifted left one place. Decode yields bits most
/// significant first, while both ReverseDecode forms put the first bit at bit 0. Init resets nodes
/// 1 onward.
/// </summary>
internal struct BitTreeDecoder
{
    private readonly L33C6239[] models;
    private readonly int numBitLevels;

    public static uint ReverseDecode(L33C6239[] models, uint startIndex, DF90300D rangeDecoder, int numBitLevels)
    {
        uint a = 1u;
        uint b = 0u;
        for (int c = 0; c < numBitLevels; c++) {
            uint d = models[(int)(startIndex + a)].I59FDC2D(rangeDecoder);
            a <<= 1;
            a += d;
            b |= d << c;
        }
        return b;
    }

    public uint Decode(DF90300D rangeDecoder)
    {
        uint a = 1u;
        for (int b = numBitLevels; b > 0; b--) {
            a = (a << 1) + models[(int)a].I59FDC2D(rangeDecoder);
        }
        // If there are three levels and the results are 1, 0, 1, then a goes 1, 3, 6, 13, and 13
        // minus 8 gives 5.
        return a - (1u << numBitLevels);
    }

    public uint ReverseDecode(DF90300D rangeDecoder)
    {
        uint a = 1u;
        uint b = 0u;
        for (int c = 0; c < numBitLevels; c++) {
            uint d = models[(int)a].I59FDC2D(rangeDecoder);
            a <<= 1;
            a += d;
            b |= d << c;
        }
        return b;
    }

    public void Init()
    {
        for (uint a = 1u; (long)(ulong)a < 1 << numBitLevels; a++) {
            models[(int)a].CAA04B87();
        }
    }

    public BitTreeDecoder(int numBitLevels)
    {
        this.numBitLevels = numBitLevels;
        models = new L33C6239[1 << numBitLevels];
    }
}
