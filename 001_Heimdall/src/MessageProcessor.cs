public partial class MessageProcessor
{
    /// <summary>
    /// Pops a channel handle first, then adds the object resolved from the next 32-bit token.
    /// </summary>
    private void PopThenLoadToken()
    {
        channel.PopHandle();

        int token = source.ReadInt32();

        channel.Add(new ObjectValue(ResolveToken(token)));
    }
}
