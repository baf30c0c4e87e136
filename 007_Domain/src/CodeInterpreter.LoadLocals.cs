using System;

public partial class CodeInterpreter
{
    private void LoadLocalPushByteThenLoadLocal()
    {
        short index = reader.ReadInt16G();
        CodeInterpreter.Operand value = stack.GetLocal(index);
        stack.Push(value.Copy());
        byte operand = reader.ReadByteF();
        stack.Push(new CodeInterpreter.ByteOperand(operand));
        index = reader.ReadInt16G();
        value = stack.GetLocal(index);
        stack.Push(value.Copy());
    }

    private void NandThenLoadLocal()
    {
        CodeInterpreter.Operand first = stack.Pop();
        // The first pop takes the top of the stack, and this one takes the value beneath it. OR is
        // commutative, so the order does not change the result.
        uint left = ~stack.Pop().AsUInt32();
        uint right = ~first.AsUInt32();
        // NAND of the two popped values, since ~a | ~b equals ~(a & b). For example, 0xF0 and 0x3C
        // give ~0x30.
        stack.Push(new CodeInterpreter.Int32Operand((int)(left | right)));
        short index = reader.ReadInt16F();
        CodeInterpreter.Operand value = stack.GetLocal(index);
        stack.Push(value.Copy());
    }

    private void ConvertLocalToTokenTypeThenLoadLocals()
    {
        short index = reader.ReadInt16H();
        CodeInterpreter.Operand local = stack.GetLocal(index);
        CodeInterpreter.Operand target = local.Copy();
        int token = reader.ReadInt32E();
        CodeInterpreter.Operand type = new CodeInterpreter.ReferenceOperand(ResolveToken(token));
        stack.Push(target.ConvertTo((Type)type.AsObject()));
        index = reader.ReadInt16H();
        local = stack.GetLocal(index);
        stack.Push(local.Copy());
        index = reader.ReadInt16H();
        local = stack.GetLocal(index);
        stack.Push(local.Copy());
    }

    private void StoreSumToLocalThenPushInt32()
    {
        CodeInterpreter.Operand first = stack.Pop();
        // The sum is computed unsigned and cast back to int, so overflow wraps around instead of
        // throwing. For example, 0x7FFFFFFF + 1 stores int.MinValue.
        uint left = stack.Pop().AsUInt32();
        uint right = first.AsUInt32();
        CodeInterpreter.Operand sum = new CodeInterpreter.Int32Operand((int)(left + right));
        short index = reader.ReadInt16H();
        stack.SetLocal(index, sum);
        int value = reader.ReadInt32E();
        stack.Push(new CodeInterpreter.Int32Operand(value));
    }

    private void NandTwice()
    {
        CodeInterpreter.Operand first = stack.Pop();
        uint left = ~stack.Pop().AsUInt32();
        uint right = ~first.AsUInt32();
        CodeInterpreter.Operand result = new CodeInterpreter.Int32Operand((int)(left | right));
        left = ~stack.Pop().AsUInt32();
        // Inverting the earlier NAND gives a & b, so the final push is ~c | (a & b), where c is
        // the third value popped.
        right = ~result.AsUInt32();
        stack.Push(new CodeInterpreter.Int32Operand((int)(left | right)));
    }

    private void LoadElementAtByte()
    {
        CodeInterpreter.Operand target = stack.Pop();
        CodeInterpreter.Operand owner = target.fll();
        byte operand = reader.ReadByteD();
        CodeInterpreter.Operand value = new CodeInterpreter.ByteOperand(operand);
        stack.Push(new CodeInterpreter.ArrayElementOperand(owner.AsObject(), value.AsInt32()));
    }

    private void StoreLocalLoadLocalsThenLoadToken()
    {
        short index = reader.ReadInt16B();
        CodeInterpreter.Operand value = stack.Pop();
        stack.SetLocal(index, value);
        index = reader.ReadInt16B();
        value = stack.GetLocal(index);
        stack.Push(value.Copy());
        index = reader.ReadInt16B();
        value = stack.GetLocal(index);
        stack.Push(value.Copy());
        int token = reader.ReadInt32B();
        stack.Push(new CodeInterpreter.ReferenceOperand(ResolveToken(token)));
    }

    private void StoreFieldTargetToLocalThenPushInt32()
    {
        CodeInterpreter.Operand target = stack.Pop();
        CodeInterpreter.Operand value = stack.Pop();
        // The popped target supplies the first argument and the value popped after it is wrapped.
        // Swapping the two pops would swap these roles.
        CodeInterpreter.Operand wrapped = new CodeInterpreter.InstanceFieldOperand(target.AsObject(), value);
        CodeInterpreter.Operand owner = wrapped.fll();
        short index = reader.ReadInt16F();
        stack.SetLocal(index, owner);
        int result = reader.ReadInt32A();
        stack.Push(new CodeInterpreter.Int32Operand(result));
    }

    private void StoreStaticFieldFromToken()
    {
        int token = reader.ReadInt32I();
        CodeInterpreter.Operand type = new CodeInterpreter.ReferenceOperand(ResolveToken(token));
        CodeInterpreter.Operand handler = new CodeInterpreter.StaticFieldOperand(type.AsObject(), this);
        CodeInterpreter.Operand value = stack.Pop();
        handler.Assign(value);
    }

    private void LoadLocalThenPushInt32()
    {
        short index = reader.ReadInt16H();
        CodeInterpreter.Operand value = stack.GetLocal(index);
        stack.Push(value.Copy());
        int constant = reader.ReadInt32E();
        stack.Push(new CodeInterpreter.Int32Operand(constant));
    }

    private unsafe void PushSingleBitsB()
    {
        int bits = reader.ReadInt32A();
        // This reinterprets the raw bit pattern without any numeric conversion. For example,
        // 0x3F800000 pushes 1.0f, not 1065353216.0f.
        stack.Push(new CodeInterpreter.SingleOperand(*(float*)&bits));
    }
}
