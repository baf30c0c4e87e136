public partial class StackInterpreter
{
    private void StoreByteInFieldAndLoadByte()
    {
        byte value = operands.ReadByteC();
        StackValue constant = new ByteValue(value);
        int fieldToken = operands.ReadInt32D();
        StackValue field = new ObjectValue(ResolveToken(fieldToken));
        StackValue target = new FieldReference(field.ToObject(), this);
        target.Store(constant);
        value = operands.ReadByteC();
        valueStack.Push(new ByteValue(value));
    }

    private void LoadLocalNandThenLoadLocal()
    {
        // Fused NAND then load: NAND is written as ~a | ~b, which equals ~(a & b) by De Morgan.
        short index = operands.ReadInt16C();
        StackValue local = valueStack.LoadLocal(index);
        StackValue copy = local.Copy();
        // The stack top is popped before the local's copy is used, so the local is the right-hand
        // operand.
        int left = ~valueStack.Pop().ToInt32();
        int right = ~copy.ToInt32();
        valueStack.Push(new Int32Value(left | right));
        index = operands.ReadInt16C();
        local = valueStack.LoadLocal(index);
        valueStack.Push(local.Copy());
    }

    private void LoadByteShiftRightUnsignedAdd()
    {
        byte count = operands.ReadByteB();
        StackValue shiftCount = new ByteValue(count);
        // The value is read as unsigned so the right shift fills with zeros, not the sign bit.
        uint value = valueStack.Pop().ToUInt32();
        int shift = shiftCount.ToInt32();
        // Masking with 31 keeps the shift within 0..31 as a 32-bit shift does; for example a count
        // of 33 shifts by 1.
        StackValue shifted = new Int32Value((int)(value >> (shift & 31)));
        int left = valueStack.Pop().ToInt32();
        int right = shifted.ToInt32();
        valueStack.Push(new Int32Value(left + right));
    }

    private void LoadLocalNor()
    {
        short index = operands.ReadInt16H();
        StackValue local = valueStack.LoadLocal(index);
        StackValue copy = local.Copy();
        // NOR is written as ~a & ~b, which equals ~(a | b).
        int left = ~valueStack.Pop().ToInt32();
        int right = ~copy.ToInt32();
        valueStack.Push(new Int32Value(left & right));
    }

    private void NorIncrementAdd()
    {
        // The first pop is the right operand; popping order fixes which value is which.
        StackValue top = valueStack.Pop();
        int left = ~valueStack.Pop().ToInt32();
        int right = ~top.ToInt32();
        StackValue combined = new Int32Value(left & right);
        StackValue one = new ByteValue(1);
        // NOR plus one gives the two's-complement negation of (a | b); for example a|b = 5 gives
        // ~5 + 1 = -5.
        StackValue incremented = new Int32Value(combined.ToInt32() + one.ToInt32());
        int value = valueStack.Pop().ToInt32();
        valueStack.Push(new Int32Value(value + incremented.ToInt32()));
    }

    private void StoreLocalThenStoreField()
    {
        short index = operands.ReadInt16A();
        // The first pop goes to the local and the second pop is the value stored into the field.
        valueStack.StoreLocal(index, valueStack.Pop());
        int fieldToken = operands.ReadInt32A();
        StackValue field = new ObjectValue(ResolveToken(fieldToken));
        StackValue target = new FieldReference(field.ToObject(), this);
        StackValue value = valueStack.Pop();
        target.Store(value);
    }

    private void LoadByteThenLoadElement()
    {
        byte index = operands.ReadByteE();
        StackValue indexValue = new ByteValue(index);
        StackValue array = valueStack.Pop();
        StackValue element = new ArrayElement(array.ToObject(), indexValue.ToInt32());
        valueStack.Push(element.CopyForLoad());
    }

    private void WrapTopAsReference()
    {
        StackValue value = valueStack.Pop();
        valueStack.Push(new FieldReference(value.ToObject(), this));
    }

    private void CompareReferences()
    {
        StackValue right = valueStack.Pop();
        // The second pop is the left operand, so both pushes are compared in push order.
        object leftObject = valueStack.Pop().ToObject();
        object rightObject = right.ToObject();
        int result = 0;
        // Equal references win even when both are null, so the null branch runs only for a null
        // left with a non-null right.
        if (leftObject == rightObject)
        {
            result = 437505056;
        }
        else if (leftObject == null)
        {
            result = 797141125;
        }
        valueStack.Push(new Int32Value(result));
    }

    private void LoadLong()
    {
        long value = operands.ReadInt64B();
        valueStack.Push(new Int64Value(value));
    }

    private void ApplyBinaryOperation()
    {
        StackValue right = valueStack.Pop();
        // Pops come off in reverse, so the right operand is popped first.
        StackValue left = valueStack.Pop();
        valueStack.Push(IntPtrValue.AddOffset(left, right));
    }

    private void AddThenLoadInt()
    {
        StackValue right = valueStack.Pop();
        int left = valueStack.Pop().ToInt32();
        int rightValue = right.ToInt32();
        valueStack.Push(new Int32Value(left + rightValue));
        int constant = operands.ReadInt32F();
        valueStack.Push(new Int32Value(constant));
    }
}
