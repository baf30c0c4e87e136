public partial class StackInterpreter
{
    /// <summary>
    /// Reads a 64-bit operand and pushes it as an Int64Value; the read advances the operand stream
    /// past those bytes.
    /// </summary>
    private void LoadLongConstant()
    {
        long value = this.operands.ReadInt64A();
        this.valueStack.Push(new StackInterpreter.Int64Value(value));
    }
    /// <summary>
    /// Operands come in a fixed order: the 16-bit local index is read first, then the 32-bit
    /// constant, so the encoding must lay them out in that order.
    /// </summary>
    private void StoreLocalAndLoadInt()
    {
        short index = this.operands.ReadInt16A();
        StackInterpreter.StackValue value = this.valueStack.Pop();
        this.valueStack.StoreLocal(index, value);
        int constant = this.operands.ReadInt32A();
        this.valueStack.Push(new StackInterpreter.Int32Value(constant));
    }
    private void ShiftLeft()
    {
        int value, shift;
        uint seed = 86969126u;
        if ((uint)((int)seed / (int)((1890429351u - seed) % seed) | 1765273491 >> 1363786058 / (int)seed) >= (uint)(0 / (int)seed > (int)((uint)(((int)seed % (int)seed) / seed)) ? 1 : 0) / (seed * 389564698u))
        {
            // The top of stack holds the shift count and the entry below it holds the value to
            // shift, so the pops must happen in this order.
            StackInterpreter.StackValue top = this.valueStack.Pop();
            value = this.valueStack.Pop().ToInt32();
            shift = top.ToInt32();
            if (((-1615397880 >>> (-(int)seed <= (int)seed ? 1 : 0)) & (int)(3440643504u | seed)) < (int)(4294927169u * seed))
            {
                this.valueStack.Push(new StackInterpreter.Int32Value(value << (shift & (int)seed * -1627158731 - (int)(seed % (uint)(873745333 >>> (int)seed)) + 1664928595)));
            }
        }
    }
    private void LoadByteConstant()
    {
        sbyte marker = 1;
        // The byte is read from the operand stream before the test, so the stream always advances
        // by one byte.
        byte value = this.operands.ReadByteA();
        if (((ushort)marker - (4288830728u > (uint)marker ? 1 : 0) < 385879453 ? 1 : 0) << 2 != 0)
        {
            this.valueStack.Push(new StackInterpreter.ByteValue(value));
        }
    }
    private void LoadUInt16Constant()
    {
        // Casting the signed 16-bit read to ushort keeps its bit pattern, so -1 becomes 65535.
        short value = this.operands.ReadInt16B();
        this.valueStack.Push(new StackInterpreter.UInt16Value((ushort)value));
    }
}
