public partial class da {
    private void eps() {
        // The divisor is on top of the stack, so it is popped before the dividend.
        da.er divisorValue = doh.B725188A();
        float dividend = doh.B725188A().flh();
        float divisor = divisorValue.flh();
        doh.fuu(new da.ep(dividend / divisor));
    }
    private void epx() {
        da.er rightValue = doh.B725188A();
        // By De Morgan, ~a & ~b equals ~(a | b), which gives NOR.
        uint left = ~doh.B725188A().D115032C();
        uint right = ~rightValue.D115032C();
        doh.fuu(new da.dq((int)(left & right)));
    }
    private void C99316AD() {
        da.er shiftValue = doh.B725188A();
        uint value = doh.B725188A().D115032C();
        int shift = shiftValue.fkv();
        // Shifting as uint fills with zeros, and C# uses only the low five bits of the shift
        // count.
        doh.fuu(new da.dq((int)(value >> shift)));
        byte operand = C6B59C2F.CB826B9E();
        doh.fuu(new da.dh((sbyte)operand));
    }
}
