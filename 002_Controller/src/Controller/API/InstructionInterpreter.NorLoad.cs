namespace Controller.API;
public partial class InstructionInterpreter {
    private void FE1E5A1F() {
        H3093623 first = frame.Pop();
        int left = ~frame.Pop().I71CC295();
        int right = ~first.I71CC295();
        sbyte counter = 0;
        // By De Morgan, ~a & ~b is the NOR of both operands.
        frame.Push(new InstructionInterpreter.OB903235(left & right));
        // With counter zero the condition is 0 > 0, so this runs once.
        do {
            short index = operands.ReadInt16J();
            H3093623 value = frame.GetSlot(index);
            frame.Push(value.J0AC49B1());
        } while ((uint)(counter + counter) > (byte)((counter - 1455071368) % ~counter));
    }
}
