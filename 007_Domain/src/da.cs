public partial class da
{
    private void dqo()
    {
        short operand = this.C6B59C2F.fqh();
        // The ushort cast keeps the bits, so operand -1 becomes 65535.
        this.doh.fuu(new da.db((ushort)operand));
        operand = this.C6B59C2F.fqh();
        da.er local = this.doh.BE9367A9(operand);
        this.doh.fuu(local.A516953F());
    }

    private void dqp()
    {
        short operand = this.C6B59C2F.frc();
        da.er local = this.doh.BE9367A9(operand);
        da.er copy = local.A516953F();
        uint left = ~this.doh.B725188A().D115032C();
        uint right = ~copy.D115032C();
        // By De Morgan this pushes ~(popped & local), a bitwise NAND.
        this.doh.fuu(new da.dq((int)(left | right)));
    }
}
