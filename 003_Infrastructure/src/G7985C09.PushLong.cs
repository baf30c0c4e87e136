public partial class G7985C09
{
    private void P1A8F903()
    {
        long operand = J0309DA9.D5A07F83();
        I71DEC18.HC972B21(new F0B73A30(operand));
    }
    private void J3B4C511()
    {
        // Operands are consumed in stream order, so the slot index must be read before the integer
        // operand.
        short slot = J0309DA9.FA13E128();
        O89AD2BA value = I71DEC18.H3163D01();
        I71DEC18.J618BC10(slot, value);
        int operand = J0309DA9.PE919CAD();
        I71DEC18.HC972B21(new LDA47AAB(BC3BBC04(operand)));
    }
}
