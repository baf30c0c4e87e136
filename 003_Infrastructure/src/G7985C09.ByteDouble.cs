using System;

public partial class G7985C09
{
    private void PushByteOperand()
    {
        byte value = J0309DA9.L80C661A();
        I71DEC18.HC972B21(new G7985C09.JB1A5A37(value));
    }

    /// <summary>
    /// Right operand is popped first because it sits on top of the stack.
    /// </summary>
    private void ApplyBinaryOperator()
    {
        G7985C09.O89AD2BA right = I71DEC18.H3163D01();
        G7985C09.O89AD2BA left = I71DEC18.H3163D01();
        I71DEC18.HC972B21(G7985C09.F0B73A30.LB3FD68A(left, right));
    }

    /// <summary>
    /// Discards the top stack value and pushes a byte operand in its place.
    /// </summary>
    private void ReplaceWithByteOperand()
    {
        I71DEC18.H3163D01();
        byte value = J0309DA9.F6B2C319();
        I71DEC18.HC972B21(new G7985C09.JB1A5A37(value));
    }

    private void PushDoubleOperand()
    {
        // Reads raw 64-bit pattern and reinterprets it as a double without numeric conversion.
        long bits = J0309DA9.C1A2262D();
        I71DEC18.HC972B21(new G7985C09.A592E986(BitConverter.Int64BitsToDouble(bits)));
    }
}
