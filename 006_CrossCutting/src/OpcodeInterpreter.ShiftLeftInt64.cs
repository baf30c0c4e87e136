public partial class OpcodeInterpreter
{
    /// <summary>
    /// Pops the shift count from the top of the stack, then the Int64 value beneath it, and pushes
    /// the shifted result.
    /// </summary>
    private void ExecuteShiftLeftInt64() {
        ValueHolder shiftOperand = _frame.Pop();
        byte shiftMask;
        long value = _frame.Pop().ToInt64();
        int shift = shiftOperand.ToInt32();
        shiftMask = 0;
        // With shiftMask zero the mask is 63, so only the low six bits count: a shift of 65 moves
        // by 1.
        _frame.Push(new Int64Holder(value << (shift & (shiftMask ^ 63))));
    }
}
