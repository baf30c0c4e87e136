namespace Controller.API;
public partial class InstructionInterpreter {
    private void D4208DA1() {
        // The first value taken off is the top, the right operand.
        InstructionInterpreter.H3093623 top = frame.Pop();
        int leftValue = frame.Pop().I71CC295();
        int rightValue = top.I71CC295();
        frame.Push(new InstructionInterpreter.OB903235(leftValue + rightValue));
        int operand = operands.ReadInt32F();
        frame.Push(new InstructionInterpreter.O409CD26(ResolveToken(operand)));
    }
}
