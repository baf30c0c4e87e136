public partial class OpcodeInterpreter
{
    /// <summary>
    /// Pops the shift-count pair, then the value. Combining the inverted counts with AND gives the
    /// bitwise NOR of the two counts. For example, counts 1 and 2 give ~3 = -4, and -4 &amp; 63 =
    /// 60. Masking with 63 keeps the shift within 0..63. The result goes into local 8, and a copy
    /// of local 4 is pushed instead.
    /// </summary>
    private void ExecuteShiftLeftInt64StoreAndLoadLocal()
    {
        ValueHolder first = _frame.Pop();
        int secondInverted = ~_frame.Pop().ToInt32();
        int firstInverted = ~first.ToInt32();
        ValueHolder shiftMask = new Int32Holder(secondInverted & firstInverted);
        long value = _frame.Pop().ToInt64();
        int shift = shiftMask.ToInt32();
        ValueHolder result = new Int64Holder(value << (shift & 63));
        _frame.SetLocal(8, result);
        _frame.Push(_frame.GetLocal(4).Copy());
    }

    /// <summary>
    /// The values are compared as unsigned, so 0xFFFFFFFF counts as greater than 1. One fixed code
    /// is pushed for equal, another for less, and zero for greater.
    /// </summary>
    private void ExecuteCompareUInt32First()
    {
        ValueHolder right = _frame.Pop();
        uint left = _frame.Pop().ToUInt32();
        uint rightValue = right.ToUInt32();
        int result = 0;
        if (left == rightValue)
        {
            result = 1788194;
        }
        else if (left < rightValue)
        {
            result = -1333171435;
        }
        _frame.Push(new Int32Holder(result));
    }

    /// <summary>
    /// Same three-way unsigned compare as ExecuteCompareUInt32First, but with its own pair of codes
    /// for equal and less. Greater still yields zero.
    /// </summary>
    private void ExecuteCompareUInt32Second()
    {
        ValueHolder right = _frame.Pop();
        uint left = _frame.Pop().ToUInt32();
        uint rightValue = right.ToUInt32();
        int result = 0;
        if (left == rightValue)
        {
            result = 1258646181;
        }
        else if (left < rightValue)
        {
            result = 436556294;
        }
        _frame.Push(new Int32Holder(result));
    }

    private void ExecutePushInt16()
    {
        short value = _reader.ReadShort4();
        _frame.Push(new Int16Holder(value));
    }

    private void ExecutePushByteSkipInt32()
    {
        byte value = _reader.ReadByte10();
        _frame.Push(new ByteHolder(value));
        // The int read here is discarded; only the read on _reader matters.
        _reader.ReadInt10();
    }

    private void ExecuteBinaryOperation()
    {
        // Pops right, then left, so MultiplyFlagged3 receives the operands in their original push
        // order.
        ValueHolder right = _frame.Pop();
        ValueHolder left = _frame.Pop();
        _frame.Push(Int32Holder.MultiplyFlagged3(left, right));
    }

    private void ExecuteLoadLocalPushInt32LoadLocal()
    {
        short firstIndex = _reader.ReadShort6();
        _frame.Push(_frame.GetLocal(firstIndex).Copy());
        int constant = _reader.ReadInt5();
        _frame.Push(new Int32Holder(constant));
        short secondIndex = _reader.ReadShort6();
        _frame.Push(_frame.GetLocal(secondIndex).Copy());
    }

    private void ExecuteLoadLocal()
    {
        short index = _reader.ReadShort2();
        ValueHolder local = _frame.GetLocal(index);
        _frame.Push(local.Copy());
    }

    private void ExecuteLocalNandAdd()
    {
        ValueHolder local = _frame.GetLocal(-1).Copy();
        int topInverted = ~_frame.Pop().ToInt32();
        int localInverted = ~local.ToInt32();
        // ~a | ~b equals ~(a & b). With top 6 and local 3, 6 & 3 = 2, so the NAND is -3. Adding a
        // second popped value of 10 then pushes 7.
        ValueHolder nand = new Int32Holder(topInverted | localInverted);
        int second = _frame.Pop().ToInt32();
        int nandValue = nand.ToInt32();
        _frame.Push(new Int32Holder(second + nandValue));
    }

    /// <summary>
    /// If one of the three read indexes matches the stored index, the value just popped is pushed
    /// back.
    /// </summary>
    private void ExecuteStoreLocalLoadThreeLocals()
    {
        short index = _reader.ReadShort6();
        ValueHolder value = _frame.Pop();
        _frame.SetLocal(index, value);
        for (int count = 0; count < 3; count++)
        {
            index = _reader.ReadShort6();
            value = _frame.GetLocal(index);
            _frame.Push(value.Copy());
        }
    }

    private void ExecuteConvertWithByteOperand()
    {
        byte operand = _reader.ReadByte5();
        ValueHolder operandValue = new ByteHolder(operand);
        ValueHolder value = _frame.Pop();
        // The popped value's content and the byte operand form an array element reference. An
        // operand of 2 selects element 2, and the dereferenced element is what gets pushed.
        ValueHolder result = new ArrayElementHolder(value.GetValue(), operandValue.ToInt32());
        _frame.Push(result.Dereference());
    }

    /// <summary>
    /// With NaN, both tests fail, so the result is zero, the same as for greater.
    /// </summary>
    private void ExecuteCompareSingle()
    {
        ValueHolder right = _frame.Pop();
        float left = _frame.Pop().ToSingle();
        float rightValue = right.ToSingle();
        int result = 0;
        if (left == rightValue)
        {
            result = -692479324;
        }
        else if (left < rightValue)
        {
            result = 19233169;
        }
        _frame.Push(new Int32Holder(result));
    }

    /// <summary>
    /// The net effect is to pop x, then push ~(x &amp; A) and ~(B &amp; C). The second NAND pops
    /// local B, which was pushed just before it, so these steps must stay in this order.
    /// </summary>
    private void ExecuteLocalNandSequence()
    {
        short index = _reader.ReadShort1();
        ValueHolder local = _frame.GetLocal(index).Copy();
        int topInverted = ~_frame.Pop().ToInt32();
        int localInverted = ~local.ToInt32();
        _frame.Push(new Int32Holder(topInverted | localInverted));

        index = _reader.ReadShort1();
        _frame.Push(_frame.GetLocal(index).Copy());

        index = _reader.ReadShort1();
        local = _frame.GetLocal(index).Copy();
        topInverted = ~_frame.Pop().ToInt32();
        localInverted = ~local.ToInt32();
        _frame.Push(new Int32Holder(topInverted | localInverted));
    }
}
