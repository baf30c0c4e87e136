using System;

public partial class G7985C09
{
    /// <summary>
    /// Pops a value and stores it into the popped target, then pushes a type-token reference, a
    /// copy of a local and a second type-token reference, in that order.
    /// </summary>
    private void M7BADD9B()
    {
        O89AD2BA target = I71DEC18.H3163D01();
        O89AD2BA value = I71DEC18.H3163D01();
        target.PDA1EA38(value);
        int token = J0309DA9.F4B98D18();
        I71DEC18.HC972B21(new LDA47AAB(BC3BBC04(token)));
        short index = J0309DA9.D13A0C12();
        value = I71DEC18.DE9D2F3D(index);
        I71DEC18.HC972B21(value.D99D589A());
        token = J0309DA9.F4B98D18();
        I71DEC18.HC972B21(new LDA47AAB(BC3BBC04(token)));
    }

    private void D5AE648E()
    {
        // The right operand is on top, so it is popped first. Swapping these two pops would
        // reverse the operand order for non-commutative combiners.
        O89AD2BA right = I71DEC18.H3163D01();
        O89AD2BA left = I71DEC18.H3163D01();
        I71DEC18.HC972B21(I9849D3C.BD931FBF(left, right));
    }

    private void D720A209()
    {
        O89AD2BA first = I71DEC18.H3163D01();
        int second = I71DEC18.H3163D01().MA985E96();
        int firstValue = first.MA985E96();
        // Both additions are unchecked int arithmetic, so an overflowing sum wraps instead of
        // throwing. This pushes third + second + first.
        O89AD2BA sum = new I9849D3C(second + firstValue);
        int third = I71DEC18.H3163D01().MA985E96();
        int sumValue = sum.MA985E96();
        I71DEC18.HC972B21(new I9849D3C(third + sumValue));
    }

    private void M92F7FBD()
    {
        O89AD2BA value = I71DEC18.H3163D01();
        I71DEC18.HC972B21(value.KBA61129());
        byte operand = J0309DA9.HA01CA26();
        I71DEC18.HC972B21(new JB1A5A37(operand));
    }

    private void HEBE7E0F()
    {
        int token = J0309DA9.I312ED16();
        O89AD2BA typeRef = new LDA47AAB(BC3BBC04(token));
        O89AD2BA value = I71DEC18.H3163D01();
        I71DEC18.HC972B21(value.M8B970B7((Type)typeRef.AEAF2E86()));
        byte operand = J0309DA9.K235E1A8();
        I71DEC18.HC972B21(new JB1A5A37(operand));
    }

    private void PF3F489F()
    {
        O89AD2BA source = I71DEC18.H3163D01();
        // The wrapper is built over the first popped value. It then receives the next popped
        // value, so the second value is assigned through the first one.
        O89AD2BA wrapper = new CA30F9A2(source.AEAF2E86(), this);
        source = I71DEC18.H3163D01();
        wrapper.PDA1EA38(source);
    }

    private void M3BAF69A()
    {
        short index = J0309DA9.N2A20481();
        O89AD2BA local = I71DEC18.DE9D2F3D(index);
        O89AD2BA copy = local.D99D589A();
        // Since ~a & ~b equals ~(a | b), this pushes the bitwise NOR of the popped value and the
        // local's copy as a long. For a=5, b=3: ~(5|3) = ~7 = -8.
        long left = ~I71DEC18.H3163D01().O719F19A();
        long right = ~copy.O719F19A();
        I71DEC18.HC972B21(new F0B73A30(left & right));
        index = J0309DA9.N2A20481();
        local = I71DEC18.DE9D2F3D(index);
        I71DEC18.HC972B21(local.D99D589A());
    }

    private void F4BDB629()
    {
        int token = J0309DA9.I312ED16();
        I71DEC18.HC972B21(new I9849D3C(token));
        token = J0309DA9.I312ED16();
        O89AD2BA typeRef = new LDA47AAB(BC3BBC04(token));
        I71DEC18.HC972B21(new CA30F9A2(typeRef.AEAF2E86(), this));
    }

    private void ID139D84()
    {
        short operand = J0309DA9.N5310727();
        // The short operand is reinterpreted as unsigned, so -1 becomes 65535.
        I71DEC18.HC972B21(new LF3152AD((ushort)operand));
    }

