using System;

public partial class G7985C09
{
    private void E7B456B5()
    {
        O89AD2BA targetType = I71DEC18.H3163D01();
        O89AD2BA value = I71DEC18.H3163D01();
        O89AD2BA converted = value.M8B970B7((Type)targetType.AEAF2E86());
        short resultIndex = J0309DA9.ED13AC95();
        I71DEC18.J618BC10(resultIndex, converted);
        // The stack holds one more entry, which is discarded here before the success flag is
        // stored.
        I71DEC18.H3163D01();
        byte successFlag = 1;
        O89AD2BA success = new JB1A5A37(successFlag);
        short successIndex = J0309DA9.ED13AC95();
        I71DEC18.J618BC10(successIndex, success);
    }

    private void F5287783()
    {
        byte operand = J0309DA9.BB28712E();
        O89AD2BA operandValue = new JB1A5A37(operand);
        int baseValue = I71DEC18.H3163D01().MA985E96();
        int offset = operandValue.MA985E96();
        // The offset comes from a single unsigned byte operand, so it is always between 0 and 255.
        O89AD2BA sum = new I9849D3C(baseValue + offset);
        O89AD2BA target = I71DEC18.H3163D01();
        O89AD2BA reference = new K998B337(target.AEAF2E86(), sum.MA985E96());
        I71DEC18.HC972B21(reference.KBA61129());
    }

    private void DBB20A32()
    {
        // The right operand is popped first because it was pushed last; swapping the pops would
        // invert the less-than result.
        O89AD2BA right = I71DEC18.H3163D01();
        O89AD2BA left = I71DEC18.H3163D01();
        long leftValue;
        long rightValue;
        // Signed comparison reads operands at 32-bit width when FB90AB9B is 4, otherwise at 64-bit
        // width, so the same handler serves both pointer sizes.
        if (O89AD2BA.FB90AB9B == 4)
        {
            leftValue = left.MA985E96();
            rightValue = right.MA985E96();
        }
        else
        {
            leftValue = left.O719F19A();
            rightValue = right.O719F19A();
        }

        // Flags stay 0 when the left value is greater, so greater, equal and less each yield a
        // distinct encoded value.
        int flags = 0;
        if (leftValue == rightValue)
        {
            flags = 1696321025;
        }
        else if (leftValue < rightValue)
        {
            flags = 925336362;
        }

        I71DEC18.HC972B21(new I9849D3C(flags));
    }

    private void FB8E0D81()
    {
        short storeIndex = J0309DA9.A3211539();
        O89AD2BA value = I71DEC18.H3163D01();
        I71DEC18.J618BC10(storeIndex, value);
        int token = J0309DA9.PB3F1F16();
        O89AD2BA resolved = new LDA47AAB(BC3BBC04(token));
        short tokenIndex = J0309DA9.A3211539();
        I71DEC18.J618BC10(tokenIndex, resolved);
        short loadIndex = J0309DA9.A3211539();
        O89AD2BA loaded = I71DEC18.DE9D2F3D(loadIndex);
        // A copy of the local is pushed, so later stack changes leave the stored slot untouched.
        I71DEC18.HC972B21(loaded.D99D589A());
    }

    private void OB9F3D99()
    {
        short index = J0309DA9.N5310727();
        O89AD2BA local = I71DEC18.DE9D2F3D(index);
        O89AD2BA copy = local.D99D589A();
        int top = I71DEC18.H3163D01().MA985E96();
        int added = copy.MA985E96();
        I71DEC18.HC972B21(new I9849D3C(top + added));
    }

    private void DF19BA24()
    {
        O89AD2BA right = I71DEC18.H3163D01();
        // Inverting both operands and OR-ing them gives ~(left & right) by De Morgan, e.g. 6 and 3
        // give ~2, which is -3.
        int leftInverted = ~I71DEC18.H3163D01().MA985E96();
        int rightInverted = ~right.MA985E96();
        O89AD2BA result = new I9849D3C(leftInverted | rightInverted);
        short resultIndex = -2;
        I71DEC18.J618BC10(resultIndex, result);
        I71DEC18.H3163D01();
        int firstToken = J0309DA9.M6293D80();
        I71DEC18.HC972B21(new LDA47AAB(BC3BBC04(firstToken)));
        int secondToken = J0309DA9.M6293D80();
        I71DEC18.HC972B21(new LDA47AAB(BC3BBC04(secondToken)));
    }

    private void KF3A77BB()
    {
        short index = J0309DA9.O53A24A7();
        O89AD2BA value = I71DEC18.H3163D01();
        I71DEC18.J618BC10(index, value);
        I71DEC18.H3163D01();
    }

    private void G19CBF1A()
    {
        O89AD2BA right = I71DEC18.H3163D01();
        // Unsigned comparison: as ulong, a value of -1 counts as the largest possible number, not
        // less than zero.
        ulong leftValue = I71DEC18.H3163D01().M80ADF0D();
        ulong rightValue = right.M80ADF0D();
        int flags = 0;
        if (leftValue == rightValue)
        {
            flags = -820683893;
        }
        else if (leftValue < rightValue)
        {
            flags = -686759653;
        }

        I71DEC18.HC972B21(new I9849D3C(flags));
    }

    private void LCB21CBF()
    {
        short value = J0309DA9.D13A0C12();
        I71DEC18.HC972B21(new A0858C26(value));
    }
}
