// The range decoder BitDecoder.Decode reads from (BitDecoder.cs names it but no file declares it):
// only the fields BitDecoder uses, and the start every LZMA range decoder makes.
using System.IO;

internal class RangeDecoder
{
    /// <summary>Current range width.</summary>
    public uint Range;

    /// <summary>Code value read so far, always below the range.</summary>
    public uint Code;

    /// <summary>Compressed input.</summary>
    public Stream Stream;

    /// <summary>
    /// Starts decoding stream: full range, and the code from its first five bytes.
    /// </summary>
    public RangeDecoder(Stream stream)
    {
        Stream = stream;
        Range = uint.MaxValue;
        Code = 0;
        for (int i = 0; i < 5; i++)
        {
            Code = (Code << 8) | (byte)Stream.ReadByte();
        }
    }
}
