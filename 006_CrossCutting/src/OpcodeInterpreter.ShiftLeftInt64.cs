public partial class OpcodeInterpreter
{
    private void LDBCCB96() {
        E5349B3B shiftOperand = _frame.Pop();
        byte shiftMask;
        long value = _frame.Pop().P10D33B7();
        int shift = shiftOperand.F82BF415();
        shiftMask = 0;
        // Mask is 63, so only the low six bits count; shift 65 acts as 1.
        _frame.Push(new D2BD5F04(value << (shift & (shiftMask ^ 63))));
    }
}
