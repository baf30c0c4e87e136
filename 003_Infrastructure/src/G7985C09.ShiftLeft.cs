public partial class G7985C09
{
    private void I9936404()
    {
        // The popped value is discarded, which drops the top entry before the loads below.
        I71DEC18.H3163D01();
        short slot = J0309DA9.D13A0C12();
        O89AD2BA local = I71DEC18.DE9D2F3D(slot);
        I71DEC18.HC972B21(local.D99D589A());
        local = I71DEC18.DE9D2F3D(-1);
        I71DEC18.HC972B21(local.D99D589A());
        int operand = J0309DA9.F4B98D18();
        I71DEC18.HC972B21(new LDA47AAB(BC3BBC04(operand)));
    }

    private void B71D8F03()
    {
        // The right operand sits on top of the stack, so it must be popped before the left one.
        O89AD2BA right = I71DEC18.H3163D01();
        O89AD2BA left = I71DEC18.H3163D01();
        I71DEC18.HC972B21(F0B73A30.B88C249F(left, right));
    }

    private void H83ECD2C()
    {
        byte count = J0309DA9.F6B2C319();
        // This is a do-while on a byte, so the body always runs at least once. A count of 0 wraps
        // to 255 after the decrement, so it pushes 256 operands, not none.
        do
        {
            int operand = J0309DA9.LBA607BD();
            I71DEC18.HC972B21(new LDA47AAB(BC3BBC04(operand)));
            count--;
        }
        while (count != 0);

        O89AD2BA first = I71DEC18.H3163D01();
        O89AD2BA second = I71DEC18.H3163D01();
        O89AD2BA result = new F43B1A92(first.AEAF2E86(), second);
        I71DEC18.HC972B21(result.KBA61129());
    }

    private void MAAFE593()
    {
        O89AD2BA target = I71DEC18.H3163D01();
        O89AD2BA value = I71DEC18.H3163D01();
        target.PDA1EA38(value);
        short slot = J0309DA9.O53A24A7();
        O89AD2BA local = I71DEC18.DE9D2F3D(slot);
        I71DEC18.HC972B21(local.D99D589A());
        byte initial = 0;
        I71DEC18.HC972B21(new JB1A5A37(initial));
    }

    private void A5032D93()
    {
        // These three pops discard the top three stack entries.
        I71DEC18.H3163D01();
        I71DEC18.H3163D01();
        I71DEC18.H3163D01();
    }

    private void FA9BD501()
    {
        O89AD2BA right = I71DEC18.H3163D01();
        int leftValue = I71DEC18.H3163D01().MA985E96();
        int rightValue = right.MA985E96();
        // The int sum wraps on overflow unless it runs in a checked context.
        I71DEC18.HC972B21(new I9849D3C(leftValue + rightValue));

        short slot = J0309DA9.J996109C();
        O89AD2BA local = I71DEC18.DE9D2F3D(slot);
        I71DEC18.HC972B21(local.D99D589A());

        slot = J0309DA9.J996109C();
        local = I71DEC18.DE9D2F3D(slot);
        I71DEC18.HC972B21(local.D99D589A());
    }

    private void CBB5FF19()
    {
        O89AD2BA right = I71DEC18.H3163D01();
        int leftValue = I71DEC18.H3163D01().MA985E96();
        int rightValue = right.MA985E96();

        int result;
        // Equal and less each produce their own fixed code, and greater produces 0. Callers rely
        // on these exact values.
        if (leftValue == rightValue)
        {
            result = 615751342;
        }
        else if (leftValue < rightValue)
        {
            result = 1335072312;
        }
        else
        {
            result = 0;
        }

        I71DEC18.HC972B21(new I9849D3C(result));
    }

    private void P63A312D()
    {
        short slot = J0309DA9.N5310727();
        O89AD2BA local = I71DEC18.DE9D2F3D(slot);
        O89AD2BA value = local.D99D589A();
        byte amount = J0309DA9.E5809B83();
        O89AD2BA shift = new JB1A5A37(amount);
        int leftValue = value.MA985E96();
        int shiftValue = shift.MA985E96();
        // The shift amount is a byte (0 to 255), but only its low five bits count, so 33 shifts by
        // 1 and 32 shifts by 0. C# masks an int shift count the same way, so the explicit mask
        // only makes that visible.
        I71DEC18.HC972B21(new I9849D3C(leftValue << (shiftValue & 31)));

        slot = J0309DA9.N5310727();
        local = I71DEC18.DE9D2F3D(slot);
        I71DEC18.HC972B21(local.D99D589A());
    }

    private void G20ABCB6()
    {
        O89AD2BA right = I71DEC18.H3163D01();
        // ~a & ~b equals ~(a | b), a NOR. For example, 5 and 3 give ~7, which is -8.
        int leftValue = ~I71DEC18.H3163D01().MA985E96();
        int rightValue = ~right.MA985E96();
        I71DEC18.HC972B21(new I9849D3C(leftValue & rightValue));

        short slot = J0309DA9.A3211539();
        O89AD2BA local = I71DEC18.DE9D2F3D(slot);
        I71DEC18.HC972B21(local.D99D589A());

        slot = J0309DA9.A3211539();
        local = I71DEC18.DE9D2F3D(slot);
        O89AD2BA value = local.D99D589A();
        leftValue = I71DEC18.H3163D01().MA985E96();
        rightValue = value.MA985E96();
        I71DEC18.HC972B21(new I9849D3C(leftValue + rightValue));
    }

    private void B28EE02F()
    {
        byte count = J0309DA9.JBA5BFAC();
        // A count of 0 wraps to 255 after the decrement, so this loads 256 slots, not none.
        do
        {
            short slot = J0309DA9.A3211539();
            O89AD2BA local = I71DEC18.DE9D2F3D(slot);
            I71DEC18.HC972B21(local.D99D589A());
            count--;
        }
        while (count != 0);

        O89AD2BA right = I71DEC18.H3163D01();
        // ~a | ~b equals ~(a & b), so this combines the top two values with NAND.
        int leftValue = ~I71DEC18.H3163D01().MA985E96();
        int rightValue = ~right.MA985E96();
        O89AD2BA combined = new I9849D3C(leftValue | rightValue);

        // ~c & ~(~(a & b)) reduces to ~c & a & b. For example, a=6, b=3, c=0 gives 2.
        leftValue = ~I71DEC18.H3163D01().MA985E96();
        rightValue = ~combined.MA985E96();
        O89AD2BA result = new I9849D3C(leftValue & rightValue);

        short target = J0309DA9.A3211539();
        I71DEC18.J618BC10(target, result);
    }

    private void JA3D8DA0()
    {
        O89AD2BA right = I71DEC18.H3163D01();
        O89AD2BA left = I71DEC18.H3163D01();
        I71DEC18.HC972B21(I9849D3C.N6BA2C39(left, right));
    }

    private void HE98D405()
    {
        short slot = J0309DA9.O53A24A7();
        O89AD2BA local = I71DEC18.DE9D2F3D(slot);
        I71DEC18.HC972B21(local.D99D589A());

        slot = J0309DA9.O53A24A7();
        local = I71DEC18.DE9D2F3D(slot);
        O89AD2BA value = local.D99D589A();
        // This pops the first slot's value pushed above, so the result is the NOR of the two
        // slots.
        int leftValue = ~I71DEC18.H3163D01().MA985E96();
        int rightValue = ~value.MA985E96();
        I71DEC18.HC972B21(new I9849D3C(leftValue & rightValue));
    }
}
