namespace Controller.API;
public partial class InstructionInterpreter {
    private void H6A01B0F() {
        // Divisor is on top, so pop it first.
        H3093623 divisorEntry = G9B1699A.O1A3C883();
        float dividend = G9B1699A.O1A3C883().I782EB27(), divisor = divisorEntry.I782EB27();
        // Zero divisor gives infinity or NaN, no exception.
        G9B1699A.MC1E5C17(new FDAD9225(dividend / divisor));
    }
}
