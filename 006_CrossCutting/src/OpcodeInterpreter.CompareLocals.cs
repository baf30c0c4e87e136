public partial class OpcodeInterpreter
{
    private void ExecuteShiftLeftInt64StoreAndLoadLocal()
    {
        E5349B3B first = _frame.Pop();
        int secondInverted = ~_frame.Pop().F82BF415();
        int firstInverted = ~first.F82BF415();
        // De Morgan: ~a & ~b equals ~(a | b), so the shift count is the NOR of the two popped
        // values.
        E5349B3B shiftMask = new OFA1DCBE(secondInverted & firstInverted);
        long value = _frame.Pop().P10D33B7();
        int shift = shiftMask.F82BF415();
        // Only the low six bits of the shift count are used, so a count of 64 shifts by 0 and 65
        // shifts by 1.
        E5349B3B result = new D2BD5F04(value << (shift & 63));
        // The shifted result goes into slot 8 before slot 4 is pushed; swapping these steps would
        // change nothing only if slots 4 and 8 were distinct.
        _frame.SetLocal(8, result);
        _frame.Push(_frame.GetLocal(4).IC8A9FAE());
    }

    private void ExecuteCompareUInt32First()
    {
        E5349B3B right = _frame.Pop();
        // The left operand sits below the right one, so the right value is popped first.
        uint left = _frame.Pop().G20FC002();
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
        _frame.Push(new OFA1DCBE(result));
    }

    private void ExecuteCompareUInt32Second()
    {
        E5349B3B right = _frame.Pop();
        uint left = _frame.Pop().G20FC002();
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
        _frame.Push(new OFA1DCBE(result));
    }

    private void ExecutePushInt16()
    {
        short value = _reader.ReadShort4();
        _frame.Push(new BB3B6B92(value));
    }

    private void ExecutePushByteSkipInt32()
    {
        byte value = _reader.ReadByte10();
        _frame.Push(new H49D813E(value));
        // The skipped four-byte operand must still be consumed so the next instruction starts at
        // the right offset.
        _reader.ReadInt10();
    }

    private void ExecuteBinaryOperation()
    {
        E5349B3B right = _frame.Pop();
        E5349B3B left = _frame.Pop();
        _frame.Push(OFA1DCBE.H7121819(left, right));
    }

    private void ExecuteLoadLocalPushInt32LoadLocal()
    {
        short firstIndex = _reader.ReadShort6();
        _frame.Push(_frame.GetLocal(firstIndex).IC8A9FAE());
        int constant = _reader.ReadInt5();
        _frame.Push(new OFA1DCBE(constant));
        short secondIndex = _reader.ReadShort6();
        _frame.Push(_frame.GetLocal(secondIndex).IC8A9FAE());
    }

    private void ExecuteLoadLocal()
    {
        short index = _reader.ReadShort2();
        E5349B3B local = _frame.GetLocal(index);
        _frame.Push(local.IC8A9FAE());
    }

    private void ExecuteLocalNandAdd()
    {
        E5349B3B local = _frame.GetLocal(-1).IC8A9FAE();
        int topInverted = ~_frame.Pop().F82BF415();
        int localInverted = ~local.F82BF415();
        // ~a | ~b equals ~(a & b), a NAND of the top value and the last local slot.
        E5349B3B nand = new OFA1DCBE(topInverted | localInverted);
        int second = _frame.Pop().F82BF415();
        int nandValue = nand.F82BF415();
        // The sum wraps on overflow, as C# integer addition is unchecked by default.
        _frame.Push(new OFA1DCBE(second + nandValue));
    }

    private void ExecuteStoreLocalLoadThreeLocals()
    {
        short index = _reader.ReadShort6();
        E5349B3B value = _frame.Pop();
        _frame.SetLocal(index, value);
        // Exactly three local indices follow the store index in the instruction stream, each
        // pushed in read order.
        for (int count = 0; count < 3; count++)
        {
            index = _reader.ReadShort6();
            value = _frame.GetLocal(index);
            _frame.Push(value.IC8A9FAE());
        }
    }

    private void ExecuteConvertWithByteOperand()
    {
        byte operand = _reader.ReadByte5();
        E5349B3B operandValue = new H49D813E(operand);
        E5349B3B value = _frame.Pop();
        E5349B3B result = new JFA787A8(value.K510751F(), operandValue.F82BF415());
        _frame.Push(result.J2834D8A());
    }

    private void ExecuteCompareSingle()
    {
        E5349B3B right = _frame.Pop();
        float left = _frame.Pop().G38A3C97();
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
        _frame.Push(new OFA1DCBE(result));
    }

    private void ExecuteLocalNandSequence()
    {
        short index = _reader.ReadShort1();
        E5349B3B local = _frame.GetLocal(index).IC8A9FAE();
        int topInverted = ~_frame.Pop().F82BF415();
        int localInverted = ~local.F82BF415();
        // The NAND result stays on the stack and becomes the top operand for the second NAND
        // below.
        _frame.Push(new OFA1DCBE(topInverted | localInverted));

        index = _reader.ReadShort1();
        _frame.Push(_frame.GetLocal(index).IC8A9FAE());

        index = _reader.ReadShort1();
        local = _frame.GetLocal(index).IC8A9FAE();
        topInverted = ~_frame.Pop().F82BF415();
        localInverted = ~local.F82BF415();
        _frame.Push(new OFA1DCBE(topInverted | localInverted));
    }
}
