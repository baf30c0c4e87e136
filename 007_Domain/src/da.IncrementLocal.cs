using System;

public partial class da
{
    private void F00ECB11()
    {
        short index = C6B59C2F.fqx();
        da.er local = doh.BE9367A9(index);
        da.er current = local.A516953F();
        byte increment = C6B59C2F.frp();
        da.er amount = new da.B4ADE732(increment);
        uint left = current.D115032C();
        uint right = amount.D115032C();
        // The sum is taken on uint, so overflow wraps modulo 2^32 and is reinterpreted as int with
        // no exception.
        da.er sum = new da.dq((int)(left + right));
        index = C6B59C2F.fqx();
        doh.fus(index, sum);
    }

    private void drf()
    {
        da.er first = doh.B725188A();
        // The right operand is popped first, so the stack order is left below right. ~a | ~b
        // equals ~(a & b), so this pushes the bitwise NAND of the two values.
        uint notSecond = ~doh.B725188A().D115032C();
        uint notFirst = ~first.D115032C();
        doh.fuu(new da.dq((int)(notSecond | notFirst)));

        short index = C6B59C2F.frd();
        da.er local = doh.BE9367A9(index);
        da.er value = local.A516953F();
        // ~a & ~b equals ~(a | b), so this pushes the bitwise NOR of the popped value and the
        // local.
        notSecond = ~doh.B725188A().D115032C();
        notFirst = ~value.D115032C();
        doh.fuu(new da.dq((int)(notSecond & notFirst)));

        local = doh.BE9367A9(-2);
        doh.fuu(local.A516953F());
    }

    private void E1B3E8AE()
    {
        int token = C6B59C2F.frq();
        da.er targetType = new da.dl(evh(token));
        da.er value = doh.B725188A();
        doh.fuu(value.fmb((Type)targetType.fks()));
        token = C6B59C2F.frq();
        doh.fuu(new da.dl(evh(token)));
    }

    private void F4A26E91()
    {
        // The popped value is discarded; only the pushes that follow reach the stack.
        doh.B725188A();
        doh.fuu(new da.B4ADE732((byte)0));
        int value = C6B59C2F.frj();
        doh.fuu(new da.dq(value));
    }

    private void F81E149D()
    {
        da.er right = doh.B725188A();
        float leftValue = doh.B725188A().flh();
        float rightValue = right.flh();
        int result = 0;
        // A NaN operand fails both tests and yields 0, the same as greater-than.
        if (leftValue == rightValue)
        {
            result = 1183239976;
        }
        else if (leftValue < rightValue)
        {
            result = -1447113470;
        }
        doh.fuu(new da.dq(result));
    }

    private void drg()
    {
        short index = C6B59C2F.fqf();
        da.er local = doh.BE9367A9(index);
        da.er value = local.A516953F();
        index = C6B59C2F.fqf();
        doh.fus(index, value);
        int operand = C6B59C2F.fre();
        new da.dq(operand);
    }

    private void drh()
    {
        byte operand = C6B59C2F.frp();
        // The byte operand is reinterpreted as signed, so 0xFF adds -1 rather than 255.
        da.er addend = new da.dh((sbyte)operand);
        uint top = doh.B725188A().D115032C();
        uint other = addend.D115032C();
        doh.fuu(new da.dq((int)(top + other)));

        da.er local = doh.BE9367A9(-1);
        doh.fuu(local.A516953F());

        int value = C6B59C2F.frj();
        doh.fuu(new da.dq(value));
    }

    private void D6BCED85()
    {
        short index = C6B59C2F.FA8AF790();
        da.er value = doh.B725188A();
        doh.fus(index, value);

        da.er shiftValue = doh.B725188A();
        long number = doh.B725188A().fkt();
        int shift = shiftValue.fkv();
        // Masking with 63 keeps the shift count in 0..63, e.g. a count of 65 shifts by 1.
        da.er shifted = new da.E526B01C(number << (shift & 63));
        index = C6B59C2F.FA8AF790();
        doh.fus(index, shifted);
    }
}
