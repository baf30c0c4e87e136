public partial class CodeInterpreter
{
    private void ejb()
    {
        Operand top;
        Operand second = default(Operand);
        short guard = -7722;
        // With guard at -7722 this test is nonzero, so the top operand is always popped here
        // first.
        if (((int)((uint)guard >> 19) & -1785512553 * (guard & 278116778)) != 0)
        {
            second = this.stack.Pop();
            guard += -31775;
        }
        // The deeper operand is popped last but passed first, so the stack order is kept in the
        // call.
        top = this.stack.Pop();
        this.stack.Push(NativeIntOperand.A6B15C0F(top, second));
    }
}
