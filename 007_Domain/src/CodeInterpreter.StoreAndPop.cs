public partial class CodeInterpreter {
	private void StoreLocalAndPop() {
		short index = reader.ReadInt16D();
		CodeInterpreter.Operand value = stack.Pop();
		// Stores the value popped before this line at the index read from the instruction stream.
		stack.SetLocal(index, value);
		stack.Pop();
	}
	private void AssignAndPop() {
		CodeInterpreter.Operand target = stack.Pop();
		CodeInterpreter.Operand argument = stack.Pop();
		target.Assign(argument);
		stack.Pop();
	}
	private void ED2DAA31() {
		// The right operand is popped first because it was pushed last.
		CodeInterpreter.Operand right = stack.Pop();
		CodeInterpreter.Operand left = stack.Pop();
		stack.Push(CodeInterpreter.Int64Operand.ftq(left, right));
	}
}
