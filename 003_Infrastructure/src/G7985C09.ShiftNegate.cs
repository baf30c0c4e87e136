using System;

public partial class G7985C09
{
    /// <summary>
    /// Pops the shift count first, then the value, so the count is the operand that was pushed
    /// last.
    /// </summary>
    private void ShiftRightUnsignedThenLoadLocal()
    {
        O89AD2BA shiftOperand = I71DEC18.H3163D01();
        uint value = I71DEC18.H3163D01().P485E430();
        int shift = shiftOperand.MA985E96();
        // Only the low five bits of the count are used, so a count of 33 shifts by 1; the shift is
        // done on the unsigned value, so zeros fill from the left.
        I71DEC18.HC972B21(new I9849D3C((int)(value >> (shift & 31))));
        short localIndex = J0309DA9.FA13E128();
        O89AD2BA local = I71DEC18.DE9D2F3D(localIndex);
        I71DEC18.HC972B21(local.D99D589A());
    }


    private void StoreLocalThenPushByte()
    {
        short localIndex = J0309DA9.J996109C();
        O89AD2BA value = I71DEC18.H3163D01();
        I71DEC18.J618BC10(localIndex, value);
        byte operand = J0309DA9.K235E1A8();
        I71DEC18.HC972B21(new JB1A5A37(operand));
    }


    private void PushTokenReference()
    {
        int token = J0309DA9.D5AA75B6();
        O89AD2BA resolved = new LDA47AAB(BC3BBC04(token));
        I71DEC18.HC972B21(new CA30F9A2(resolved.AEAF2E86(), this));
    }


    private void ShiftAddNandThenLoadReserved()
    {
        O89AD2BA shiftOperand = I71DEC18.H3163D01();
        uint value = I71DEC18.H3163D01().P485E430();
        int shift = shiftOperand.MA985E96();
        O89AD2BA shifted = new I9849D3C((int)(value >> (shift & 31)));
        int left = I71DEC18.H3163D01().MA985E96();
        int right = shifted.MA985E96();
        O89AD2BA sum = new I9849D3C(left + right);
        byte operand = J0309DA9.JBA5BFAC();
        O89AD2BA operandValue = new JB1A5A37(operand);
        // Pushes the NAND of the sum and the byte operand: ~a | ~b equals ~(a & b).
        I71DEC18.HC972B21(new I9849D3C(~sum.MA985E96() | ~operandValue.MA985E96()));
        // Index -1 is passed straight to the local lookup rather than being read from the
        // instruction stream.
        short reservedIndex = -1;
        O89AD2BA reserved = I71DEC18.DE9D2F3D(reservedIndex);
        I71DEC18.HC972B21(reserved.D99D589A());
    }


    private void CombineTopValues64()
    {
        // The right operand is on top of the stack, so it is popped before the left.
        O89AD2BA right = I71DEC18.H3163D01();
        O89AD2BA left = I71DEC18.H3163D01();
        I71DEC18.HC972B21(F0B73A30.K83D1B87(left, right));
    }


    private void LoadReservedThenStoreToken()
    {
        short reservedIndex = -1;
        O89AD2BA reserved = I71DEC18.DE9D2F3D(reservedIndex);
        I71DEC18.HC972B21(reserved.D99D589A());
        int token = J0309DA9.I312ED16();
        O89AD2BA resolved = new LDA47AAB(BC3BBC04(token));
        short localIndex = J0309DA9.J996109C();
        I71DEC18.J618BC10(localIndex, resolved);
    }


    private void ConvertAndStoreThenPushByte()
    {
        int token = J0309DA9.I312ED16();
        O89AD2BA typeReference = new LDA47AAB(BC3BBC04(token));
        O89AD2BA value = I71DEC18.H3163D01();
        // The token is resolved to a Type before the value is popped, so the conversion target is
        // fixed by the instruction rather than by the stack.
        O89AD2BA converted = value.M8B970B7((Type)typeReference.AEAF2E86());
        short localIndex = J0309DA9.J996109C();
        I71DEC18.J618BC10(localIndex, converted);
        byte operand = J0309DA9.K235E1A8();
        I71DEC18.HC972B21(new JB1A5A37(operand));
    }


    private void Negate()
    {
        O89AD2BA value = I71DEC18.H3163D01();
        I71DEC18.HC972B21(new A592E986(-value.B7AED394()));
    }


    private void CompareInt64()
    {
        O89AD2BA rightOperand = I71DEC18.H3163D01();
        long left = I71DEC18.H3163D01().O719F19A();
        long right = rightOperand.O719F19A();
        int result;
        // The three results are fixed constants rather than -1, 0 and 1, so a consumer has to
        // compare against these exact values.
        if (left == right)
        {
            result = -2076350807;
        }
        else if (left > right)
        {
            result = 0;
        }
        else
        {
            result = -410149327;
        }
        I71DEC18.HC972B21(new I9849D3C(result));
    }


    private void LoadElementThenPushToken()
    {
        short localIndex = J0309DA9.N2A20481();
        O89AD2BA local = I71DEC18.DE9D2F3D(localIndex);
        // The element is read from a copy of the local, not from the stored local itself.
        O89AD2BA copy = local.D99D589A();
        byte operand = J0309DA9.DC17AF05();
        O89AD2BA index = new JB1A5A37(operand);
        // The byte operand is widened to an int index, so the index range is 0 to 255.
        O89AD2BA element = new K998B337(copy.AEAF2E86(), index.MA985E96());
        I71DEC18.HC972B21(element.KBA61129());
        int token = J0309DA9.M6293D80();
        I71DEC18.HC972B21(new LDA47AAB(BC3BBC04(token)));
    }


    private void StoreLocal()
    {
        short localIndex = J0309DA9.O53A24A7();
        O89AD2BA value = I71DEC18.H3163D01();
        I71DEC18.J618BC10(localIndex, value);
    }
}
