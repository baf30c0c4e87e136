/*
 * Pops two integers and pushes their bitwise NOR, then pushes a copy of the local slot chosen by a
 * 16-bit operand.
 */
namespace Controller.API;
public partial class InstructionInterpreter {
    private void NorLoadLocalB() {
        StackValue first = frame.Pop();
        int left = ~frame.Pop().ToInt32();
        int right = ~first.ToInt32();
        sbyte counter = 0;
        // ~a & ~b equals ~(a | b); for example, 5 and 3 give -8.
        frame.Push(new InstructionInterpreter.Int32Value(left & right));
        // counter stays 0, so the modulo by ~0 (-1) yields 0, the test is 0 > 0, and the body runs
        // once.
        do {
            short index = operands.ReadInt16J();
            StackValue value = frame.GetSlot(index);
            frame.Push(value.Copy());
        } while ((uint)(counter + counter) > (byte)((counter - 1455071368) % ~counter));
    }
}
