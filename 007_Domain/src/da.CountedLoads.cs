using System.ComponentModel.DataAnnotations;

public partial class da
{
    private void efu()
    {
        // The right operand is on top of the stack, so it must be popped before the left one.
        da.er right = doh.B725188A();
        uint left = ~doh.B725188A().D115032C();
        uint rightInverted = ~right.D115032C();
        // ~left | ~right is the bitwise NAND of the two popped values, e.g. 0xF0 and 0x3C give
        // ~0x30.
        doh.fuu(new da.dq((int)(left | rightInverted)));
        byte count = C6B59C2F.fqk();
        // Do-while runs the body before testing, so a count of 0 wraps the byte and loads 256
        // locals.
        do
        {
            short index = C6B59C2F.B13BA981();
            da.er local = doh.BE9367A9(index);
            doh.fuu(local.A516953F());
            count--;
        }
        while (count != 0);
        right = doh.B725188A();
        left = ~doh.B725188A().D115032C();
        rightInverted = ~right.D115032C();
        // ~left & ~right is the bitwise NOR of the two popped values.
        doh.fuu(new da.dq((int)(left & rightInverted)));
        short lastIndex = C6B59C2F.B13BA981();
        da.er lastLocal = doh.BE9367A9(lastIndex);
        doh.fuu(lastLocal.A516953F());
    }

    private void BE2547A4()
    {
        short index = C6B59C2F.FA8AF790();
        da.er local = doh.BE9367A9(index);
        da.er copy = local.A516953F();
        byte value = C6B59C2F.C53278A2();
        da.er operand = new da.B4ADE732(value);
        doh.fuu(da.dq.D896231E(copy, operand));
    }

    private void efv()
    {
        // Slot 8 is fixed rather than read from the instruction stream.
        da.er local = doh.BE9367A9(8);
        doh.fuu(local.A516953F());
        byte value = C6B59C2F.CB826B9E();
        doh.fuu(new da.B4ADE732(value));
        da.er scratch = doh.BE9367A9(-1);
        da.er copy = scratch.A516953F();
        uint top = ~doh.B725188A().D115032C();
        uint copyInverted = ~copy.D115032C();
        doh.fuu(new da.dq((int)(top | copyInverted)));
    }

    private void efw()
    {
        da.er right = doh.B725188A();
        float left = doh.B725188A().flh();
        float rightValue = right.flh();
        doh.fuu(new da.ep(left * rightValue));
    }

    private void efx()
    {
        // Target is on top of the stack, source below it, and a third value is discarded after the
        // copy.
        da.er target = doh.B725188A();
        da.er source = doh.B725188A();
        target.fku(source);
        doh.B725188A();
        C6B59C2F.fqs();
    }

    private void efy()
    {
        doh.B725188A();
        int value = C6B59C2F.frj();
        doh.fuu(new da.dq(value));
    }

    private void efz()
    {
        da.er right = doh.B725188A();
        uint left = doh.B725188A().D115032C();
        uint rightValue = right.D115032C();
        // Addition is done on uint so an overflow wraps modulo 2^32 instead of throwing.
        doh.fuu(new da.dq((int)(left + rightValue)));
        int operand = C6B59C2F.EF207F91();
        doh.fuu(new da.dq(operand));
        short index = C6B59C2F.A11A092B();
        da.er local = doh.BE9367A9(index);
        doh.fuu(local.A516953F());
        da.er scratch = doh.BE9367A9(-1);
        da.er copy = scratch.A516953F();
        left = ~doh.B725188A().D115032C();
        rightValue = ~copy.D115032C();
        doh.fuu(new da.dq((int)(left & rightValue)));
    }

    private void ega()
    {
        doh.B725188A();
        doh.B725188A();
    }

    private void egb()
    {
        da.er right = doh.B725188A();
        ulong left = ~doh.B725188A().F335E5B9();
        ulong rightInverted = ~right.F335E5B9();
        doh.fuu(new da.E526B01C((long)(left | rightInverted)));
        byte count = C6B59C2F.frf();
        // Same wrap rule: a count of 0 loads 256 locals.
        do
        {
            short index = C6B59C2F.fqf();
            da.er local = doh.BE9367A9(index);
            doh.fuu(local.A516953F());
            count--;
        }
        while (count != 0);
        right = doh.B725188A();
        left = ~doh.B725188A().F335E5B9();
        rightInverted = ~right.F335E5B9();
        da.er combined = new da.E526B01C((long)(left | rightInverted));
        ulong popped = ~doh.B725188A().F335E5B9();
        ulong combinedInverted = ~combined.F335E5B9();
        // Combined already equals left & right, so this pushes ~popped & left & right.
        doh.fuu(new da.E526B01C((long)(popped & combinedInverted)));
    }

    private void egc()
    {
        da.er right = doh.B725188A();
        da.er left = doh.B725188A();
        // When frt is 4 both operands are compared as 32-bit unsigned values, otherwise as 64-bit,
        // so negative signed values sort above positive ones.
        ulong leftValue = da.er.frt == 4 ? left.D115032C() : left.F335E5B9();
        ulong rightValue = da.er.frt == 4 ? right.D115032C() : right.F335E5B9();
        // Result stays 0 only when left is greater than right.
        int result = 0;
        if (leftValue == rightValue)
        {
            result = -829358167;
        }
        else if (leftValue < rightValue)
        {
            result = -466860126;
        }
        doh.fuu(new da.dq(result));
    }

    private void egd()
    {
        long value = C6B59C2F.fqn();
        doh.fuu(new da.E526B01C(value));
    }
}
