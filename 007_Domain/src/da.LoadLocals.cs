using System;

public partial class da
{
    private void far()
    {
        short index = C6B59C2F.fqx();
        da.er value = doh.BE9367A9(index);
        doh.fuu(value.A516953F());
        byte operand = C6B59C2F.frp();
        doh.fuu(new da.B4ADE732(operand));
        index = C6B59C2F.fqx();
        value = doh.BE9367A9(index);
        doh.fuu(value.A516953F());
    }

    private void fas()
    {
        da.er first = doh.B725188A();
        // The first pop takes the top of the stack, and this one takes the value beneath it. OR is
        // commutative, so the order does not change the result.
        uint left = ~doh.B725188A().D115032C();
        uint right = ~first.D115032C();
        // NAND of the two popped values, since ~a | ~b equals ~(a & b). For example, 0xF0 and 0x3C
        // give ~0x30.
        doh.fuu(new da.dq((int)(left | right)));
        short index = C6B59C2F.fqh();
        da.er value = doh.BE9367A9(index);
        doh.fuu(value.A516953F());
    }

    private void F21927B2()
    {
        short index = C6B59C2F.frc();
        da.er local = doh.BE9367A9(index);
        da.er target = local.A516953F();
        int token = C6B59C2F.C1AFEEA5();
        da.er type = new da.dl(evh(token));
        doh.fuu(target.fmb((Type)type.fks()));
        index = C6B59C2F.frc();
        local = doh.BE9367A9(index);
        doh.fuu(local.A516953F());
        index = C6B59C2F.frc();
        local = doh.BE9367A9(index);
        doh.fuu(local.A516953F());
    }

    private void E20CF437()
    {
        da.er first = doh.B725188A();
        // The sum is computed unsigned and cast back to int, so overflow wraps around instead of
        // throwing. For example, 0x7FFFFFFF + 1 stores int.MinValue.
        uint left = doh.B725188A().D115032C();
        uint right = first.D115032C();
        da.er sum = new da.dq((int)(left + right));
        short index = C6B59C2F.frc();
        doh.fus(index, sum);
        int value = C6B59C2F.C1AFEEA5();
        doh.fuu(new da.dq(value));
    }

    private void fat()
    {
        da.er first = doh.B725188A();
        uint left = ~doh.B725188A().D115032C();
        uint right = ~first.D115032C();
        da.er result = new da.dq((int)(left | right));
        left = ~doh.B725188A().D115032C();
        // Inverting the earlier NAND gives a & b, so the final push is ~c | (a & b), where c is
        // the third value popped.
        right = ~result.D115032C();
        doh.fuu(new da.dq((int)(left | right)));
    }

    private void E1802EAD()
    {
        da.er target = doh.B725188A();
        da.er owner = target.fll();
        byte operand = C6B59C2F.fqt();
        da.er value = new da.B4ADE732(operand);
        doh.fuu(new da.dg(owner.fks(), value.fkv()));
    }

    private void fav()
    {
        short index = C6B59C2F.B13BA981();
        da.er value = doh.B725188A();
        doh.fus(index, value);
        index = C6B59C2F.B13BA981();
        value = doh.BE9367A9(index);
        doh.fuu(value.A516953F());
        index = C6B59C2F.B13BA981();
        value = doh.BE9367A9(index);
        doh.fuu(value.A516953F());
        int token = C6B59C2F.D2BCBF04();
        doh.fuu(new da.dl(evh(token)));
    }

    private void faw()
    {
        da.er target = doh.B725188A();
        da.er value = doh.B725188A();
        // The popped target supplies the first argument and the value popped after it is wrapped.
        // Swapping the two pops would swap these roles.
        da.er wrapped = new da.DF8F620E(target.fks(), value);
        da.er owner = wrapped.fll();
        short index = C6B59C2F.fqh();
        doh.fus(index, owner);
        int result = C6B59C2F.BB002A9A();
        doh.fuu(new da.dq(result));
    }

    private void fax()
    {
        int token = C6B59C2F.fqm();
        da.er type = new da.dl(evh(token));
        da.er handler = new da.C52D8209(type.fks(), this);
        da.er value = doh.B725188A();
        handler.fku(value);
    }

    private void fay()
    {
        short index = C6B59C2F.frc();
        da.er value = doh.BE9367A9(index);
        doh.fuu(value.A516953F());
        int constant = C6B59C2F.C1AFEEA5();
        doh.fuu(new da.dq(constant));
    }

    private unsafe void AF12658A()
    {
        int bits = C6B59C2F.BB002A9A();
        // This reinterprets the raw bit pattern without any numeric conversion. For example,
        // 0x3F800000 pushes 1.0f, not 1065353216.0f.
        doh.fuu(new da.ep(*(float*)&bits));
    }
}
