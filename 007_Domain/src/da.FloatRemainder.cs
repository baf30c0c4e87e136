public partial class da {
    private void E9964018() {
        da.er top = doh.B725188A();
        int check;
        uint left = doh.B725188A().D115032C();
        byte seed;
        uint right = top.D115032C();
        do {
            seed = 58;
            da.er sum = new da.dq((int)((int)(left + right)));
            check = (((-820936934 & seed) > -71871579 ? 1 : 0)) - ((seed & seed) >>> (int)1220082345 % (int)seed ^ 297061884);
            da.er operand = sum;
            left = ~doh.B725188A().D115032C();
            right = ~operand.D115032C();
        } while (check == 0);
        // By De Morgan, ~x & ~sum equals ~(x | sum), so the pushed value is the NOT of the OR of
        // the last popped operand and the wrapped 32-bit sum.
        doh.fuu(new da.dq((int)(left & right)));
        return;
    }
    private void CEBE1C0A() {
        da.er top = doh.B725188A();
        float divisor;
        // The first pop is the divisor. A zero divisor yields NaN, and the result takes the
        // dividend's sign.
        float dividend = doh.B725188A().flh();
        divisor = top.flh();
        doh.fuu(new da.ep(dividend % divisor));
        return;
    }
}
