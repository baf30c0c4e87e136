public partial class CodeEmitter {
    /// <summary>
    /// Reinterprets the bits of the Int64 from ReadInt643 as a double, without numeric conversion,
    /// and pushes it onto sink.
    /// </summary>
    private void PushDoubleConstant() {
        System.Int64 bits;
        bits = reader.ReadInt643();
        sink.Push(new DoubleValue(System.BitConverter.Int64BitsToDouble(bits)));
    }
}
