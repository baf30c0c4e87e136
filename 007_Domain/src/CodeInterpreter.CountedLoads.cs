using System.ComponentModel.DataAnnotations;

public partial class CodeInterpreter
{
    private void NandLoadLocalsRepeatedNorThenLoadLocal()
    {
        // The right operand is on top of the stack, so it must be popped before the left one.
        CodeInterpreter.Operand right = stack.Pop();
        uint left = ~stack.Pop().AsUInt32();
        uint rightInverted = ~right.AsUInt32();
        // ~left | ~right is the bitwise NAND of the two popped values, e.g. 0xF0 and 0x3C give
        // ~0x30.
        stack.Push(new CodeInterpreter.Int32Operand((int)(left | rightInverted)));
        byte count = reader.ReadByteC();
        // Do-while runs the body before testing, so a count of 0 wraps the byte and loads 256
        // locals.
        do
        {
            short index = reader.ReadInt16B();
            CodeInterpreter.Operand local = stack.GetLocal(index);
            stack.Push(local.Copy());
            count--;
        }
        while (count != 0);
        right = stack.Pop();
        left = ~stack.Pop().AsUInt32();
        rightInverted = ~right.AsUInt32();
        // ~left & ~right is the bitwise NOR of the two popped values.
        stack.Push(new CodeInterpreter.Int32Operand((int)(left & rightInverted)));
        short lastIndex = reader.ReadInt16B();
        CodeInterpreter.Operand lastLocal = stack.GetLocal(lastIndex);
        stack.Push(lastLocal.Copy());
    }

    private void BE2547A4()
    {
        short index = reader.ReadInt16D();
        CodeInterpreter.Operand local = stack.GetLocal(index);
        CodeInterpreter.Operand copy = local.Copy();
        byte value = reader.ReadByteJ();
        CodeInterpreter.Operand operand = new CodeInterpreter.ByteOperand(value);
        stack.Push(CodeInterpreter.Int32Operand.D896231E(copy, operand));
    }

    private void LoadLocal8PushByteThenNandReservedLocal()
    {
        // Slot 8 is fixed rather than read from the instruction stream.
        CodeInterpreter.Operand local = stack.GetLocal(8);
        stack.Push(local.Copy());
        byte value = reader.ReadByteA();
        stack.Push(new CodeInterpreter.ByteOperand(value));
        CodeInterpreter.Operand scratch = stack.GetLocal(-1);
        CodeInterpreter.Operand copy = scratch.Copy();
        uint top = ~stack.Pop().AsUInt32();
        uint copyInverted = ~copy.AsUInt32();
        stack.Push(new CodeInterpreter.Int32Operand((int)(top | copyInverted)));
    }

    private void MultiplySingle()
    {
        CodeInterpreter.Operand right = stack.Pop();
        float left = stack.Pop().AsSingle();
        float rightValue = right.AsSingle();
        stack.Push(new CodeInterpreter.SingleOperand(left * rightValue));
    }

    private void AssignPopThenSkipInt32()
    {
        // Target is on top of the stack, source below it, and a third value is discarded after the
        // copy.
        CodeInterpreter.Operand target = stack.Pop();
        CodeInterpreter.Operand source = stack.Pop();
        target.Assign(source);
        stack.Pop();
        reader.ReadInt32H();
    }

    private void PopThenPushInt32()
    {
        stack.Pop();
        int value = reader.ReadInt32D();
        stack.Push(new CodeInterpreter.Int32Operand(value));
    }

    private void AddPushInt32LoadLocalThenNorReservedLocal()
    {
        CodeInterpreter.Operand right = stack.Pop();
        uint left = stack.Pop().AsUInt32();
        uint rightValue = right.AsUInt32();
        // Addition is done on uint so an overflow wraps modulo 2^32 instead of throwing.
        stack.Push(new CodeInterpreter.Int32Operand((int)(left + rightValue)));
        int operand = reader.ReadInt32G();
        stack.Push(new CodeInterpreter.Int32Operand(operand));
        short index = reader.ReadInt16A();
        CodeInterpreter.Operand local = stack.GetLocal(index);
        stack.Push(local.Copy());
        CodeInterpreter.Operand scratch = stack.GetLocal(-1);
        CodeInterpreter.Operand copy = scratch.Copy();
        left = ~stack.Pop().AsUInt32();
        rightValue = ~copy.AsUInt32();
        stack.Push(new CodeInterpreter.Int32Operand((int)(left & rightValue)));
    }

    private void PopTwo()
    {
        stack.Pop();
        stack.Pop();
    }

    private void NandInt64LoadLocalsRepeatedThenNandNorInt64()
    {
        CodeInterpreter.Operand right = stack.Pop();
        ulong left = ~stack.Pop().AsUInt64();
        ulong rightInverted = ~right.AsUInt64();
        stack.Push(new CodeInterpreter.Int64Operand((long)(left | rightInverted)));
        byte count = reader.ReadByteE();
        // Same wrap rule: a count of 0 loads 256 locals.
        do
        {
            short index = reader.ReadInt16E();
            CodeInterpreter.Operand local = stack.GetLocal(index);
            stack.Push(local.Copy());
            count--;
        }
        while (count != 0);
        right = stack.Pop();
        left = ~stack.Pop().AsUInt64();
        rightInverted = ~right.AsUInt64();
        CodeInterpreter.Operand combined = new CodeInterpreter.Int64Operand((long)(left | rightInverted));
        ulong popped = ~stack.Pop().AsUInt64();
        ulong combinedInverted = ~combined.AsUInt64();
        // Combined already equals left & right, so this pushes ~popped & left & right.
        stack.Push(new CodeInterpreter.Int64Operand((long)(popped & combinedInverted)));
    }

    private void CompareNativeUInt()
    {
        CodeInterpreter.Operand right = stack.Pop();
        CodeInterpreter.Operand left = stack.Pop();
        // When PointerSize is 4 both operands are compared as 32-bit unsigned values, otherwise as 64-bit,
        // so negative signed values sort above positive ones.
        ulong leftValue = CodeInterpreter.Operand.PointerSize == 4 ? left.AsUInt32() : left.AsUInt64();
        ulong rightValue = CodeInterpreter.Operand.PointerSize == 4 ? right.AsUInt32() : right.AsUInt64();
        // Result stays 0 only when left is greater than right.
        int result = 0;
        if (leftValue == rightValue)
        {
            result = -829358167;
        }
        else if (leftValue < rightValue)
        {
            result = -466860126;
        }
        stack.Push(new CodeInterpreter.Int32Operand(result));
    }

    private void PushInt64()
    {
        long value = reader.ReadInt64B();
        stack.Push(new CodeInterpreter.Int64Operand(value));
    }
}
