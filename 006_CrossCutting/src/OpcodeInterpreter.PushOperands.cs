public partial class OpcodeInterpreter
{
    private void PushByteOperand()
    {
        byte operand = _reader.ReadByte5();
        _frame.Push(new ByteHolder(operand));
    }

    private void PushLocalWrapper()
    {
        short index = _reader.ReadShort4();
        ValueHolder local = _frame.GetLocal(index);
        _frame.Push(new LocalReferenceHolder(local));
    }

    private void StoreLocalAndPushOperands()
    {
        short index = _reader.ReadShort5();
        // The value being stored is the top of the evaluation stack.
        ValueHolder value = _frame.Pop();
        _frame.SetLocal(index, value);
        int operand = _reader.ReadInt3();
        _frame.Push(new Int32Holder(operand));
        // The two operand reads must stay in this order, because each call consumes the next value
        // from the instruction stream.
        operand = _reader.ReadInt3();
        _frame.Push(new ObjectHolder(ResolveToken(operand)));
    }
}
