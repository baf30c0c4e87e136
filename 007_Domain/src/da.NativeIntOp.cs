public partial class da
{
    private void ejb()
    {
        er top;
        er second = default(er);
        short guard = -7722;
        // With guard at -7722 this condition always holds, so both values are always popped.
        if (((int)((uint)guard >> 19) & -1785512553 * (guard & 278116778)) != 0)
        {
            second = this.doh.B725188A();
            guard += -31775;
        }
        // The value popped earlier is passed as the helper's second argument, so order matters.
        top = this.doh.B725188A();
        this.doh.fuu(ew.A6B15C0F(top, second));
    }
}
