// The range decoder BitDecoder.Decode reads from (BitDecoder.cs names it but no file declares it):
// only the fields BitDecoder uses, and the start every LZMA range decoder makes.
using System.IO;

internal class G69C5690
{
    /// <summary>Current range width.</summary>
    public uint OFA32D1F;

    /// <summary>Code value read so far, always below the range.</summary>
    public uint P307D018;

    /// <summary>Compressed input.</summary>
    public Stream CEA8B42C;

    /// <summary>
    /// Starts decoding stream: full range, and the code from its first five bytes.
    /// </summary>
    public G69C5690(Stream stream)
    {
        CEA8B42C = stream;
        OFA32D1F = uint.MaxValue;
        P307D018 = 0;
        for (int i = 0; i < 5; i++)
        {
            P307D018 = (P307D018 << 8) | (byte)CEA8B42C.ReadByte();
        }
    }
}
