using System;

public partial class MethodInterpreter
{
    private void PushByteOperand()
    {
        byte value = instructions.ReadByte10();
        frame.Push(new MethodInterpreter.ByteValue(value));
    }

    /// <summary>
    /// Right operand is popped first because it sits on top of the stack.
    /// </summary>
    private void ApplyBinaryOperator()
    {
        MethodInterpreter.StackValue right = frame.Pop();
        MethodInterpreter.StackValue left = frame.Pop();
        frame.Push(MethodInterpreter.Int64Value.MultiplyChecked8(left, right));
    }

    /// <summary>
    /// Discards the top stack value and pushes a byte operand in its place.
    /// </summary>
    private void ReplaceWithByteOperand()
    {
        frame.Pop();
        byte value = instructions.ReadByte4();
        frame.Push(new MethodInterpreter.ByteValue(value));
    }

    private void PushDoubleOperand()
    {
        // Reads raw 64-bit pattern and reinterprets it as a double without numeric conversion.
        long bits = instructions.ReadLong2();
        frame.Push(new MethodInterpreter.DoubleValue(BitConverter.Int64BitsToDouble(bits)));
    }
}
