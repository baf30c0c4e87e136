namespace Controller.API;
public partial class InstructionInterpreter
{
    private void E8B2BA2E()
    {
        // The top of the stack is the shift count, and the value to shift lies beneath it.
        H3093623 shiftOperand = frame.Pop();
        uint value = frame.Pop().P51CE184();
        int shift = shiftOperand.I71CC295();
        // Only the low five bits of the count are used, so a shift of 33 moves by 1. The value is
        // unsigned, so the vacated high bits are filled with zeros.
        H3093623 result = new OB903235((int)(value >> (shift & 31)));
        short index = -4;
        frame.SetSlot(index, result);
        index = operands.ReadInt16H();
        H3093623 local = frame.GetSlot(index);
        frame.Push(local.J0AC49B1());
        index = operands.ReadInt16H();
        local = frame.GetSlot(index);
        frame.Push(local.J0AC49B1());
    }

    private void CDBABE87()
    {
        H3093623 right = frame.Pop();
        int left = ~frame.Pop().I71CC295();
        int rightInverted = ~right.I71CC295();
        // By De Morgan, ~a & ~b equals ~(a | b), so this stores the NOR of the two values.
        H3093623 result = new OB903235(left & rightInverted);
        short index = operands.ReadInt16E();
        frame.SetSlot(index, result);
        // This popped value is discarded.
        frame.Pop();
        index = operands.ReadInt16E();
        H3093623 local = frame.GetSlot(index).J0AC49B1();
        left = ~frame.Pop().I71CC295();
        rightInverted = ~local.I71CC295();
        // By De Morgan, ~a | ~b equals ~(a & b), so this pushes the NAND of the two values.
        frame.Push(new OB903235(left | rightInverted));
    }

    private void E31EC68A()
    {
        short index = operands.ReadInt16D();
        H3093623 value = frame.Pop();
        frame.SetSlot(index, value);
    }

    private void ID961238()
    {
        frame.Pop();
        byte constant = operands.ReadByteB();
        frame.Push(new NA34A51B(constant));
        short index = -1;
        H3093623 local = frame.GetSlot(index);
        frame.Push(local.J0AC49B1());
        int operand = operands.ReadInt32G();
        H3093623 value = new O409CD26(ResolveToken(operand));
        index = operands.ReadInt16J();
        frame.SetSlot(index, value);
    }

    private void G38D3611()
    {
        H3093623 right = frame.Pop();
        ulong left = frame.Pop().D2ABD137();
        ulong rightValue = right.D2ABD137();
        int flags = 0;
        // Both values are compared as unsigned 64-bit numbers. When left is greater, flags stays
        // 0.
        if (left == rightValue)
        {
            flags = 698045572;
        }
        else if (left < rightValue)
        {
            flags = -2145332991;
        }
        frame.Push(new OB903235(flags));
    }

    private void P13B0105()
    {
        H3093623 right = frame.Pop();
        int left = frame.Pop().I71CC295();
        int rightValue = right.I71CC295();
        // In an unchecked context, int.MaxValue + 1 wraps to int.MinValue.
        H3093623 sum = new OB903235(left + rightValue);
        short index = operands.ReadInt16J();
        frame.SetSlot(index, sum);
        index = operands.ReadInt16J();
        H3093623 local = frame.GetSlot(index);
        frame.Push(local.J0AC49B1());
        index = operands.ReadInt16J();
        local = frame.GetSlot(index);
        frame.Push(local.J0AC49B1());
    }

    private void J02F1F91()
    {
        H3093623 right = frame.Pop();
        int left = frame.Pop().I71CC295();
        int rightValue = right.I71CC295();
        frame.Push(new OB903235(left + rightValue));
        short index = operands.ReadInt16F();
        H3093623 copy = frame.GetSlot(index).J0AC49B1();
        byte constant = operands.ReadByteF();
        H3093623 operand = new NA34A51B(constant);
        frame.Push(OB903235.G0205238(copy, operand));
        index = operands.ReadInt16F();
        H3093623 local = frame.GetSlot(index);
        frame.Push(local.J0AC49B1());
    }

    private void D8BC6221()
    {
        int operand = operands.ReadInt32G();
        H3093623 operandValue = new OB903235(operand);
        int value = frame.Pop().I71CC295();
        int addend = operandValue.I71CC295();
        frame.Push(new OB903235(value + addend));
    }

    private void A68FA5A7()
    {
        byte first = operands.ReadByteB();
        // Casting to sbyte sign-extends the first byte, so 0xFF counts as -1. The second byte
        // stays unsigned, so 0xFF counts as 255.
        H3093623 left = new J589CB39((sbyte)first);
        byte second = operands.ReadByteB();
        H3093623 right = new NA34A51B(second);
        long leftValue = left.B403AAB2();
        long rightValue = right.B403AAB2();
        frame.Push(new M6A18202(leftValue + rightValue));
    }
}
