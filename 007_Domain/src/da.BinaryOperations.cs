public partial class da
{
    private void PushInt16Operand()
    {
        short operand = C6B59C2F.fqx();
        doh.fuu(new D7861704(operand));
    }

    private void ApplyInt32BinaryOperation()
    {
        // The right operand is popped first; swapping these pops would reverse non-commutative
        // operations.
        er right = doh.B725188A();
        er left = doh.B725188A();
        doh.fuu(dq.fmr(left, right));
    }

    private void ApplyInt64BinaryOperation()
    {
        // Same pop order as the 32-bit handler.
        er right = doh.B725188A();
        er left = doh.B725188A();
        doh.fuu(E526B01C.fts(left, right));
    }
}
