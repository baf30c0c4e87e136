public partial class CodeInterpreter {
    private void DivideSingle() {
        // The divisor is on top of the stack, so it is popped before the dividend.
        CodeInterpreter.Operand divisorValue = stack.Pop();
        float dividend = stack.Pop().AsSingle();
        float divisor = divisorValue.AsSingle();
        stack.Push(new CodeInterpreter.SingleOperand(dividend / divisor));
    }
    private void Nor() {
        CodeInterpreter.Operand rightValue = stack.Pop();
        // By De Morgan, ~a & ~b equals ~(a | b), which gives NOR.
        uint left = ~stack.Pop().AsUInt32();
        uint right = ~rightValue.AsUInt32();
        stack.Push(new CodeInterpreter.Int32Operand((int)(left & right)));
    }
    private void ShiftRightUnsignedThenPushSByte() {
        CodeInterpreter.Operand shiftValue = stack.Pop();
        uint value = stack.Pop().AsUInt32();
        int shift = shiftValue.AsInt32();
        // Shifting as uint fills with zeros, and C# uses only the low five bits of the shift
        // count.
        stack.Push(new CodeInterpreter.Int32Operand((int)(value >> shift)));
        byte operand = reader.ReadByteA();
        stack.Push(new CodeInterpreter.SByteOperand((sbyte)operand));
    }
}
