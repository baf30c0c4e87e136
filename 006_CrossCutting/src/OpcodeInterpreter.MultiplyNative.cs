public partial class OpcodeInterpreter {
 private void ExecuteMultiplyNativeInt() {
  ValueHolder left;
  // Right operand sits on top, so it is popped first.
  ValueHolder right = _frame.Pop();
  left = _frame.Pop();
  _frame.Push(NativeIntHolder.Multiply(left, right));
 }
}
