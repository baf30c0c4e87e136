public partial class da
{
    private void eio()
    {
        short index = this.C6B59C2F.fqx();
        da.er value = this.doh.BE9367A9(index).A516953F();
        da.er zero = new da.B4ADE732((byte)0);
        da.er pair = new da.dg(value.fks(), zero.fkv());
        this.doh.fuu(pair.fll());
        int code = this.C6B59C2F.frj();
        this.doh.fuu(new da.dl(evh(code)));
    }

    private void eip()
    {
        short index = this.C6B59C2F.A11A092B();
        da.er value = this.doh.BE9367A9(index).A516953F();
        uint left = ~this.doh.B725188A().D115032C();
        uint right = ~value.D115032C();
        // ~a | ~b equals ~(a & b), so this pushes the bitwise NAND of the slot value and the
        // popped top value.
        da.er combined = new da.dq((int)(left | right));
        uint top = this.doh.B725188A().D115032C();
        uint other = combined.D115032C();
        // The NAND result is added with unsigned wrap-around, so overflow is discarded rather than
        // raised.
        this.doh.fuu(new da.dq((int)(top + other)));
    }

    private void eiq()
    {
        byte count = this.C6B59C2F.fqt();
        // This is a do-while on a byte, so at least one value is always popped; a count of 0 wraps
        // to 255 after the first pop, giving 256 pops.
        do
        {
            this.doh.B725188A();
            count--;
        }
        while (count != 0);
        int value = this.C6B59C2F.B687A724();
        this.doh.fuu(new da.dq(value));
        da.er item = this.doh.BE9367A9((short)-2);
        this.doh.fuu(item.A516953F());
    }

    private void CA9FB32C()
    {
        da.er first = this.doh.B725188A();
        // The top value is popped first and becomes the right operand, so the operand order
        // matches push order. The result is NAND, e.g. 0xF0 and 0x3C give ~0x30.
        uint left = ~this.doh.B725188A().D115032C();
        uint right = ~first.D115032C();
        da.er combined = new da.dq((int)(left | right));
        short index = this.C6B59C2F.B13BA981();
        this.doh.fus(index, combined);
        this.doh.B725188A();
        int code = this.C6B59C2F.D2BCBF04();
        this.doh.fuu(new da.dl(evh(code)));
        code = this.C6B59C2F.D2BCBF04();
        this.doh.fuu(new da.dl(evh(code)));
    }

    private void eir()
    {
        // The top of the stack holds the second operand, so it is popped before the left one.
        da.er right = this.doh.B725188A();
        da.er left = this.doh.B725188A();
        this.doh.fuu(da.dq.A13DE784(left, right));
    }

    private void C23A161A()
    {
        da.er right = this.doh.B725188A();
        da.er left = this.doh.B725188A();
        this.doh.fuu(da.dq.EE15DF27(left, right));
        byte value = this.C6B59C2F.C53278A2();
        this.doh.fuu(new da.B4ADE732(value));
    }

    private void eis()
    {
        short index = this.C6B59C2F.fqf();
        da.er item = this.doh.BE9367A9(index);
        this.doh.fuu(item.A516953F());
        byte value = this.C6B59C2F.frf();
        this.doh.fuu(new da.B4ADE732(value));
    }

    private void eit()
    {
        this.doh.B725188A();
        int code = this.C6B59C2F.BB002A9A();
        this.doh.fuu(new da.dl(evh(code)));
        code = this.C6B59C2F.BB002A9A();
        this.doh.fuu(new da.dl(evh(code)));
    }

    private void eiu()
    {
        da.er first = this.doh.B725188A();
        uint left = ~this.doh.B725188A().D115032C();
        uint right = ~first.D115032C();
        da.er combined = new da.dq((int)(left | right));
        short index = this.C6B59C2F.fqh();
        this.doh.fus(index, combined);
    }

    private void C603E8AF()
    {
        da.er first = this.doh.B725188A();
        object left = this.doh.B725188A().fks();
        object right = first.fks();
        int result;
        // Both operands are typed object, so == compares references; two equal boxed values in
        // separate boxes count as different.
        if (left == right)
        {
            result = -502078397;
        }
        else if (left != null)
        {
            result = 0;
        }
        else
        {
            result = -1935564271;
        }
        this.doh.fuu(new da.dq(result));
    }

    private void eiw()
    {
        da.er first = this.doh.B725188A();
        uint left = this.doh.B725188A().D115032C();
        uint right = first.D115032C();
        // uint addition wraps silently on overflow before the result is stored in the slot.
        da.er sum = new da.dq((int)(left + right));
        short index = this.C6B59C2F.fqf();
        this.doh.fus(index, sum);
        int code = this.C6B59C2F.fre();
        this.doh.fuu(new da.dl(evh(code)));
    }

    private void F508C0A3()
    {
        byte count = this.C6B59C2F.CB826B9E();
        // As a do-while on a byte, at least one slot is always pushed; a count of 0 wraps and
        // pushes 256 slots.
        do
        {
            short index = this.C6B59C2F.frc();
            da.er item = this.doh.BE9367A9(index);
            this.doh.fuu(item.A516953F());
            count--;
        }
        while (count != 0);
        da.er right = this.doh.B725188A();
        da.er left = this.doh.B725188A();
        this.doh.fuu(da.dq.fmo(left, right));
    }
}
