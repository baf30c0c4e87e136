public partial class G7985C09 {
    private void FB9E0886() {
        // The first pop is the top of the stack. Order matters only for the sums; the bitwise
        // parts are symmetric.
        O89AD2BA first = I71DEC18.H3163D01();
        int left = ~I71DEC18.H3163D01().MA985E96();
        int right = ~first.MA985E96();
        // By De Morgan, ~x & ~y equals ~(x | y), so this pushes NOT-OR of the two popped ints. For
        // example, 5 and 3 give ~7 = -8.
        O89AD2BA combined = new I9849D3C(left & right);
        int top = I71DEC18.H3163D01().MA985E96();
        I71DEC18.HC972B21(new I9849D3C(top + combined.MA985E96()));
        // Fixed negative indexes here and at -3 select a local without reading an operand from the
        // stream.
        short index = -1;
        O89AD2BA local = I71DEC18.DE9D2F3D(index);
        I71DEC18.HC972B21(local.D99D589A());
    }
    private void J31F39A3() {
        O89AD2BA value = I71DEC18.H3163D01();
        // The popped value's AEAF2E86 result wraps the target. The next pop is the value stored
        // into it.
        O89AD2BA target = new CA30F9A2(value.AEAF2E86(), this);
        value = I71DEC18.H3163D01();
        target.PDA1EA38(value);
    }
    private void D33C4429() {
        O89AD2BA first = I71DEC18.H3163D01();
        int second = I71DEC18.H3163D01().MA985E96();
        O89AD2BA sum = new I9849D3C(second + first.MA985E96());
        int left = ~I71DEC18.H3163D01().MA985E96();
        int right = ~sum.MA985E96();
        // This is ~(x | sum), the NOR of the third popped value with the sum of the first two.
        I71DEC18.HC972B21(new I9849D3C(left & right));
        byte operand = J0309DA9.JBA08A35();
        I71DEC18.HC972B21(new JB1A5A37(operand));
    }
    private void CAA4B815() {
        O89AD2BA first = I71DEC18.H3163D01();
        int left = ~I71DEC18.H3163D01().MA985E96();
        int right = ~first.MA985E96();
        // ~x | ~y equals ~(x & y), so this is NAND. For example, 6 and 3 give ~2 = -3.
        O89AD2BA combined = new I9849D3C(left | right);
        int top = I71DEC18.H3163D01().MA985E96();
        O89AD2BA sum = new I9849D3C(top + combined.MA985E96());
        short index = J0309DA9.N2A20481();
        I71DEC18.J618BC10(index, sum);
        int operand = J0309DA9.M6293D80();
        O89AD2BA value = new LDA47AAB(BC3BBC04(operand));
        I71DEC18.HC972B21(new CA30F9A2(value.AEAF2E86(), this));
    }
    private void D13CE694() {
        O89AD2BA first = I71DEC18.H3163D01();
        int left = ~I71DEC18.H3163D01().MA985E96();
        int right = ~first.MA985E96();
        O89AD2BA combined = new I9849D3C(left & right);
        int top = ~I71DEC18.H3163D01().MA985E96();
        // Here combined is ~(a|b), so ~combined is a|b and result is ~top & (a|b). For example,
        // a=1, b=2 and top=4 give 3 & ~4 = 3.
        O89AD2BA result = new I9849D3C(top & ~combined.MA985E96());
        short index = J0309DA9.K6BD7219();
        I71DEC18.J618BC10(index, result);
    }
    private void K195AC02() {
        O89AD2BA first = I71DEC18.H3163D01();
        int left = ~I71DEC18.H3163D01().MA985E96();
        int right = ~first.MA985E96();
        O89AD2BA combined = new I9849D3C(left | right);
        short index = J0309DA9.FA13E128();
        I71DEC18.J618BC10(index, combined);
        byte operand = J0309DA9.L80C661A();
        // The cast through sbyte sign-extends the operand, so 0xFF is added as -1, not 255.
        O89AD2BA constant = new M0A4F1A8((sbyte)operand);
        int top = I71DEC18.H3163D01().MA985E96();
        I71DEC18.HC972B21(new I9849D3C(top + constant.MA985E96()));
        index = J0309DA9.FA13E128();
        O89AD2BA local = I71DEC18.DE9D2F3D(index);
        I71DEC18.HC972B21(local.D99D589A());
    }
    private void J6B12808() {
        long operand = J0309DA9.A6B2661D();
        O89AD2BA constant = new F0B73A30(operand);
        long left = ~I71DEC18.H3163D01().O719F19A();
        long right = ~constant.O719F19A();
        // This is ~(popped & operand), a 64-bit NAND against the immediate.
        I71DEC18.HC972B21(new F0B73A30(left | right));
    }
    private void I5AF9E8F() {
        short index = -3;
        O89AD2BA local = I71DEC18.DE9D2F3D(index);
        I71DEC18.HC972B21(local.D99D589A());
        index = J0309DA9.DE041E39();
        local = I71DEC18.DE9D2F3D(index);
        I71DEC18.HC972B21(local.D99D589A());
    }
    private void C9B9E921() {
        int operand = J0309DA9.EB3172B3();
        O89AD2BA constant = new I9849D3C(operand);
        int top = I71DEC18.H3163D01().MA985E96();
        I71DEC18.HC972B21(new I9849D3C(top + constant.MA985E96()));
    }
    private void C90A011E() {
        short index = J0309DA9.A3211539();
        O89AD2BA local = I71DEC18.DE9D2F3D(index);
        O89AD2BA value = local.D99D589A();
        byte operand = J0309DA9.JBA5BFAC();
        O89AD2BA constant = new JB1A5A37(operand);
        O89AD2BA result = new K998B337(value.AEAF2E86(), constant.MA985E96());
        I71DEC18.HC972B21(result.KBA61129());
    }
    private void JB963C0E() {
        // Each load reads its own index, so the instruction carries three index operands and one
        // int operand, in that order.
        short index = J0309DA9.N5310727();
        O89AD2BA local = I71DEC18.DE9D2F3D(index);
        I71DEC18.HC972B21(local.D99D589A());
        int operand = J0309DA9.EB3172B3();
        I71DEC18.HC972B21(new I9849D3C(operand));
        index = J0309DA9.N5310727();
        local = I71DEC18.DE9D2F3D(index);
        I71DEC18.HC972B21(local.D99D589A());
        index = J0309DA9.N5310727();
        local = I71DEC18.DE9D2F3D(index);
        I71DEC18.HC972B21(local.D99D589A());
    }
}
