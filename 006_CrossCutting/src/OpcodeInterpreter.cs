public partial class OpcodeInterpreter
{
    private void ExecuteAddFixedLocal()
    {
        short index;
        OpcodeInterpreter.ValueHolder local;
        byte c = 172;
        // Shift counts are masked to five bits, so 172 shifts by 12: 640298652 >> 12 >> 8 is 610,
        // which truncates to the byte 98.
        c = (byte)(640298652 >> (int)(c % 3070318978u) >> 8);
        // The comparison yields 0 or 1, so the sum is 65533 or 65534, which the short cast wraps
        // to -3 or -2.
        index = (short)((4254213532u % (uint)~(c - c) > (uint)(c + (c | -1967960287) << (688107298 ^ c) - c) ? 1 : 0) - -65533);
        local = this._frame.GetLocal(index);
        // With c at 98 the test is 8 - 98 = -90, so the addition runs.
        if (8 - c != 0)
        {
            int top, value;
            OpcodeInterpreter.ValueHolder copy = local.Copy();
            OpcodeInterpreter.ValueHolder operand = copy;
            // The popped stack top is replaced by its Int32 sum with the local's value.
            top = this._frame.Pop().ToInt32();
            value = operand.ToInt32();
            this._frame.Push(new OpcodeInterpreter.Int32Holder(top + value));
        }
    }

    private void ExecuteAddNativeInt()
    {
        OpcodeInterpreter.ValueHolder right, left;
        short c;
        // The loop runs once: c / c & 127419831 is 1, and any value modulo 1 is 0.
        do
        {
            // The right operand is popped first because it was pushed last.
            right = this._frame.Pop();
            left = this._frame.Pop();
            c = 25082;
            this._frame.Push(OpcodeInterpreter.NativeIntHolder.Add(left, right));
        }
        while (((c > c - c ? 1 : 0) << 9) * ((int)(2771939117u / (uint)c) % (c / c & 127419831)) != 0);
    }
}
