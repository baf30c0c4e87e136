public partial class CodeInterpreter {
    private void AddThenNor() {
        CodeInterpreter.Operand top = stack.Pop();
        int check;
        uint left = stack.Pop().AsUInt32();
        byte seed;
        uint right = top.AsUInt32();
        do {
            seed = 58;
            CodeInterpreter.Operand sum = new CodeInterpreter.Int32Operand((int)((int)(left + right)));
            check = (((-820936934 & seed) > -71871579 ? 1 : 0)) - ((seed & seed) >>> (int)1220082345 % (int)seed ^ 297061884);
            CodeInterpreter.Operand operand = sum;
            left = ~stack.Pop().AsUInt32();
            right = ~operand.AsUInt32();
        } while (check == 0);
        // By De Morgan, ~x & ~sum equals ~(x | sum), so the pushed value is the NOT of the OR of
        // the last popped operand and the wrapped 32-bit sum.
        stack.Push(new CodeInterpreter.Int32Operand((int)(left & right)));
        return;
    }
    private void RemainderSingle() {
        CodeInterpreter.Operand top = stack.Pop();
        float divisor;
        // The first pop is the divisor. A zero divisor yields NaN, and the result takes the
        // dividend's sign.
        float dividend = stack.Pop().AsSingle();
        divisor = top.AsSingle();
        stack.Push(new CodeInterpreter.SingleOperand(dividend % divisor));
        return;
    }
}
