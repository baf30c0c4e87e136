using System.Reflection.Emit;
namespace Controller.API;

public partial class InstructionInterpreter {
    private unsafe void LoadFloatConstant() {
        int a = M192F589.HF2A7B09();
        // Reinterprets the int's bits as a float, not a numeric conversion.
        G9B1699A.MC1E5C17(new InstructionInterpreter.FDAD9225(*(float*) (&a)));
    }

    private void ApplyBinaryOperation() {
        InstructionInterpreter.H3093623 a;
        // Right operand is on top, so it pops first.
        InstructionInterpreter.H3093623 b = G9B1699A.O1A3C883();
        a = G9B1699A.O1A3C883();
        G9B1699A.MC1E5C17(InstructionInterpreter.N53DFB1E.OFABAB93(a, b));
    }
}
