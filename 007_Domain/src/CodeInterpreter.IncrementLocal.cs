using System;

public partial class CodeInterpreter
{
    private void AddByteToLocal()
    {
        short index = reader.ReadInt16G();
        CodeInterpreter.Operand local = stack.GetLocal(index);
        CodeInterpreter.Operand current = local.Copy();
        byte increment = reader.ReadByteF();
        CodeInterpreter.Operand amount = new CodeInterpreter.ByteOperand(increment);
        uint left = current.AsUInt32();
        uint right = amount.AsUInt32();
        // The sum is taken on uint, so overflow wraps modulo 2^32 and is reinterpreted as int with
        // no exception.
        CodeInterpreter.Operand sum = new CodeInterpreter.Int32Operand((int)(left + right));
        index = reader.ReadInt16G();
        stack.SetLocal(index, sum);
    }

    private void NandNorLocalThenLoadLocal()
    {
        CodeInterpreter.Operand first = stack.Pop();
        // The right operand is popped first, so the stack order is left below right. ~a | ~b
        // equals ~(a & b), so this pushes the bitwise NAND of the two values.
        uint notSecond = ~stack.Pop().AsUInt32();
        uint notFirst = ~first.AsUInt32();
        stack.Push(new CodeInterpreter.Int32Operand((int)(notSecond | notFirst)));

        short index = reader.ReadInt16I();
        CodeInterpreter.Operand local = stack.GetLocal(index);
        CodeInterpreter.Operand value = local.Copy();
        // ~a & ~b equals ~(a | b), so this pushes the bitwise NOR of the popped value and the
        // local.
        notSecond = ~stack.Pop().AsUInt32();
        notFirst = ~value.AsUInt32();
        stack.Push(new CodeInterpreter.Int32Operand((int)(notSecond & notFirst)));

        local = stack.GetLocal(-2);
        stack.Push(local.Copy());
    }

    private void ConvertToTokenTypeThenLoadToken()
    {
        int token = reader.ReadInt32J();
        CodeInterpreter.Operand targetType = new CodeInterpreter.ReferenceOperand(ResolveToken(token));
        CodeInterpreter.Operand value = stack.Pop();
        stack.Push(value.ConvertTo((Type)targetType.AsObject()));
        token = reader.ReadInt32J();
        stack.Push(new CodeInterpreter.ReferenceOperand(ResolveToken(token)));
    }

    private void PopThenPushZeroByteAndInt32()
    {
        // The popped value is discarded; only the pushes that follow reach the stack.
        stack.Pop();
        stack.Push(new CodeInterpreter.ByteOperand((byte)0));
        int value = reader.ReadInt32D();
        stack.Push(new CodeInterpreter.Int32Operand(value));
    }

    private void CompareSingle()
    {
        CodeInterpreter.Operand right = stack.Pop();
        float leftValue = stack.Pop().AsSingle();
        float rightValue = right.AsSingle();
        int result = 0;
        // A NaN operand fails both tests and yields 0, the same as greater-than.
        if (leftValue == rightValue)
        {
            result = 1183239976;
        }
        else if (leftValue < rightValue)
        {
            result = -1447113470;
        }
        stack.Push(new CodeInterpreter.Int32Operand(result));
    }

    private void CopyLocalThenReadInt32()
    {
        short index = reader.ReadInt16E();
        CodeInterpreter.Operand local = stack.GetLocal(index);
        CodeInterpreter.Operand value = local.Copy();
        index = reader.ReadInt16E();
        stack.SetLocal(index, value);
        int operand = reader.ReadInt32C();
        new CodeInterpreter.Int32Operand(operand);
    }

    private void AddSByteLoadReservedLocalThenPushInt32()
    {
        byte operand = reader.ReadByteF();
        // The byte operand is reinterpreted as signed, so 0xFF adds -1 rather than 255.
        CodeInterpreter.Operand addend = new CodeInterpreter.SByteOperand((sbyte)operand);
        uint top = stack.Pop().AsUInt32();
        uint other = addend.AsUInt32();
        stack.Push(new CodeInterpreter.Int32Operand((int)(top + other)));

        CodeInterpreter.Operand local = stack.GetLocal(-1);
        stack.Push(local.Copy());

        int value = reader.ReadInt32D();
        stack.Push(new CodeInterpreter.Int32Operand(value));
    }

    private void StoreLocalThenShiftLeftInt64ToLocal()
    {
        short index = reader.ReadInt16D();
        CodeInterpreter.Operand value = stack.Pop();
        stack.SetLocal(index, value);

        CodeInterpreter.Operand shiftValue = stack.Pop();
        long number = stack.Pop().AsInt64();
        int shift = shiftValue.AsInt32();
        // Masking with 63 keeps the shift count in 0..63, e.g. a count of 65 shifts by 1.
        CodeInterpreter.Operand shifted = new CodeInterpreter.Int64Operand(number << (shift & 63));
        index = reader.ReadInt16D();
        stack.SetLocal(index, shifted);
    }
}
