public partial class MessageProcessor
{
    private void EmitConvertedValue3()
    {
        // Top value is discarded; the resolved token object takes its place.
        channel.PopHandle();

        int token = source.ReadInt32Mixed();

        channel.Add(new ObjectValue(ResolveToken(token)));
    }
}
