/*
 * Pops two values from the frame, multiplies them as doubles and pushes the product back.
 */
using Domain;

public partial class OpcodeInterpreter
{
    private void ExecuteMultiplyDouble()
    {
        double right, left;
        short guard = -1526;
        if (guard != 0)
        {
            // The first pop is the right operand, so the value pushed earlier becomes the left
            // operand.
            OpcodeInterpreter.ValueHolder top = _frame.Pop();
            left = _frame.Pop().ToDouble();
            right = top.ToDouble();
            _frame.Push(new OpcodeInterpreter.DoubleHolder(left * right));
        }
    }
}
