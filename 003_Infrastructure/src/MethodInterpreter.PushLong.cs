public partial class MethodInterpreter
{
    private void P1A8F903()
    {
        long operand = instructions.ReadLong3();
        frame.Push(new Int64Value(operand));
    }
    private void J3B4C511()
    {
        // Operands are consumed in stream order, so the slot index must be read before the integer
        // operand.
        short slot = instructions.ReadShort5();
        StackValue value = frame.Pop();
        frame.SetLocal(slot, value);
        int operand = instructions.ReadInt10();
        frame.Push(new ObjectValue(ResolveToken(operand)));
    }
}
