using System;

public partial class MethodInterpreter
{
    /// <summary>
    /// Pops a value and stores it into the popped target, then pushes a type-token reference, a
    /// copy of a local and a second type-token reference, in that order.
    /// </summary>
    private void StoreIndirectThenTokenLocalToken()
    {
        StackValue target = frame.Pop();
        StackValue value = frame.Pop();
        target.Assign(value);
        int token = instructions.ReadInt3();
        frame.Push(new ObjectValue(ResolveToken(token)));
        short index = instructions.ReadShort2();
        value = frame.GetLocal(index);
        frame.Push(value.Copy());
        token = instructions.ReadInt3();
        frame.Push(new ObjectValue(ResolveToken(token)));
    }

    private void RemainderUnsignedInt32()
    {
        // The right operand is on top, so it is popped first. Swapping these two pops would
        // reverse the operand order for non-commutative combiners.
        StackValue right = frame.Pop();
        StackValue left = frame.Pop();
        frame.Push(Int32Value.RemainderUnsigned(left, right));
    }

    private void AddThree()
    {
        StackValue first = frame.Pop();
        int second = frame.Pop().ToInt32();
        int firstValue = first.ToInt32();
        // Both additions are unchecked int arithmetic, so an overflowing sum wraps instead of
        // throwing. This pushes third + second + first.
        StackValue sum = new Int32Value(second + firstValue);
        int third = frame.Pop().ToInt32();
        int sumValue = sum.ToInt32();
        frame.Push(new Int32Value(third + sumValue));
    }

    private void PushAddressThenByte()
    {
        StackValue value = frame.Pop();
        frame.Push(value.GetAddress());
        byte operand = instructions.ReadByte5();
        frame.Push(new ByteValue(operand));
    }

    private void ConvertToTokenTypeThenPushByte()
    {
        int token = instructions.ReadInt5();
        StackValue typeRef = new ObjectValue(ResolveToken(token));
        StackValue value = frame.Pop();
        frame.Push(value.ConvertTo((Type)typeRef.ToObject()));
        byte operand = instructions.ReadByte9();
        frame.Push(new ByteValue(operand));
    }

    private void StoreStaticField2()
    {
        StackValue source = frame.Pop();
        // The wrapper is built over the first popped value. It then receives the next popped
        // value, so the second value is assigned through the first one.
        StackValue wrapper = new StaticFieldValue(source.ToObject(), this);
        source = frame.Pop();
        wrapper.Assign(source);
    }

    private void NorInt64LocalThenLoadLocal()
    {
        short index = instructions.ReadShort8();
        StackValue local = frame.GetLocal(index);
        StackValue copy = local.Copy();
        // Since ~a & ~b equals ~(a | b), this pushes the bitwise NOR of the popped value and the
        // local's copy as a long. For a=5, b=3: ~(5|3) = ~7 = -8.
        long left = ~frame.Pop().ToInt64();
        long right = ~copy.ToInt64();
        frame.Push(new Int64Value(left & right));
        index = instructions.ReadShort8();
        local = frame.GetLocal(index);
        frame.Push(local.Copy());
    }

    private void PushInt32ThenStaticField()
    {
        int token = instructions.ReadInt5();
        frame.Push(new Int32Value(token));
        token = instructions.ReadInt5();
        StackValue typeRef = new ObjectValue(ResolveToken(token));
        frame.Push(new StaticFieldValue(typeRef.ToObject(), this));
    }

    private void PushUInt16Operand()
    {
        short operand = instructions.ReadShort9();
        // The short operand is reinterpreted as unsigned, so -1 becomes 65535.
        frame.Push(new UInt16Value((ushort)operand));
    }

    private void NorShiftRightThenPushSByte()
    {
        StackValue first = frame.Pop();
        // The complement-and-AND of the two popped ints yields ~(first | second), a NOR. For 5 and
        // 3 it gives -8.
        int second = ~frame.Pop().ToInt32();
        int firstValue = ~first.ToInt32();
        StackValue combined = new Int32Value(second & firstValue);
        byte operand = instructions.ReadByte3();
        StackValue shift = new ByteValue(operand);
        // The NOR result is shifted as unsigned, so zeros fill from the left. Masking the count
        // with 31 keeps it in 0..31, so a count of 33 shifts by 1.
        uint bits = combined.ToUInt32();
        int count = shift.ToInt32();
        frame.Push(new Int32Value((int)(bits >> (count & 31))));
        operand = instructions.ReadByte3();
        // The second operand byte is reinterpreted as signed, so 0xFF pushes -1.
        frame.Push(new SByteValue((sbyte)operand));
    }

    private void PushElementOfLocal()
    {
        short index = instructions.ReadShort2();
        StackValue local = frame.GetLocal(index);
        StackValue copy = local.Copy();
        byte operand = instructions.ReadByte7();
        StackValue operandValue = new ByteValue(operand);
        frame.Push(new ArrayElementValue(copy.ToObject(), operandValue.ToInt32()));
    }

    private void StoreLocalThenLoadTwoLocals()
    {
        short index = instructions.ReadShort5();
        StackValue value = frame.Pop();
        // The popped value is stored into a local before two locals are pushed. If the same slot
        // is read back, it yields the stored value.
        frame.SetLocal(index, value);
        index = instructions.ReadShort5();
        value = frame.GetLocal(index);
        frame.Push(value.Copy());
        index = instructions.ReadShort5();
        value = frame.GetLocal(index);
        frame.Push(value.Copy());
    }

    private void NorThenLoadTwoLocals()
    {
        StackValue first = frame.Pop();
        int second = ~frame.Pop().ToInt32();
        int firstValue = ~first.ToInt32();
        frame.Push(new Int32Value(second & firstValue));
        short index = instructions.ReadShort3();
        StackValue local = frame.GetLocal(index);
        frame.Push(local.Copy());
        index = instructions.ReadShort3();
        local = frame.GetLocal(index);
        frame.Push(local.Copy());
    }

    private void StoreStaticFieldThenPushConvertedByte()
    {
        StackValue source = frame.Pop();
        StackValue wrapper = new StaticFieldValue(source.ToObject(), this);
        source = frame.Pop();
        wrapper.Assign(source);
        byte operand = instructions.ReadByte6();
        StackValue operandValue = new ByteValue(operand);
        int token = instructions.ReadInt4();
        StackValue typeRef = new ObjectValue(ResolveToken(token));
        frame.Push(operandValue.ConvertTo((Type)typeRef.ToObject()));
    }

    private void PushInt32ThenLoadReservedAndLocal()
    {
        int constant = instructions.ReadInt10();
        frame.Push(new Int32Value(constant));
        // Local slot -3 is fixed in code rather than read from the stream, and it is pushed before
        // the slot named by the operand.
        StackValue local = frame.GetLocal((short)-3);
        frame.Push(local.Copy());
        short index = instructions.ReadShort5();
        local = frame.GetLocal(index);
        frame.Push(local.Copy());
    }

    private void MultiplyChecked8Int32()
    {
        StackValue right = frame.Pop();
        StackValue left = frame.Pop();
        frame.Push(Int32Value.MultiplyChecked8(left, right));
    }
}
