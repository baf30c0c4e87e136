public partial class CodeInterpreter
{
    private void PushInt16Operand()
    {
        short value = reader.ReadInt16B();
        stack.Push(new Int16Operand(value));
    }

    private void StoreAndPushInt32()
    {
        // The store index is read before the stored value is popped, so the operand stream
        // advances before the stack changes.
        short index = reader.ReadInt16F();
        Operand value = stack.Pop();
        stack.SetLocal(index, value);
        // The 32-bit operand follows the store index in the stream; reordering these reads would
        // misparse the instruction.
        int operand = reader.ReadInt32A();
        stack.Push(new Int32Operand(operand));
    }

    private void PushByteAndResolvedOperands()
    {
        byte value = reader.ReadByteB();
        stack.Push(new ByteOperand(value));
        int token = reader.ReadInt32H();
        stack.Push(new ReferenceOperand(ResolveToken(token)));
    }
}
