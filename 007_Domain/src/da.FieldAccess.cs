using System;

public partial class da
{
    private void CopyLocalThenConvert()
    {
        // Operands are read from the instruction stream in a fixed order, so reordering these
        // reads shifts every later operand.
        short sourceIndex = this.C6B59C2F.frc();
        da.er copy = this.doh.BE9367A9(sourceIndex).A516953F();
        short targetIndex = this.C6B59C2F.frc();
        this.doh.fus(targetIndex, copy);
        int token = this.C6B59C2F.C1AFEEA5();
        da.er type = new da.dl(this.evh(token));
        da.er value = this.doh.B725188A();
        this.doh.fuu(value.fmb((Type)type.fks()));
    }

    private void PushReservedLocalAndInteger()
    {
        da.er local = this.doh.BE9367A9(-1);
        this.doh.fuu(local.A516953F());
        int value = this.C6B59C2F.BB002A9A();
        this.doh.fuu(new da.dq(value));
    }

    private void LoadIndirectAndCombineLocal()
    {
        byte set = 1;
        byte mask = 4;
        da.er address = this.doh.B725188A();
        this.doh.fuu(address.fll());
        this.doh.fuu(new da.B4ADE732(set));
        short index = this.C6B59C2F.F7B1BFB1();
        da.er copy = this.doh.BE9367A9(index).A516953F();
        this.doh.fuu(da.dq.fmi(copy, new da.B4ADE732(mask)));
    }

    private void StoreSumToField()
    {
        da.er right = this.doh.B725188A();
        // The right operand was taken first, so this one is the value that sat beneath it.
        uint left = this.doh.B725188A().D115032C();
        // The addition is done as uint and then cast, so overflow wraps instead of throwing. For
        // example, 0xFFFFFFFF + 1 gives 0.
        da.er sum = new da.dq((int)(left + right.D115032C()));
        // The field token is read only after the sum is computed, so the stack operands are
        // consumed before the stream operand.
        int token = this.C6B59C2F.frj();
        da.er field = new da.dl(this.evh(token));
        da.er reference = new da.C52D8209(field.fks(), this);
        reference.fku(sum);
    }

    private void StoreToField()
    {
        int token = this.C6B59C2F.frq();
        da.er field = new da.dl(this.evh(token));
        da.er reference = new da.C52D8209(field.fks(), this);
        da.er value = this.doh.B725188A();
        reference.fku(value);
    }

    private void LoadInstanceFieldAndConvert()
    {
        int fieldToken = this.C6B59C2F.C1AFEEA5();
        da.er field = new da.dl(this.evh(fieldToken));
        da.er instance = this.doh.B725188A();
        da.er reference = new da.DF8F620E(field.fks(), instance);
        da.er value = reference.fll();
        int typeToken = this.C6B59C2F.C1AFEEA5();
        da.er type = new da.dl(this.evh(typeToken));
        this.doh.fuu(value.fmb((Type)type.fks()));
    }

    private void PushDouble()
    {
        long bits = this.C6B59C2F.fqv();
        // The raw 64 bits are reinterpreted, not converted. For example, bits 0x3FF0000000000000
        // give 1.0.
        this.doh.fuu(new da.ef(BitConverter.Int64BitsToDouble(bits)));
    }

    private void PushIntegerAndLocals()
    {
        int value = this.C6B59C2F.fqm();
        this.doh.fuu(new da.dq(value));
        short index = this.C6B59C2F.FA8AF790();
        this.doh.fuu(this.doh.BE9367A9(index).A516953F());
        this.doh.fuu(this.doh.BE9367A9(-1).A516953F());
    }

    private void PushLocalIntegerLocal()
    {
        short firstIndex = this.C6B59C2F.FA8AF790();
        this.doh.fuu(this.doh.BE9367A9(firstIndex).A516953F());
        int value = this.C6B59C2F.fqm();
        this.doh.fuu(new da.dq(value));
        short secondIndex = this.C6B59C2F.FA8AF790();
        this.doh.fuu(this.doh.BE9367A9(secondIndex).A516953F());
    }

    private void AddThreeLongs()
    {
        da.er first = this.doh.B725188A();
        ulong second = this.doh.B725188A().F335E5B9();
        // Unsigned 64-bit addition wraps without checks. For example, ulong.MaxValue + 1 gives 0,
        // which is then cast back to long.
        da.er subtotal = new da.E526B01C((long)(second + first.F335E5B9()));
        ulong third = this.doh.B725188A().F335E5B9();
        this.doh.fuu(new da.E526B01C((long)(third + subtotal.F335E5B9())));
    }

    private void PushLong()
    {
        long value = this.C6B59C2F.CDAE7B3C();
        this.doh.fuu(new da.E526B01C(value));
    }

    private void ConvertAndStoreLocal()
    {
        // The type sits above the value, so it is taken first. Swapping these two lines would try
        // to convert the type itself.
        da.er type = this.doh.B725188A();
        da.er value = this.doh.B725188A();
        da.er converted = value.fmb((Type)type.fks());
        short index = this.C6B59C2F.frd();
        this.doh.fus(index, converted);
    }
}
