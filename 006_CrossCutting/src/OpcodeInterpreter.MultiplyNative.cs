public partial class OpcodeInterpreter {
 private void J120FDB9() {
  E5349B3B left;
  // The first value taken is the top of the stack, so it becomes the right operand.
  E5349B3B right = M0BBCEBC.O18C4A84();
  // Taken second, so the operand pushed earlier stays on the left.
  left = M0BBCEBC.O18C4A84();
  M0BBCEBC.JF88D9AC(PE161CBE.FCA52814(left, right));
 }
}
