using System.Data.Entity;

public partial class MethodInterpreter
{
    private void PushSByteOperand()
    {
        byte operand = instructions.ReadByte10();
        // The byte is reinterpreted as signed, so operand 255 pushes -1 and 128 pushes -128.
        frame.Push(new MethodInterpreter.SByteValue((sbyte)operand));
    }
    private void PushInt64Operand()
    {
        long operand = instructions.ReadLong5();
        frame.Push(new MethodInterpreter.Int64Value(operand));
    }
    private void StoreLocalAndPop()
    {
        short index = instructions.ReadShort7();
        MethodInterpreter.StackValue value = frame.Pop();
        frame.SetLocal(index, value);
        frame.Pop();
    }
    private void CombineTopValues()
    {
        MethodInterpreter.StackValue left;
        // The right operand was pushed last, so it must be popped before the left one.
        MethodInterpreter.StackValue right = frame.Pop();
        left = frame.Pop();
        frame.Push(MethodInterpreter.Int32Value.MultiplyCheckedUnsigned2(left, right));
    }
}
