public partial class CodeInterpreter
{
    private void PushInt16Operand()
    {
        short operand = reader.ReadInt16G();
        stack.Push(new Int16Operand(operand));
    }

    private void ApplyInt32BinaryOperation()
    {
        // The right operand is popped first; swapping these pops would reverse non-commutative
        // operations.
        Operand right = stack.Pop();
        Operand left = stack.Pop();
        stack.Push(Int32Operand.fmr(left, right));
    }

    private void ApplyInt64BinaryOperation()
    {
        // Same pop order as the 32-bit handler.
        Operand right = stack.Pop();
        Operand left = stack.Pop();
        stack.Push(Int64Operand.fts(left, right));
    }
}
