/*
 * Handlers pushing a 16-bit operand as unsigned and multiplying two popped values as checked
 * Int64.
 */
namespace Controller.API;
public partial class InstructionInterpreter
{
    private void PushUInt16Operand()
    {
        short value = 0;
        sbyte seed = 39;
        if ((((uint)((uint)seed / (uint)(414502285 >> (756431145 % seed))) != ((seed | 251684339) & seed)) ? 1 : 0) != 0)
        {
            value = (short)operands.ReadInt16E();
        }
        // The cast keeps the bits, so a read of -1 pushes 65535.
        frame.Push(new UInt16Value((ushort)value));
    }
    private void MultiplyCheckedInt64()
    {
        // Right is popped first, being pushed last.
        StackValue right = frame.Pop();
        StackValue left = frame.Pop();
        frame.Push(Int64Value.MultiplyChecked(left, right));
    }
}
