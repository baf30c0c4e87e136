namespace Controller.API;
public partial class InstructionInterpreter {
    private void FE1E5A1F() {
        H3093623 first = G9B1699A.O1A3C883();
        int left = ~G9B1699A.O1A3C883().I71CC295();
        int right = ~first.I71CC295();
        sbyte counter = 0;
        // By De Morgan, ~a & ~b is the NOR of both operands.
        G9B1699A.MC1E5C17(new InstructionInterpreter.OB903235(left & right));
        // With counter zero the condition is 0 > 0, so this runs once.
        do {
            short index = M192F589.M41A0E9A();
            H3093623 value = G9B1699A.C60C15B0(index);
            G9B1699A.MC1E5C17(value.J0AC49B1());
        } while ((uint)(counter + counter) > (byte)((counter - 1455071368) % ~counter));
    }
}
