namespace Controller.API;
public partial class InstructionInterpreter {
    private void H6A01B0F() {
        // Divisor is on top, so pop it first.
        H3093623 divisorEntry = frame.Pop();
        float dividend = frame.Pop().I782EB27(), divisor = divisorEntry.I782EB27();
        // Zero divisor gives infinity or NaN, no exception.
        frame.Push(new FDAD9225(dividend / divisor));
    }
}
