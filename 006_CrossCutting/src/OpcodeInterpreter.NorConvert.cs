using System;

public partial class OpcodeInterpreter {
    private void C6291AB7() {
        E5349B3B target = _frame.Pop();
        E5349B3B value = _frame.Pop();
        E5349B3B converted = value.BE334D95((Type)target.K510751F());
        // The converted value is stored in slot 0 before the next pop, so that pop sees the stack
        // without target and value.
        _frame.SetLocal(0, converted);
        _frame.Pop();
        short index = _reader.ReadShort1();
        E5349B3B local = _frame.GetLocal(index);
        _frame.Push(local.IC8A9FAE());
    }

    private void C29823B3() {
        _frame.Pop();
        _frame.Pop();
    }

    private void O6AA3506() {
        int token = _reader.ReadInt2();
        E5349B3B type = new C71F71A5(ResolveToken(token));
        E5349B3B value = _frame.Pop();
        _frame.Push(value.BE334D95((Type)type.K510751F()));
    }

    private void P5BCCFA1() {
        // The divisor is on top of the stack, so it is popped before the dividend. Swapping these
        // pops would invert the quotient.
        E5349B3B divisor = _frame.Pop();
        double dividendValue = _frame.Pop().A6A50E1E();
        double divisorValue = divisor.A6A50E1E();
        // This is double division, so a zero divisor gives infinity or NaN rather than an
        // exception.
        _frame.Push(new AB0C0D93(dividendValue / divisorValue));
    }

    private void F13D568C() {
        double value = _frame.Pop().A6A50E1E();
        // NaN fails both comparisons, so it is flagged out of range. The bounds sit at the edge of
        // the long range as doubles, so only values whose cast to long fits stay unflagged.
        bool outOfRange = !(value > -9.223372036854778e+18) || !(value < 9.223372036854776e+18);
        _frame.Push(new M52B79AB(new D2BD5F04((long)value), outOfRange ? 262605474 : 0));
    }

    private void C717421D() {
        E5349B3B shiftOperand = _frame.Pop();
        // The value is read as uint, so the right shift fills with zeros. For example, 0x80000000
        // >> 4 gives 0x08000000, not a sign-filled value.
        uint shiftedValue = _frame.Pop().G20FC002();
        int shiftCount = shiftOperand.F82BF415();
        // Only the low five bits of the count are used, so a count of 33 shifts by 1.
        E5349B3B shifted = new OFA1DCBE((int)(shiftedValue >> (shiftCount & 31)));
        // ~a & ~b equals ~(a | b), a bitwise NOR. For example, a=0101 and b=0011 give ~0111 in the
        // low bits.
        int left = ~_frame.Pop().F82BF415();
        int right = ~shifted.F82BF415();
        _frame.Push(new OFA1DCBE(left & right));
        short index = _reader.ReadShort4();
        E5349B3B local = _frame.GetLocal(index);
        _frame.Push(local.IC8A9FAE());
    }

    private void J78C46BD() {
        byte count = _reader.ReadByte4();
        // The body runs at least once. Because count is a byte, a count of 0 wraps to 255, so the
        // loop runs 256 times.
        do {
            short index = _reader.ReadShort6();
            E5349B3B local = _frame.GetLocal(index);
            _frame.Push(local.IC8A9FAE());
            count--;
        } while (count != 0);
        // The last pushed local is the right operand and is popped first.
        E5349B3B rightOperand = _frame.Pop();
        int left = ~_frame.Pop().F82BF415();
        int right = ~rightOperand.F82BF415();
        _frame.Push(new OFA1DCBE(left & right));
        short nextIndex = _reader.ReadShort6();
        _frame.Push(_frame.GetLocal(nextIndex).IC8A9FAE());
        short lastIndex = _reader.ReadShort6();
        _frame.Push(_frame.GetLocal(lastIndex).IC8A9FAE());
    }

    private void AA0A4D0C() {
        int constant = _reader.ReadInt8();
        _frame.Push(new OFA1DCBE(constant));
        short index = _reader.ReadShort4();
        E5349B3B local = _frame.GetLocal(index).IC8A9FAE();
        int left = ~_frame.Pop().F82BF415();
        int right = ~local.F82BF415();
        _frame.Push(new OFA1DCBE(left & right));
    }

    private void LE91B038() {
        int raw = _reader.ReadInt5();
        E5349B3B value = new OFA1DCBE(raw);
        int token = _reader.ReadInt5();
        E5349B3B type = new C71F71A5(ResolveToken(token));
        E5349B3B target = new AD9E5D28(type.K510751F(), this);
        target.DE841B2C(value);
    }

    private void F731CB19() {
        byte code = _reader.ReadByte9();
        E5349B3B operand = new H49D813E(code);
        E5349B3B type = _frame.Pop();
        E5349B3B result = new JFA787A8(type.K510751F(), operand.F82BF415());
        _frame.Push(result.J2834D8A());
    }

    private void E6B296BF() {
        short index = _reader.ReadShort8();
        E5349B3B value = _frame.Pop();
        _frame.SetLocal(index, value);
    }

    private void C197A29C() {
        E5349B3B rightOperand = _frame.Pop();
        // This is the same NOR as the int handlers, applied to 64-bit values.
        long left = ~_frame.Pop().P10D33B7();
        long right = ~rightOperand.P10D33B7();
        E5349B3B combined = new D2BD5F04(left & right);
        short index = _reader.ReadShort3();
        _frame.SetLocal(index, combined);
        int token = _reader.ReadInt6();
        E5349B3B type = new C71F71A5(ResolveToken(token));
        E5349B3B value = _frame.Pop();
        _frame.Push(value.BE334D95((Type)type.K510751F()));
    }

    private void P62B64B6() {
        _frame.Pop();
        _frame.Pop();
    }

    private void P499682E() {
        _frame.Pop();
    }

    private void M4329F89() {
        E5349B3B rightOperand = _frame.Pop();
        int left = ~_frame.Pop().F82BF415();
        int right = ~rightOperand.F82BF415();
        _frame.Push(new OFA1DCBE(left & right));
    }
}
