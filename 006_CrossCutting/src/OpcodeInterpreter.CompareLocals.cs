public partial class OpcodeInterpreter
{
    private void ExecuteShiftLeftInt64StoreAndLoadLocal()
    {
        E5349B3B first = M0BBCEBC.O18C4A84();
        int secondInverted = ~M0BBCEBC.O18C4A84().F82BF415();
        int firstInverted = ~first.F82BF415();
        // De Morgan: ~a & ~b equals ~(a | b), so the shift count is the NOR of the two popped
        // values.
        E5349B3B shiftMask = new OFA1DCBE(secondInverted & firstInverted);
        long value = M0BBCEBC.O18C4A84().P10D33B7();
        int shift = shiftMask.F82BF415();
        // Only the low six bits of the shift count are used, so a count of 64 shifts by 0 and 65
        // shifts by 1.
        E5349B3B result = new D2BD5F04(value << (shift & 63));
        // The shifted result goes into slot 8 before slot 4 is pushed; swapping these steps would
        // change nothing only if slots 4 and 8 were distinct.
        M0BBCEBC.J6218C35(8, result);
        M0BBCEBC.JF88D9AC(M0BBCEBC.NF84C5A4(4).IC8A9FAE());
    }

    private void ExecuteCompareUInt32First()
    {
        E5349B3B right = M0BBCEBC.O18C4A84();
        // The left operand sits below the right one, so the right value is popped first.
        uint left = M0BBCEBC.O18C4A84().G20FC002();
        uint rightValue = right.G20FC002();
        int result = 0;
        // Unordered results are three arbitrary constants per handler, so callers must decode with
        // the matching set; greater-than always yields 0.
        if (left == rightValue)
        {
            result = 1788194;
        }
        else if (left < rightValue)
        {
            result = -1333171435;
        }
        M0BBCEBC.JF88D9AC(new OFA1DCBE(result));
    }

    private void ExecuteCompareUInt32Second()
    {
        E5349B3B right = M0BBCEBC.O18C4A84();
        uint left = M0BBCEBC.O18C4A84().G20FC002();
        uint rightValue = right.G20FC002();
        int result = 0;
        if (left == rightValue)
        {
            result = 1258646181;
        }
        else if (left < rightValue)
        {
            result = 436556294;
        }
        M0BBCEBC.JF88D9AC(new OFA1DCBE(result));
    }

    private void ExecutePushInt16()
    {
        short value = N2385DA9.K52DF70F();
        M0BBCEBC.JF88D9AC(new BB3B6B92(value));
    }

    private void ExecutePushByteSkipInt32()
    {
        byte value = N2385DA9.OEA8B032();
        M0BBCEBC.JF88D9AC(new H49D813E(value));
        // The skipped four-byte operand must still be consumed so the next instruction starts at
        // the right offset.
        N2385DA9.H2216096();
    }

    private void ExecuteBinaryOperation()
    {
        E5349B3B right = M0BBCEBC.O18C4A84();
        E5349B3B left = M0BBCEBC.O18C4A84();
        M0BBCEBC.JF88D9AC(OFA1DCBE.H7121819(left, right));
    }

    private void ExecuteLoadLocalPushInt32LoadLocal()
    {
        short firstIndex = N2385DA9.KA38A89C();
        M0BBCEBC.JF88D9AC(M0BBCEBC.NF84C5A4(firstIndex).IC8A9FAE());
        int constant = N2385DA9.IB08DD05();
        M0BBCEBC.JF88D9AC(new OFA1DCBE(constant));
        short secondIndex = N2385DA9.KA38A89C();
        M0BBCEBC.JF88D9AC(M0BBCEBC.NF84C5A4(secondIndex).IC8A9FAE());
    }

    private void ExecuteLoadLocal()
    {
        short index = N2385DA9.C78CB584();
        E5349B3B local = M0BBCEBC.NF84C5A4(index);
        M0BBCEBC.JF88D9AC(local.IC8A9FAE());
    }

    private void ExecuteLocalNandAdd()
    {
        E5349B3B local = M0BBCEBC.NF84C5A4(-1).IC8A9FAE();
        int topInverted = ~M0BBCEBC.O18C4A84().F82BF415();
        int localInverted = ~local.F82BF415();
        // ~a | ~b equals ~(a & b), a NAND of the top value and the last local slot.
        E5349B3B nand = new OFA1DCBE(topInverted | localInverted);
        int second = M0BBCEBC.O18C4A84().F82BF415();
        int nandValue = nand.F82BF415();
        // The sum wraps on overflow, as C# integer addition is unchecked by default.
        M0BBCEBC.JF88D9AC(new OFA1DCBE(second + nandValue));
    }

    private void ExecuteStoreLocalLoadThreeLocals()
    {
        short index = N2385DA9.KA38A89C();
        E5349B3B value = M0BBCEBC.O18C4A84();
        M0BBCEBC.J6218C35(index, value);
        // Exactly three local indices follow the store index in the instruction stream, each
        // pushed in read order.
        for (int count = 0; count < 3; count++)
        {
            index = N2385DA9.KA38A89C();
            value = M0BBCEBC.NF84C5A4(index);
            M0BBCEBC.JF88D9AC(value.IC8A9FAE());
        }
    }

    private void ExecuteConvertWithByteOperand()
    {
        byte operand = N2385DA9.K9A37F20();
        E5349B3B operandValue = new H49D813E(operand);
        E5349B3B value = M0BBCEBC.O18C4A84();
        E5349B3B result = new JFA787A8(value.K510751F(), operandValue.F82BF415());
        M0BBCEBC.JF88D9AC(result.J2834D8A());
    }

    private void ExecuteCompareSingle()
    {
        E5349B3B right = M0BBCEBC.O18C4A84();
        float left = M0BBCEBC.O18C4A84().G38A3C97();
        float rightValue = right.G38A3C97();
        int result = 0;
        // A NaN operand fails both tests and yields 0, the same code as greater-than.
        if (left == rightValue)
        {
            result = -692479324;
        }
        else if (left < rightValue)
        {
            result = 19233169;
        }
        M0BBCEBC.JF88D9AC(new OFA1DCBE(result));
    }

    private void ExecuteLocalNandSequence()
    {
        short index = N2385DA9.B80EA508();
        E5349B3B local = M0BBCEBC.NF84C5A4(index).IC8A9FAE();
        int topInverted = ~M0BBCEBC.O18C4A84().F82BF415();
        int localInverted = ~local.F82BF415();
        // The NAND result stays on the stack and becomes the top operand for the second NAND
        // below.
        M0BBCEBC.JF88D9AC(new OFA1DCBE(topInverted | localInverted));

        index = N2385DA9.B80EA508();
        M0BBCEBC.JF88D9AC(M0BBCEBC.NF84C5A4(index).IC8A9FAE());

        index = N2385DA9.B80EA508();
        local = M0BBCEBC.NF84C5A4(index).IC8A9FAE();
        topInverted = ~M0BBCEBC.O18C4A84().F82BF415();
        localInverted = ~local.F82BF415();
        M0BBCEBC.JF88D9AC(new OFA1DCBE(topInverted | localInverted));
    }
}
