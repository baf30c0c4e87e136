public partial class da
{
    private void fdk()
    {
        da.er value = doh.fuv();
        doh.fuu(value.A516953F());
    }

    private void fdm()
    {
        // Pop order matters: the right operand sits on top, so swapping these lines reverses the
        // operands.
        da.er right = doh.B725188A();
        da.er left = doh.B725188A();
        doh.fuu(da.dq.B1B03B00(left, right));
    }

    private void fds()
    {
        da.er right = doh.B725188A();
        da.er left = doh.B725188A();
        doh.fuu(da.E526B01C.A204C022(left, right));
    }

    private void E1B9CA22()
    {
        // The top of the stack holds the right operand, so it is popped before the left one.
        da.er right = doh.B725188A();
        ulong leftValue = doh.B725188A().F335E5B9();
        ulong rightValue = right.F335E5B9();
        // Flags stays 0 when the left value is greater than the right, so 0 means greater-than.
        int flags = 0;
        if (leftValue == rightValue)
        {
            flags = 816554627;
        }
        else if (leftValue < rightValue)
        {
            flags = 1269597068;
        }
        doh.fuu(new da.dq(flags));
    }
}
