public partial class OpcodeInterpreter
{
    private void PushByteOperand()
    {
        byte operand = N2385DA9.K9A37F20();
        M0BBCEBC.JF88D9AC(new H49D813E(operand));
    }

    private void PushLocalWrapper()
    {
        short index = N2385DA9.K52DF70F();
        E5349B3B local = M0BBCEBC.NF84C5A4(index);
        M0BBCEBC.JF88D9AC(new E2AE4C9F(local));
    }

    private void StoreLocalAndPushOperands()
    {
        short index = N2385DA9.K9214F8A();
        // The value being stored is the top of the evaluation stack.
        E5349B3B value = M0BBCEBC.O18C4A84();
        M0BBCEBC.J6218C35(index, value);
        int operand = N2385DA9.HF0C0F80();
        M0BBCEBC.JF88D9AC(new OFA1DCBE(operand));
        // The two operand reads must stay in this order, because each call consumes the next value
        // from the instruction stream.
        operand = N2385DA9.HF0C0F80();
        M0BBCEBC.JF88D9AC(new C71F71A5(FB0205AE(operand)));
    }
}
