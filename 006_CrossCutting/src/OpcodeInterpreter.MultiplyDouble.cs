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
            OpcodeInterpreter.E5349B3B top = M0BBCEBC.O18C4A84();
            left = M0BBCEBC.O18C4A84().A6A50E1E();
            right = top.A6A50E1E();
            M0BBCEBC.JF88D9AC(new OpcodeInterpreter.AB0C0D93(left * right));
        }
    }
}
