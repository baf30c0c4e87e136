namespace Controller.API;
public partial class InstructionInterpreter {
    private void I0392484() {
        InstructionInterpreter.H3093623 top = G9B1699A.O1A3C883();
        double topValue;
        // Second-from-top value, taken off before the top value is read.
        double nextValue = G9B1699A.O1A3C883().G6A59CB5();
        topValue = top.G6A59CB5();
        G9B1699A.MC1E5C17(new InstructionInterpreter.FA2D5E3B((nextValue + topValue)));
    }
}
