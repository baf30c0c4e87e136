using System.Reflection.Emit;
namespace Controller.API;

public partial class JFAA46B9 {
    private unsafe void LoadFloatConstant() {
        int a = M192F589.HF2A7B09();
        // Reinterprets the int's bits as a float, not a numeric conversion.
        G9B1699A.MC1E5C17(new JFAA46B9.FDAD9225(*(float*) (&a)));
    }

    private void ApplyBinaryOperation() {
        JFAA46B9.H3093623 a;
        // Right operand is on top, so it pops first.
        JFAA46B9.H3093623 b = G9B1699A.O1A3C883();
        a = G9B1699A.O1A3C883();
        G9B1699A.MC1E5C17(JFAA46B9.N53DFB1E.OFABAB93(a, b));
    }
}
