using System;

public partial class MethodInterpreter
{
    private void StoreLocalThenStoreConvertedByte()
    {
        // Operands are read in stream order, so the source slot index comes before the constant
        // and the type token; reordering these reads would desynchronize the instruction pointer.
        short index = instructions.ReadShort5();
        MethodInterpreter.StackValue value = frame.Pop();
        frame.SetLocal(index, value);
        byte constant = instructions.ReadByte10();
        MethodInterpreter.StackValue constantValue = new MethodInterpreter.ByteValue(constant);
        int token = instructions.ReadInt10();
        MethodInterpreter.StackValue typeValue = new MethodInterpreter.ObjectValue(ResolveToken(token));
        MethodInterpreter.StackValue converted = constantValue.ConvertTo((System.Type)typeValue.ToObject());
        short targetIndex = instructions.ReadShort5();
        frame.SetLocal(targetIndex, converted);
    }

    private void MultiplyThenPushByteThenLoadLocal()
    {
        MethodInterpreter.StackValue right = frame.Pop();
        // The right operand is popped first because it sits on top of the stack; swapping these
        // pops reverses non-commutative operations.
        MethodInterpreter.StackValue left = frame.Pop();
        frame.Push(MethodInterpreter.Int32Value.MultiplyChecked6(left, right));
        byte constant = instructions.ReadByte5();
        frame.Push(new MethodInterpreter.ByteValue(constant));
        short index = instructions.ReadShort10();
        MethodInterpreter.StackValue local = frame.GetLocal(index);
        frame.Push(local.Copy());
    }

    private void ConvertAddressToTokenType()
    {
        MethodInterpreter.StackValue value = frame.Pop();
        MethodInterpreter.StackValue copy = value.GetAddress();
        int token = instructions.ReadInt8();
        MethodInterpreter.StackValue typeValue = new MethodInterpreter.ObjectValue(ResolveToken(token));
        frame.Push(copy.ConvertTo((System.Type)typeValue.ToObject()));
    }

    private void NorNorLocalThenLoadLocal()
    {
        MethodInterpreter.StackValue right = frame.Pop();
        // Both operands are bitwise-complemented before combining, so left & inverted equals
        // ~(left | right) by De Morgan.
        int left = ~frame.Pop().ToInt32();
        int inverted = ~right.ToInt32();
        frame.Push(new MethodInterpreter.Int32Value(left & inverted));
        short index = instructions.ReadShort3();
        MethodInterpreter.StackValue local = frame.GetLocal(index).Copy();
        left = ~frame.Pop().ToInt32();
        inverted = ~local.ToInt32();
        frame.Push(new MethodInterpreter.Int32Value(left & inverted));
        index = instructions.ReadShort3();
        frame.Push(frame.GetLocal(index).Copy());
    }

    private void PushFieldElementAddress()
    {
        MethodInterpreter.StackValue value = frame.Pop();
        MethodInterpreter.StackValue target = frame.Pop();
        // The combined value pairs the raw object of the popped value with the second popped value
        // itself, not its raw object.
        MethodInterpreter.StackValue combined = new MethodInterpreter.InstanceFieldValue(value.ToObject(), target);
        MethodInterpreter.StackValue copy = combined.GetAddress();
        byte constant = instructions.ReadByte2();
        MethodInterpreter.StackValue constantValue = new MethodInterpreter.ByteValue(constant);
        MethodInterpreter.StackValue result = new MethodInterpreter.ArrayElementValue(copy.ToObject(), constantValue.ToInt32());
        frame.Push(result.GetAddress());
    }

    private void PushLocalReference()
    {
        short index = instructions.ReadShort6();
        MethodInterpreter.StackValue local = frame.GetLocal(index);
        frame.Push(new MethodInterpreter.LocalReference(local));
    }

    private void MultiplyCheckedUnsigned3Int64()
    {
        MethodInterpreter.StackValue right = frame.Pop();
        MethodInterpreter.StackValue left = frame.Pop();
        frame.Push(MethodInterpreter.Int64Value.MultiplyCheckedUnsigned3(left, right));
    }

    private void StoreLocal2()
    {
        short index = instructions.ReadShort6();
        MethodInterpreter.StackValue value = frame.Pop();
        frame.SetLocal(index, value);
    }

    private void NandByteNorReservedThenLoadLocal()
    {
        byte constant = instructions.ReadByte4();
        MethodInterpreter.StackValue constantValue = new MethodInterpreter.ByteValue(constant);
        // Complementing both operands before OR gives ~(a & b), the NAND of the popped value and
        // the constant.
        int left = ~frame.Pop().ToInt32();
        int right = ~constantValue.ToInt32();
        frame.Push(new MethodInterpreter.Int32Value(left | right));
        // Slot -1 is fixed here rather than read from the instruction stream, so this step
        // consumes no operand bytes.
        short index = -1;
        MethodInterpreter.StackValue local = frame.GetLocal(index).Copy();
        // This pops the value below the NAND result pushed above, not that result itself, because
        // the local's copy has not been pushed yet.
        right = ~frame.Pop().ToInt32();
        left = ~local.ToInt32();
        frame.Push(new MethodInterpreter.Int32Value(right & left));
        index = instructions.ReadShort4();
        frame.Push(frame.GetLocal(index).Copy());
    }

    private void StoreByteConstantThenPushInt32AndToken()
    {
        // The constant is fixed in the handler rather than read from the stream; only the slot
        // index and two ints are consumed.
        byte constant = 62;
        MethodInterpreter.StackValue constantValue = new MethodInterpreter.ByteValue(constant);
        short index = instructions.ReadShort4();
        frame.SetLocal(index, constantValue);
        int operand = instructions.ReadInt6();
        frame.Push(new MethodInterpreter.Int32Value(operand));
        int token = instructions.ReadInt6();
        frame.Push(new MethodInterpreter.ObjectValue(ResolveToken(token)));
    }

    private void ConvertThenLoadLocalThenPushByte()
    {
        // The type is expected on top of the stack, above the value to convert, and is cast to
        // System.Type, so any other object fails the cast.
        MethodInterpreter.StackValue typeValue = frame.Pop();
        MethodInterpreter.StackValue value = frame.Pop();
        frame.Push(value.ConvertTo((System.Type)typeValue.ToObject()));
        short index = instructions.ReadShort4();
        MethodInterpreter.StackValue local = frame.GetLocal(index);
        frame.Push(local.Copy());
        byte constant = instructions.ReadByte4();
        frame.Push(new MethodInterpreter.ByteValue(constant));
    }
}
