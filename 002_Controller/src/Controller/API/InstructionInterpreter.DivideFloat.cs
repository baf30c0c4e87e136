/*
 * Divides two popped stack values as floats and pushes the quotient.
 */
namespace Controller.API;
public partial class InstructionInterpreter {
    private void DivideSingle() {
        // The divisor is on top, so it pops before the dividend.
        StackValue divisorEntry = frame.Pop();
        float dividend = frame.Pop().ToSingle(), divisor = divisorEntry.ToSingle();
        frame.Push(new SingleValue(dividend / divisor));
    }
}
