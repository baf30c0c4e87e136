namespace Controller.API;
public partial class InstructionInterpreter {
    private void AddPushToken() {
        // The first value taken off is the top, the right operand.
        InstructionInterpreter.StackValue top = frame.Pop();
        int leftValue = frame.Pop().ToInt32();
        int rightValue = top.ToInt32();
        frame.Push(new InstructionInterpreter.Int32Value(leftValue + rightValue));
        int operand = operands.ReadInt32F();
        frame.Push(new InstructionInterpreter.ObjectValue(ResolveToken(operand)));
    }
}
