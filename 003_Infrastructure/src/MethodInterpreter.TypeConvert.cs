using System;

public partial class MethodInterpreter
{
    private void ConvertThenLoadTwoLocals()
    {
        StackValue typeValue = frame.Pop();
        // The type was pushed after the value, so it comes off the stack first.
        StackValue value = frame.Pop();
        frame.Push(value.ConvertTo((Type)typeValue.ToObject()));
        short index = instructions.ReadShort9();
        StackValue local = frame.GetLocal(index);
        frame.Push(local.Copy());
        index = instructions.ReadShort9();
        local = frame.GetLocal(index);
        frame.Push(local.Copy());
    }

    private void StoreInt32OperandToStaticField()
    {
        int operand = instructions.ReadInt1();
        StackValue argument = new Int32Value(operand);
        operand = instructions.ReadInt1();
        StackValue text = new ObjectValue(ResolveToken(operand));
        StackValue target = new StaticFieldValue(text.ToObject(), this);
        target.Assign(argument);
    }

    private void PushTokenThenByte()
    {
        int token = instructions.ReadInt6();
        frame.Push(new ObjectValue(ResolveToken(token)));
        byte value = instructions.ReadByte4();
        frame.Push(new ByteValue(value));
    }

    private void CopyLocalThenReadInt32()
    {
        short index = instructions.ReadShort7();
        StackValue local = frame.GetLocal(index);
        StackValue copy = local.Copy();
        index = instructions.ReadShort7();
        frame.SetLocal(index, copy);
        // The operand is read even though the built value is discarded, so the stream stays
        // aligned on the next instruction.
        int number = instructions.ReadInt1();
        new Int32Value(number);
    }

    private void PushInstanceFieldAddress()
    {
        StackValue source = frame.Pop();
        StackValue target = frame.Pop();
        StackValue combined = new InstanceFieldValue(source.ToObject(), target);
        frame.Push(combined.GetAddress());
    }

    private void MultiplyChecked8Native()
    {
        // The right operand is popped first because it was pushed last; swapping these breaks
        // non-commutative operations.
        StackValue right = frame.Pop();
        StackValue left = frame.Pop();
        frame.Push(NativeIntValue.MultiplyChecked8(left, right));
    }

    private void ReplaceWithByteThenPushInt32()
    {
        // The popped value is dropped; only the stack depth changes.
        frame.Pop();
        byte value = instructions.ReadByte9();
        frame.Push(new ByteValue(value));
        int number = instructions.ReadInt5();
        frame.Push(new Int32Value(number));
    }

    private void NorInt64ThenStoreLocal()
    {
        StackValue right = frame.Pop();
        // ~a & ~b is NOR by De Morgan, so the result is ~(left | right); 0b1100 and 0b1010 give
        // ~0b1110. The right operand was pushed last, so it is popped first.
        long left = ~frame.Pop().ToInt64();
        long rightInverted = ~right.ToInt64();
        StackValue result = new Int64Value(rightInverted & left);
        short index = instructions.ReadShort7();
        frame.SetLocal(index, result);
    }

    private void NandByteNorLocalThenPushToken()
    {
        byte value = instructions.ReadByte10();
        StackValue constant = new ByteValue(value);
        // ~a | ~b is NAND by De Morgan, ~(top & constant); 0b1100 and 0b1010 give ~0b1000.
        int left = ~frame.Pop().ToInt32();
        int right = ~constant.ToInt32();
        frame.Push(new Int32Value(left | right));
        short index = instructions.ReadShort5();
        StackValue local = frame.GetLocal(index);
        StackValue copy = local.Copy();
        // ~a & ~b here is NOR, ~(top | local copy).
        left = ~frame.Pop().ToInt32();
        right = ~copy.ToInt32();
        frame.Push(new Int32Value(left & right));
        int token = instructions.ReadInt10();
        frame.Push(new ObjectValue(ResolveToken(token)));
    }

    private void PushInt64Operand4()
    {
        long value = instructions.ReadLong4();
        frame.Push(new Int64Value(value));
    }

    private void PushZeroLoadLocalsNorThenLoadReserved()
    {
        byte initial = 0;
        frame.Push(new ByteValue(initial));
        byte count = instructions.ReadByte6();
        // The body runs before the test, so a count of 0 wraps the byte to 255 and the loop runs
        // 256 times, not zero.
        do
        {
            short index = instructions.ReadShort3();
            StackValue local = frame.GetLocal(index);
            frame.Push(local.Copy());
            count--;
        }
        while (count != 0);
        StackValue right = frame.Pop();
        // The NOR covers only the last two pushed values; the rest stay below on the stack.
        int left = ~frame.Pop().ToInt32();
        int rightInverted = ~right.ToInt32();
        frame.Push(new Int32Value(left & rightInverted));
        StackValue reserved = frame.GetLocal(-2);
        frame.Push(reserved.Copy());
    }
}
