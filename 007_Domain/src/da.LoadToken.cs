public partial class da
{
    private void FD3AEDAF()
    {
        ushort marker;
        int operand;
        // Marker is always zero, so this body runs exactly once.
        do
        {
            operand = C6B59C2F.B687A724();
            marker = 0;
        }
        while (((byte)marker) != 0);
        doh.fuu(new da.dl(evh(operand)));
    }
    private void eha()
    {
        // Right was pushed last, so pop it first; swapping breaks non-commutative operations.
        da.er right = doh.B725188A();
        da.er left = doh.B725188A();
        doh.fuu(da.ew.CF377417(left, right));
    }
}
