using Domain;

public partial class OpcodeInterpreter
{
    private void D9395221()
    {
        double right, left;
        short guard = -1526;
        if (guard != 0)
        {
            // The first pop is the top of stack and becomes the right operand; the second becomes
            // the left.
            OpcodeInterpreter.E5349B3B top = _frame.Pop();
            left = _frame.Pop().A6A50E1E();
            right = top.A6A50E1E();
            _frame.Push(new OpcodeInterpreter.AB0C0D93(left * right));
        }
    }
}