    private void EA1CB684()
    {
        O89AD2BA first = I71DEC18.H3163D01();
        // The complement-and-AND of the two popped ints yields ~(first | second), a NOR. For 5 and
        // 3 it gives -8.
        int second = ~I71DEC18.H3163D01().MA985E96();
        int firstValue = ~first.MA985E96();
        O89AD2BA combined = new I9849D3C(second & firstValue);
        byte operand = J0309DA9.E5809B83();
        O89AD2BA shift = new JB1A5A37(operand);
        // The NOR result is shifted as unsigned, so zeros fill from the left. Masking the count
        // with 31 keeps it in 0..31, so a count of 33 shifts by 1.
        uint bits = combined.P485E430();
        int count = shift.MA985E96();
        I71DEC18.HC972B21(new I9849D3C((int)(bits >> (count & 31))));
        operand = J0309DA9.E5809B83();
        // The second operand byte is reinterpreted as signed, so 0xFF pushes -1.
        I71DEC18.HC972B21(new M0A4F1A8((sbyte)operand));
    }

    private void P68A75B9()
    {
        short index = J0309DA9.D13A0C12();
        O89AD2BA local = I71DEC18.DE9D2F3D(index);
        O89AD2BA copy = local.D99D589A();
        byte operand = J0309DA9.JBA08A35();
        O89AD2BA operandValue = new JB1A5A37(operand);
        I71DEC18.HC972B21(new K998B337(copy.AEAF2E86(), operandValue.MA985E96()));
    }

    private void H21B4126()
    {
        short index = J0309DA9.FA13E128();
        O89AD2BA value = I71DEC18.H3163D01();
        // The popped value is stored into a local before two locals are pushed. If the same slot
        // is read back, it yields the stored value.
        I71DEC18.J618BC10(index, value);
        index = J0309DA9.FA13E128();
        value = I71DEC18.DE9D2F3D(index);
        I71DEC18.HC972B21(value.D99D589A());
        index = J0309DA9.FA13E128();
        value = I71DEC18.DE9D2F3D(index);
        I71DEC18.HC972B21(value.D99D589A());
    }

    private void M99C4726()
    {
        O89AD2BA first = I71DEC18.H3163D01();
        int second = ~I71DEC18.H3163D01().MA985E96();
        int firstValue = ~first.MA985E96();
        I71DEC18.HC972B21(new I9849D3C(second & firstValue));
        short index = J0309DA9.DE041E39();
        O89AD2BA local = I71DEC18.DE9D2F3D(index);
        I71DEC18.HC972B21(local.D99D589A());
        index = J0309DA9.DE041E39();
        local = I71DEC18.DE9D2F3D(index);
        I71DEC18.HC972B21(local.D99D589A());
    }

    private void DE8C928F()
    {
        O89AD2BA source = I71DEC18.H3163D01();
        O89AD2BA wrapper = new CA30F9A2(source.AEAF2E86(), this);
        source = I71DEC18.H3163D01();
        wrapper.PDA1EA38(source);
        byte operand = J0309DA9.J53BD192();
        O89AD2BA operandValue = new JB1A5A37(operand);
        int token = J0309DA9.G9AA5891();
        O89AD2BA typeRef = new LDA47AAB(BC3BBC04(token));
        I71DEC18.HC972B21(operandValue.M8B970B7((Type)typeRef.AEAF2E86()));
    }

    private void O63F3F2A()
    {
        int constant = J0309DA9.PE919CAD();
        I71DEC18.HC972B21(new I9849D3C(constant));
        // Local slot -3 is fixed in code rather than read from the stream, and it is pushed before
        // the slot named by the operand.
        O89AD2BA local = I71DEC18.DE9D2F3D((short)-3);
        I71DEC18.HC972B21(local.D99D589A());
        short index = J0309DA9.FA13E128();
        local = I71DEC18.DE9D2F3D(index);
        I71DEC18.HC972B21(local.D99D589A());
    }

    private void ND29D328()
    {
        O89AD2BA right = I71DEC18.H3163D01();
        O89AD2BA left = I71DEC18.H3163D01();
        I71DEC18.HC972B21(I9849D3C.AA803CB1(left, right));
    }
}
