public partial class da
{
    private void PushInt16Operand()
    {
        short value = C6B59C2F.B13BA981();
        doh.fuu(new D7861704(value));
    }

    private void StoreAndPushInt32()
    {
        // The store index is read before the stored value is popped, so the operand stream
        // advances before the stack changes.
        short index = C6B59C2F.fqh();
        er value = doh.B725188A();
        doh.fus(index, value);
        // The 32-bit operand follows the store index in the stream; reordering these reads would
        // misparse the instruction.
        int operand = C6B59C2F.BB002A9A();
        doh.fuu(new dq(operand));
    }

    private void PushByteAndResolvedOperands()
    {
        byte value = C6B59C2F.F883F5AF();
        doh.fuu(new B4ADE732(value));
        int token = C6B59C2F.fqs();
        doh.fuu(new dl(evh(token)));
    }
}
