using System;

public partial class G7985C09
{
    private void J880513C()
    {
        O89AD2BA typeValue = I71DEC18.H3163D01();
        // The type was pushed after the value, so it comes off the stack first.
        O89AD2BA value = I71DEC18.H3163D01();
        I71DEC18.HC972B21(value.M8B970B7((Type)typeValue.AEAF2E86()));
        short index = J0309DA9.N5310727();
        O89AD2BA local = I71DEC18.DE9D2F3D(index);
        I71DEC18.HC972B21(local.D99D589A());
        index = J0309DA9.N5310727();
        local = I71DEC18.DE9D2F3D(index);
        I71DEC18.HC972B21(local.D99D589A());
    }

    private void E4BD40BF()
    {
        int operand = J0309DA9.D5AA75B6();
        O89AD2BA argument = new I9849D3C(operand);
        operand = J0309DA9.D5AA75B6();
        O89AD2BA text = new LDA47AAB(BC3BBC04(operand));
        O89AD2BA target = new CA30F9A2(text.AEAF2E86(), this);
        target.PDA1EA38(argument);
    }

    private void FF9FDC92()
    {
        int token = J0309DA9.LBA607BD();
        I71DEC18.HC972B21(new LDA47AAB(BC3BBC04(token)));
        byte value = J0309DA9.F6B2C319();
        I71DEC18.HC972B21(new JB1A5A37(value));
    }

    private void A6055097()
    {
        short index = J0309DA9.K6BD7219();
        O89AD2BA local = I71DEC18.DE9D2F3D(index);
        O89AD2BA copy = local.D99D589A();
        index = J0309DA9.K6BD7219();
        I71DEC18.J618BC10(index, copy);
        // The operand is read even though the built value is discarded, so the stream stays
        // aligned on the next instruction.
        int number = J0309DA9.D5AA75B6();
        new I9849D3C(number);
    }

    private void EF2BF427()
    {
        O89AD2BA source = I71DEC18.H3163D01();
        O89AD2BA target = I71DEC18.H3163D01();
        O89AD2BA combined = new F43B1A92(source.AEAF2E86(), target);
        I71DEC18.HC972B21(combined.KBA61129());
    }

    private void BC248D82()
    {
        // The right operand is popped first because it was pushed last; swapping these breaks
        // non-commutative operations.
        O89AD2BA right = I71DEC18.H3163D01();
        O89AD2BA left = I71DEC18.H3163D01();
        I71DEC18.HC972B21(NC26A32D.K6BE9DB4(left, right));
    }

    private void A49FEBA0()
    {
        // The popped value is dropped; only the stack depth changes.
        I71DEC18.H3163D01();
        byte value = J0309DA9.K235E1A8();
        I71DEC18.HC972B21(new JB1A5A37(value));
        int number = J0309DA9.I312ED16();
        I71DEC18.HC972B21(new I9849D3C(number));
    }

    private void M93C3BB6()
    {
        O89AD2BA right = I71DEC18.H3163D01();
        // ~a & ~b is NOR by De Morgan, so the result is ~(left | right); 0b1100 and 0b1010 give
        // ~0b1110. The right operand was pushed last, so it is popped first.
        long left = ~I71DEC18.H3163D01().O719F19A();
        long rightInverted = ~right.O719F19A();
        O89AD2BA result = new F0B73A30(rightInverted & left);
        short index = J0309DA9.K6BD7219();
        I71DEC18.J618BC10(index, result);
    }

    private void F00B610B()
    {
        byte value = J0309DA9.L80C661A();
        O89AD2BA constant = new JB1A5A37(value);
        // ~a | ~b is NAND by De Morgan, ~(top & constant); 0b1100 and 0b1010 give ~0b1000.
        int left = ~I71DEC18.H3163D01().MA985E96();
        int right = ~constant.MA985E96();
        I71DEC18.HC972B21(new I9849D3C(left | right));
        short index = J0309DA9.FA13E128();
        O89AD2BA local = I71DEC18.DE9D2F3D(index);
        O89AD2BA copy = local.D99D589A();
        // ~a & ~b here is NOR, ~(top | local copy).
        left = ~I71DEC18.H3163D01().MA985E96();
        right = ~copy.MA985E96();
        I71DEC18.HC972B21(new I9849D3C(left & right));
        int token = J0309DA9.PE919CAD();
        I71DEC18.HC972B21(new LDA47AAB(BC3BBC04(token)));
    }

    private void O812F483()
    {
        long value = J0309DA9.F69BE8A8();
        I71DEC18.HC972B21(new F0B73A30(value));
    }

    private void B29EC195()
    {
        byte initial = 0;
        I71DEC18.HC972B21(new JB1A5A37(initial));
        byte count = J0309DA9.J53BD192();
        // The body runs before the test, so a count of 0 wraps the byte to 255 and the loop runs
        // 256 times, not zero.
        do
        {
            short index = J0309DA9.DE041E39();
            O89AD2BA local = I71DEC18.DE9D2F3D(index);
            I71DEC18.HC972B21(local.D99D589A());
            count--;
        }
        while (count != 0);
        O89AD2BA right = I71DEC18.H3163D01();
        // The NOR covers only the last two pushed values; the rest stay below on the stack.
        int left = ~I71DEC18.H3163D01().MA985E96();
        int rightInverted = ~right.MA985E96();
        I71DEC18.HC972B21(new I9849D3C(left & rightInverted));
        O89AD2BA reserved = I71DEC18.DE9D2F3D(-2);
        I71DEC18.HC972B21(reserved.D99D589A());
    }
}
