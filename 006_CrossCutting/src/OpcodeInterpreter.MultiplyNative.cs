public partial class OpcodeInterpreter {
 private void J120FDB9() {
  E5349B3B left;
  // The first value taken is the top of the stack, so it becomes the right operand.
  E5349B3B right = _frame.Pop();
  // Taken second, so the operand pushed earlier stays on the left.
  left = _frame.Pop();
  _frame.Push(PE161CBE.FCA52814(left, right));
 }
}
