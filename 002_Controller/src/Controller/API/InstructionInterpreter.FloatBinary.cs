/*
 * Two instruction handlers: one pushes a float read from the operands, the other pops two stack
 * values and pushes IntPtrValue.MultiplyChecked of them.
 */
using System.Reflection.Emit;
namespace Controller.API;

public partial class InstructionInterpreter {
    private unsafe void LoadFloatConstant() {
        int a = operands.ReadInt32D();
        // Reinterprets the int's raw bits as a float rather than converting its numeric value.
        frame.Push(new InstructionInterpreter.SingleValue(*(float*) (&a)));
    }

    private void MultiplyCheckedNative() {
        InstructionInterpreter.StackValue a;
        // The right operand was pushed last, so it is popped first.
        InstructionInterpreter.StackValue b = frame.Pop();
        a = frame.Pop();
        frame.Push(InstructionInterpreter.IntPtrValue.MultiplyChecked(a, b));
    }
}
