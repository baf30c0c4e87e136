/*
 * Reads a 64-bit operand and pushes its bits onto the frame as a double.
 */
namespace Controller.API;
public partial class InstructionInterpreter
{
    private unsafe void LoadDoubleConstant()
    {
        long bits = operands.ReadInt64B();
        // The pointer cast reuses the raw bits rather than converting numerically.
        frame.Push(new DoubleValue(*(double*)&bits));
    }
}
