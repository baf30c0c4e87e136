using System;

public partial class OpcodeInterpreter {
    private void C6291AB7() {
        E5349B3B target = M0BBCEBC.O18C4A84();
        E5349B3B value = M0BBCEBC.O18C4A84();
        E5349B3B converted = value.BE334D95((Type)target.K510751F());
        // The converted value is stored in slot 0 before the next pop, so that pop sees the stack
        // without target and value.
        M0BBCEBC.J6218C35(0, converted);
        M0BBCEBC.O18C4A84();
        short index = N2385DA9.B80EA508();
        E5349B3B local = M0BBCEBC.NF84C5A4(index);
        M0BBCEBC.JF88D9AC(local.IC8A9FAE());
    }

    private void C29823B3() {
        M0BBCEBC.O18C4A84();
        M0BBCEBC.O18C4A84();
    }

    private void O6AA3506() {
        int token = N2385DA9.G839E7BB();
        E5349B3B type = new C71F71A5(FB0205AE(token));
        E5349B3B value = M0BBCEBC.O18C4A84();
        M0BBCEBC.JF88D9AC(value.BE334D95((Type)type.K510751F()));
    }

    private void P5BCCFA1() {
        // The divisor is on top of the stack, so it is popped before the dividend. Swapping these
        // pops would invert the quotient.
        E5349B3B divisor = M0BBCEBC.O18C4A84();
        double dividendValue = M0BBCEBC.O18C4A84().A6A50E1E();
        double divisorValue = divisor.A6A50E1E();
        // This is double division, so a zero divisor gives infinity or NaN rather than an
        // exception.
        M0BBCEBC.JF88D9AC(new AB0C0D93(dividendValue / divisorValue));
    }

    private void F13D568C() {
        double value = M0BBCEBC.O18C4A84().A6A50E1E();
        // NaN fails both comparisons, so it is flagged out of range. The bounds sit at the edge of
        // the long range as doubles, so only values whose cast to long fits stay unflagged.
        bool outOfRange = !(value > -9.223372036854778e+18) || !(value < 9.223372036854776e+18);
        M0BBCEBC.JF88D9AC(new M52B79AB(new D2BD5F04((long)value), outOfRange ? 262605474 : 0));
    }

    private void C717421D() {
        E5349B3B shiftOperand = M0BBCEBC.O18C4A84();
        // The value is read as uint, so the right shift fills with zeros. For example, 0x80000000
        // >> 4 gives 0x08000000, not a sign-filled value.
        uint shiftedValue = M0BBCEBC.O18C4A84().G20FC002();
        int shiftCount = shiftOperand.F82BF415();
        // Only the low five bits of the count are used, so a count of 33 shifts by 1.
        E5349B3B shifted = new OFA1DCBE((int)(shiftedValue >> (shiftCount & 31)));
        // ~a & ~b equals ~(a | b), a bitwise NOR. For example, a=0101 and b=0011 give ~0111 in the
        // low bits.
        int left = ~M0BBCEBC.O18C4A84().F82BF415();
        int right = ~shifted.F82BF415();
        M0BBCEBC.JF88D9AC(new OFA1DCBE(left & right));
        short index = N2385DA9.K52DF70F();
        E5349B3B local = M0BBCEBC.NF84C5A4(index);
        M0BBCEBC.JF88D9AC(local.IC8A9FAE());
    }

    private void J78C46BD() {
        byte count = N2385DA9.JD01AEAF();
        // The body runs at least once. Because count is a byte, a count of 0 wraps to 255, so the
        // loop runs 256 times.
        do {
            short index = N2385DA9.KA38A89C();
            E5349B3B local = M0BBCEBC.NF84C5A4(index);
            M0BBCEBC.JF88D9AC(local.IC8A9FAE());
            count--;
        } while (count != 0);
        // The last pushed local is the right operand and is popped first.
        E5349B3B rightOperand = M0BBCEBC.O18C4A84();
        int left = ~M0BBCEBC.O18C4A84().F82BF415();
        int right = ~rightOperand.F82BF415();
        M0BBCEBC.JF88D9AC(new OFA1DCBE(left & right));
        short nextIndex = N2385DA9.KA38A89C();
        M0BBCEBC.JF88D9AC(M0BBCEBC.NF84C5A4(nextIndex).IC8A9FAE());
        short lastIndex = N2385DA9.KA38A89C();
        M0BBCEBC.JF88D9AC(M0BBCEBC.NF84C5A4(lastIndex).IC8A9FAE());
    }

    private void AA0A4D0C() {
        int constant = N2385DA9.N41D4095();
        M0BBCEBC.JF88D9AC(new OFA1DCBE(constant));
        short index = N2385DA9.K52DF70F();
        E5349B3B local = M0BBCEBC.NF84C5A4(index).IC8A9FAE();
        int left = ~M0BBCEBC.O18C4A84().F82BF415();
        int right = ~local.F82BF415();
        M0BBCEBC.JF88D9AC(new OFA1DCBE(left & right));
    }

    private void LE91B038() {
        int raw = N2385DA9.IB08DD05();
        E5349B3B value = new OFA1DCBE(raw);
        int token = N2385DA9.IB08DD05();
        E5349B3B type = new C71F71A5(FB0205AE(token));
        E5349B3B target = new AD9E5D28(type.K510751F(), this);
        target.DE841B2C(value);
    }

    private void F731CB19() {
        byte code = N2385DA9.OA34300B();
        E5349B3B operand = new H49D813E(code);
        E5349B3B type = M0BBCEBC.O18C4A84();
        E5349B3B result = new JFA787A8(type.K510751F(), operand.F82BF415());
        M0BBCEBC.JF88D9AC(result.J2834D8A());
    }

    private void E6B296BF() {
        short index = N2385DA9.O016E88A();
        E5349B3B value = M0BBCEBC.O18C4A84();
        M0BBCEBC.J6218C35(index, value);
    }

    private void C197A29C() {
        E5349B3B rightOperand = M0BBCEBC.O18C4A84();
        // This is the same NOR as the int handlers, applied to 64-bit values.
        long left = ~M0BBCEBC.O18C4A84().P10D33B7();
        long right = ~rightOperand.P10D33B7();
        E5349B3B combined = new D2BD5F04(left & right);
        short index = N2385DA9.F50CED1F();
        M0BBCEBC.J6218C35(index, combined);
        int token = N2385DA9.J2BE441F();
        E5349B3B type = new C71F71A5(FB0205AE(token));
        E5349B3B value = M0BBCEBC.O18C4A84();
        M0BBCEBC.JF88D9AC(value.BE334D95((Type)type.K510751F()));
    }

    private void P62B64B6() {
        M0BBCEBC.O18C4A84();
        M0BBCEBC.O18C4A84();
    }

    private void P499682E() {
        M0BBCEBC.O18C4A84();
    }

    private void M4329F89() {
        E5349B3B rightOperand = M0BBCEBC.O18C4A84();
        int left = ~M0BBCEBC.O18C4A84().F82BF415();
        int right = ~rightOperand.F82BF415();
        M0BBCEBC.JF88D9AC(new OFA1DCBE(left & right));
    }
}
