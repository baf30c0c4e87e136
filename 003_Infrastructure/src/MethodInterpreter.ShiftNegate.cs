using System;

public partial class MethodInterpreter
{
    /// <summary>
    /// Pops the shift count first, then the value, so the count is the operand that was pushed
    /// last.
    /// </summary>
    private void ShiftRightUnsignedThenLoadLocal()
    {
        StackValue shiftOperand = frame.Pop();
        uint value = frame.Pop().ToUInt32();
        int shift = shiftOperand.ToInt32();
        // Only the low five bits of the count are used, so a count of 33 shifts by 1; the shift is
        // done on the unsigned value, so zeros fill from the left.
        frame.Push(new Int32Value((int)(value >> (shift & 31))));
        short localIndex = instructions.ReadShort5();
        StackValue local = frame.GetLocal(localIndex);
        frame.Push(local.Copy());
    }


    private void StoreLocalThenPushByte()
    {
        short localIndex = instructions.ReadShort6();
        StackValue value = frame.Pop();
        frame.SetLocal(localIndex, value);
        byte operand = instructions.ReadByte9();
        frame.Push(new ByteValue(operand));
    }


    private void PushTokenReference()
    {
        int token = instructions.ReadInt1();
        StackValue resolved = new ObjectValue(ResolveToken(token));
        frame.Push(new StaticFieldValue(resolved.ToObject(), this));
    }


    private void ShiftAddNandThenLoadReserved()
    {
        StackValue shiftOperand = frame.Pop();
        uint value = frame.Pop().ToUInt32();
        int shift = shiftOperand.ToInt32();
        StackValue shifted = new Int32Value((int)(value >> (shift & 31)));
        int left = frame.Pop().ToInt32();
        int right = shifted.ToInt32();
        StackValue sum = new Int32Value(left + right);
        byte operand = instructions.ReadByte8();
        StackValue operandValue = new ByteValue(operand);
        // Pushes the NAND of the sum and the byte operand: ~a | ~b equals ~(a & b).
        frame.Push(new Int32Value(~sum.ToInt32() | ~operandValue.ToInt32()));
        // Index -1 is passed straight to the local lookup rather than being read from the
        // instruction stream.
        short reservedIndex = -1;
        StackValue reserved = frame.GetLocal(reservedIndex);
        frame.Push(reserved.Copy());
    }


    private void CombineTopValues64()
    {
        // The right operand is on top of the stack, so it is popped before the left.
        StackValue right = frame.Pop();
        StackValue left = frame.Pop();
        frame.Push(Int64Value.MultiplyChecked2(left, right));
    }


    private void LoadReservedThenStoreToken()
    {
        short reservedIndex = -1;
        StackValue reserved = frame.GetLocal(reservedIndex);
        frame.Push(reserved.Copy());
        int token = instructions.ReadInt5();
        StackValue resolved = new ObjectValue(ResolveToken(token));
        short localIndex = instructions.ReadShort6();
        frame.SetLocal(localIndex, resolved);
    }


    private void ConvertAndStoreThenPushByte()
    {
        int token = instructions.ReadInt5();
        StackValue typeReference = new ObjectValue(ResolveToken(token));
        StackValue value = frame.Pop();
        // The token is resolved to a Type before the value is popped, so the conversion target is
        // fixed by the instruction rather than by the stack.
        StackValue converted = value.ConvertTo((Type)typeReference.ToObject());
        short localIndex = instructions.ReadShort6();
        frame.SetLocal(localIndex, converted);
        byte operand = instructions.ReadByte9();
        frame.Push(new ByteValue(operand));
    }


    private void Negate()
    {
        StackValue value = frame.Pop();
        frame.Push(new DoubleValue(-value.ToDouble()));
    }


    private void CompareInt64()
    {
        StackValue rightOperand = frame.Pop();
        long left = frame.Pop().ToInt64();
        long right = rightOperand.ToInt64();
        int result;
        // The three results are fixed constants rather than -1, 0 and 1, so a consumer has to
        // compare against these exact values.
        if (left == right)
        {
            result = -2076350807;
        }
        else if (left > right)
        {
            result = 0;
        }
        else
        {
            result = -410149327;
        }
        frame.Push(new Int32Value(result));
    }


    private void LoadElementThenPushToken()
    {
        short localIndex = instructions.ReadShort8();
        StackValue local = frame.GetLocal(localIndex);
        // The element is read from a copy of the local, not from the stored local itself.
        StackValue copy = local.Copy();
        byte operand = instructions.ReadByte2();
        StackValue index = new ByteValue(operand);
        // The byte operand is widened to an int index, so the index range is 0 to 255.
        StackValue element = new ArrayElementValue(copy.ToObject(), index.ToInt32());
        frame.Push(element.GetAddress());
        int token = instructions.ReadInt7();
        frame.Push(new ObjectValue(ResolveToken(token)));
    }


    private void StoreLocal()
    {
        short localIndex = instructions.ReadShort10();
        StackValue value = frame.Pop();
        frame.SetLocal(localIndex, value);
    }
}
