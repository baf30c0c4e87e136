public partial class MethodInterpreter
{
    private void CompareUnsigned()
    {
        ulong right, left;
        int result;
        // The top of the stack holds the right operand, so it is popped first; swapping the pops
        // would invert the less-than outcome.
        MethodInterpreter.StackValue top = frame.Pop();
        left = frame.Pop().ToUInt64();
        right = top.ToUInt64();
        // Zero stays only when left exceeds right as unsigned 64-bit values.
        result = 0;
        if (left == right)
        {
            result = 1526767928;
        }
        else
        {
            if (left < right)
            {
                result = -383278799;
            }
        }

        frame.Push(new MethodInterpreter.Int32Value(result));
    }
}
