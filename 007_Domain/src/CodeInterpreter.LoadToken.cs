public partial class CodeInterpreter
{
    private void LoadToken()
    {
        ushort marker;
        int operand;
        do
        {
            // The int read here is the token that ResolveToken resolves below.
            operand = reader.ReadInt32F();
            marker = 0;
        }
        while (((byte)marker) != 0);
        stack.Push(new CodeInterpreter.ReferenceOperand(ResolveToken(operand)));
    }
    private void eha()
    {
        // The right operand comes off first because it was pushed last; the combined result
        // replaces both on the stack.
        CodeInterpreter.Operand right = stack.Pop();
        CodeInterpreter.Operand left = stack.Pop();
        stack.Push(CodeInterpreter.NativeIntOperand.CF377417(left, right));
    }
}
