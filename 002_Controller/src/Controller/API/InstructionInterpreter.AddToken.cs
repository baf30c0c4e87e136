namespace Controller.API;
public partial class InstructionInterpreter {
    private void D4208DA1() {
        // The first value taken off is the top, the right operand.
        InstructionInterpreter.H3093623 top = G9B1699A.O1A3C883();
        int leftValue = G9B1699A.O1A3C883().I71CC295();
        int rightValue = top.I71CC295();
        G9B1699A.MC1E5C17(new InstructionInterpreter.OB903235(leftValue + rightValue));
        int operand = M192F589.JF10F789();
        G9B1699A.MC1E5C17(new InstructionInterpreter.O409CD26(JBABBCA9(operand)));
    }
}
