using System;

public partial class da
{
    private void CC10FA09()
    {
        byte count = C6B59C2F.F883F5AF();
        // A do-while runs the body before testing, so a count of 0 wraps the byte to 255 and runs
        // 256 times.
        do
        {
            er top = doh.B725188A();
            // Pops run top first, so this is the lower operand; the NOR result is symmetric, so
            // the order does not change the value.
            uint below = ~doh.B725188A().D115032C();
            uint value = ~top.D115032C();
            // ~a & ~b is the bitwise NOR of the two operands, by De Morgan; e.g. 0x0F and 0xF0
            // give 0xFFFFFF00.
            doh.fuu(new dq((int)(below & value)));
            count--;
        }
        while (count != 0);

        short index = C6B59C2F.frk();
        doh.fuu(doh.BE9367A9(index).A516953F());

        index = C6B59C2F.frk();
        er copy = doh.BE9367A9(index).A516953F();
        // This NORs a value already on the stack with the copied local, without pushing the local
        // first.
        uint popped = ~doh.B725188A().D115032C();
        uint local = ~copy.D115032C();
        doh.fuu(new dq((int)(popped & local)));
    }

    private void dxv()
    {
        short index = C6B59C2F.fqx();
        er copy = doh.BE9367A9(index).A516953F();
        int token = C6B59C2F.frj();
        er target = new dl(evh(token));
        doh.fuu(copy.fmb((Type)target.fks()));

        token = C6B59C2F.frj();
        doh.fuu(new dl(evh(token)));
    }

    private void CF1AD2A4()
    {
        er top = doh.B725188A();
        er below = doh.B725188A();
        doh.fuu(below.fmb((Type)top.fks()));

        byte count = C6B59C2F.CB826B9E();
        do
        {
            short index = C6B59C2F.frc();
            doh.fuu(doh.BE9367A9(index).A516953F());
            count--;
        }
        while (count != 0);

        top = doh.B725188A();
        below = doh.B725188A();
        // The lower operand supplies the object and the top supplies the member key; the value
        // assigned is popped after both.
        er reference = new dg(below.fks(), top.fkv());
        reference.fku(doh.B725188A());
    }

    private void dxw()
    {
        short value = C6B59C2F.frk();
        doh.fuu(new D7861704(value));
    }

    private void F62BC2B8()
    {
        er top = doh.B725188A();
        er below = doh.B725188A();
        er reference = new dg(below.fks(), top.fkv());
        reference.fku(doh.B725188A());
        // Two more entries are discarded after the assignment, so this handler consumes five stack
        // entries in all.
        doh.B725188A();
        doh.B725188A();
    }

    private void A934C7B8()
    {
        er top = doh.B725188A();
        uint below = doh.B725188A().D115032C();
        uint value = top.D115032C();
        // The sum is taken in uint and wraps on overflow rather than throwing, then is kept as its
        // int bit pattern.
        er sum = new dq((int)(below + value));
        er target = doh.B725188A();
        doh.fuu(new dg(target.fks(), sum.fkv()));
    }

    private void dxx()
    {
        er top = doh.B725188A();
        uint below = ~doh.B725188A().D115032C();
        uint value = ~top.D115032C();
        doh.fuu(new dq((int)(below & value)));

        short index = C6B59C2F.A11A092B();
        doh.fuu(doh.BE9367A9(index).A516953F());
    }

    private void dxy()
    {
        er top = doh.B725188A();
        er below = doh.B725188A();
        doh.fuu(new dg(below.fks(), top.fkv()));
    }

    private void dxz()
    {
        er top = doh.B725188A();
        er below = doh.B725188A();
        doh.fuu(new dg(below.fks(), top.fkv()));

        er copy = doh.BE9367A9(-1).A516953F();
        int token = C6B59C2F.frq();
        er target = new dl(evh(token));
        doh.fuu(copy.fmb((Type)target.fks()));
    }

    private void C615B98B()
    {
        er top = doh.B725188A();
        object left = doh.B725188A().fks();
        object right = top.fks();

        int result;
        // This is reference equality on the boxed objects, so two equal boxed numbers do not
        // compare equal here.
        if (left == right)
        {
            result = -1212928732;
        }
        else
        {
            result = left == null ? 2014711952 : 0;
        }

        doh.fuu(new dq(result));
    }
}
