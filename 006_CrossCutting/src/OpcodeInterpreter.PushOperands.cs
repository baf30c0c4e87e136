public partial class OpcodeInterpreter
{
    private void PushByteOperand()
    {
        byte operand = _reader.ReadByte5();
        _frame.Push(new H49D813E(operand));
    }

    private void PushLocalWrapper()
    {
        short index = _reader.ReadShort4();
        E5349B3B local = _frame.GetLocal(index);
        _frame.Push(new E2AE4C9F(local));
    }

    private void StoreLocalAndPushOperands()
    {
        short index = _reader.ReadShort5();
        // The value being stored is the top of the evaluation stack.
        E5349B3B value = _frame.Pop();
        _frame.SetLocal(index, value);
        int operand = _reader.ReadInt3();
        _frame.Push(new OFA1DCBE(operand));
        // The two operand reads must stay in this order, because each call consumes the next value
        // from the instruction stream.
        operand = _reader.ReadInt3();
        _frame.Push(new C71F71A5(ResolveToken(operand)));
    }
}
