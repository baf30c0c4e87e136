using System.Reflection.Emit;
namespace Controller.API;

public partial class InstructionInterpreter {
    private unsafe void LoadFloatConstant() {
        int a = operands.ReadInt32D();
        // Reinterprets the int's bits as a float, not a numeric conversion.
        frame.Push(new InstructionInterpreter.FDAD9225(*(float*) (&a)));
    }

    private void ApplyBinaryOperation() {
        InstructionInterpreter.H3093623 a;
        // Right operand is on top, so it pops first.
        InstructionInterpreter.H3093623 b = frame.Pop();
        a = frame.Pop();
        frame.Push(InstructionInterpreter.N53DFB1E.OFABAB93(a, b));
    }
}
