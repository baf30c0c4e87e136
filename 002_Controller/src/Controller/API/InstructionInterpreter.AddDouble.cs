namespace Controller.API;
public partial class InstructionInterpreter {
    private void I0392484() {
        InstructionInterpreter.H3093623 top = frame.Pop();
        double topValue;
        // Second-from-top value, taken off before the top value is read.
        double nextValue = frame.Pop().G6A59CB5();
        topValue = top.G6A59CB5();
        frame.Push(new InstructionInterpreter.FA2D5E3B((nextValue + topValue)));
    }
}
