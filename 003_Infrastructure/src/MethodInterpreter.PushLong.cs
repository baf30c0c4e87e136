public partial class MethodInterpreter
{
    private void PushInt64Operand3()
    {
        long operand = instructions.ReadLong3();
        frame.Push(new Int64Value(operand));
    }
    private void StoreLocalThenPushToken2()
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
