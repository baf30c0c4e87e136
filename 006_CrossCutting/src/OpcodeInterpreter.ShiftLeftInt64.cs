public partial class OpcodeInterpreter
{
    private void LDBCCB96() {
        E5349B3B shiftOperand = M0BBCEBC.O18C4A84();
        byte shiftMask;
        long value = M0BBCEBC.O18C4A84().P10D33B7();
        int shift = shiftOperand.F82BF415();
        shiftMask = 0;
        // Mask is 63, so only the low six bits count; shift 65 acts as 1.
        M0BBCEBC.JF88D9AC(new D2BD5F04(value << (shift & (shiftMask ^ 63))));
    }
}
