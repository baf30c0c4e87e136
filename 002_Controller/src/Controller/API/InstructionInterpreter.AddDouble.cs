/*
 * Pops the frame's top two stack values, adds them as doubles and pushes the sum.
 */
namespace Controller.API;
public partial class InstructionInterpreter {
    private void AddDouble() {
        // The top value is popped first, so it is the right-hand operand.
        InstructionInterpreter.StackValue top = frame.Pop();
        double topValue;
        double nextValue = frame.Pop().ToDouble();
        topValue = top.ToDouble();
        frame.Push(new InstructionInterpreter.DoubleValue((nextValue + topValue)));
    }
}
