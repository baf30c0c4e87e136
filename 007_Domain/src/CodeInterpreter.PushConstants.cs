public partial class CodeInterpreter
{
	private void PushTokenAndByte()
	{
		int value = reader.ReadInt32J();
		stack.Push(new CodeInterpreter.ReferenceOperand(ResolveToken(value)));
		byte operand = reader.ReadByteI();
		stack.Push(new CodeInterpreter.ByteOperand(operand));
	}
	private void StoreLocalThenPushInt32()
	{
		short index = reader.ReadInt16E();
		// The value is popped before the store, so the constant pushed next never lands in the
		// slot.
		CodeInterpreter.Operand value = stack.Pop();
		stack.SetLocal(index, value);
		int constant = reader.ReadInt32C();
		stack.Push(new CodeInterpreter.Int32Operand(constant));
	}
	private void PushInt32()
	{
		int value = reader.ReadInt32D();
		stack.Push(new CodeInterpreter.Int32Operand(value));
	}
	private void PushSByteB()
	{
		byte value = reader.ReadByteG();
		// The raw byte is reinterpreted as signed, so values 128 to 255 become -128 to -1 before
		// being pushed.
		stack.Push(new CodeInterpreter.SByteOperand((sbyte)value));
	}
}
