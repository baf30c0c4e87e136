using System.Data.Entity;

public partial class G7985C09
{
    private void PushSByteOperand()
    {
        byte operand = J0309DA9.L80C661A();
        // The byte is reinterpreted as signed, so operand 255 pushes -1 and 128 pushes -128.
        I71DEC18.HC972B21(new G7985C09.M0A4F1A8((sbyte)operand));
    }
    private void PushInt64Operand()
    {
        long operand = J0309DA9.J12A0F27();
        I71DEC18.HC972B21(new G7985C09.F0B73A30(operand));
    }
    private void StoreLocalAndPop()
    {
        short index = J0309DA9.K6BD7219();
        G7985C09.O89AD2BA value = I71DEC18.H3163D01();
        I71DEC18.J618BC10(index, value);
        I71DEC18.H3163D01();
    }
    private void CombineTopValues()
    {
        G7985C09.O89AD2BA left;
        // The right operand was pushed last, so it must be popped before the left one.
        G7985C09.O89AD2BA right = I71DEC18.H3163D01();
        left = I71DEC18.H3163D01();
        I71DEC18.HC972B21(G7985C09.I9849D3C.PE821423(left, right));
    }
}
