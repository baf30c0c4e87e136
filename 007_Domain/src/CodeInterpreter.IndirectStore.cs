public partial class CodeInterpreter {
	private void ReadInt32Unpushed() {
		var s = reader.ReadInt32E();
		new CodeInterpreter.Int32Operand(s);
	}

	private void AssignThenLoadReservedLocalAndPushByte() {
		CodeInterpreter.Operand target = stack.Pop();
		CodeInterpreter.Operand value = stack.Pop();
		target.Assign(value);
		short index = -1;
		// Index -1 is passed to GetLocal after the two pops, so the value it returns is distinct
		// from the popped target and value.
		value = stack.GetLocal(index);
		stack.Push(value.Copy());
		byte operand = reader.ReadByteC();
		stack.Push(new CodeInterpreter.ByteOperand(operand));
	}

	private void PushInt16A() {
		short operand = reader.ReadInt16F();
		stack.Push(new CodeInterpreter.Int16Operand(operand));
	}

	private void AssignThenPushByteAndToken() {
		CodeInterpreter.Operand target = stack.Pop();
		CodeInterpreter.Operand value = stack.Pop();
		target.Assign(value);
		// The byte operand precedes the int token in the stream, so these two reads must keep this
		// order.
		byte operand = reader.ReadByteH();
		stack.Push(new CodeInterpreter.ByteOperand(operand));
		int token = reader.ReadInt32A();
		stack.Push(new CodeInterpreter.ReferenceOperand(ResolveToken(token)));
	}
}
