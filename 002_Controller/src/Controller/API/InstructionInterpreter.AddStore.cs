namespace Controller.API;
public partial class InstructionInterpreter
{
    private void E8B2BA2E()
    {
        // The top of the stack is the shift count, and the value to shift lies beneath it.
        H3093623 shiftOperand = G9B1699A.O1A3C883();
        uint value = G9B1699A.O1A3C883().P51CE184();
        int shift = shiftOperand.I71CC295();
        // Only the low five bits of the count are used, so a shift of 33 moves by 1. The value is
        // unsigned, so the vacated high bits are filled with zeros.
        H3093623 result = new OB903235((int)(value >> (shift & 31)));
        short index = -4;
        G9B1699A.JEB90837(index, result);
        index = M192F589.J80AAB1A();
        H3093623 local = G9B1699A.C60C15B0(index);
        G9B1699A.MC1E5C17(local.J0AC49B1());
        index = M192F589.J80AAB1A();
        local = G9B1699A.C60C15B0(index);
        G9B1699A.MC1E5C17(local.J0AC49B1());
    }

    private void CDBABE87()
    {
        H3093623 right = G9B1699A.O1A3C883();
        int left = ~G9B1699A.O1A3C883().I71CC295();
        int rightInverted = ~right.I71CC295();
        // By De Morgan, ~a & ~b equals ~(a | b), so this stores the NOR of the two values.
        H3093623 result = new OB903235(left & rightInverted);
        short index = M192F589.G93A760D();
        G9B1699A.JEB90837(index, result);
        // This popped value is discarded.
        G9B1699A.O1A3C883();
        index = M192F589.G93A760D();
        H3093623 local = G9B1699A.C60C15B0(index).J0AC49B1();
        left = ~G9B1699A.O1A3C883().I71CC295();
        rightInverted = ~local.I71CC295();
        // By De Morgan, ~a | ~b equals ~(a & b), so this pushes the NAND of the two values.
        G9B1699A.MC1E5C17(new OB903235(left | rightInverted));
    }

    private void E31EC68A()
    {
        short index = M192F589.F813FA99();
        H3093623 value = G9B1699A.O1A3C883();
        G9B1699A.JEB90837(index, value);
    }

    private void ID961238()
    {
        G9B1699A.O1A3C883();
        byte constant = M192F589.DB13600E();
        G9B1699A.MC1E5C17(new NA34A51B(constant));
        short index = -1;
        H3093623 local = G9B1699A.C60C15B0(index);
        G9B1699A.MC1E5C17(local.J0AC49B1());
        int operand = M192F589.N308688F();
        H3093623 value = new O409CD26(JBABBCA9(operand));
        index = M192F589.M41A0E9A();
        G9B1699A.JEB90837(index, value);
    }

    private void G38D3611()
    {
        H3093623 right = G9B1699A.O1A3C883();
        ulong left = G9B1699A.O1A3C883().D2ABD137();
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
        G9B1699A.MC1E5C17(new OB903235(flags));
    }

    private void P13B0105()
    {
        H3093623 right = G9B1699A.O1A3C883();
        int left = G9B1699A.O1A3C883().I71CC295();
        int rightValue = right.I71CC295();
        // In an unchecked context, int.MaxValue + 1 wraps to int.MinValue.
        H3093623 sum = new OB903235(left + rightValue);
        short index = M192F589.M41A0E9A();
        G9B1699A.JEB90837(index, sum);
        index = M192F589.M41A0E9A();
        H3093623 local = G9B1699A.C60C15B0(index);
        G9B1699A.MC1E5C17(local.J0AC49B1());
        index = M192F589.M41A0E9A();
        local = G9B1699A.C60C15B0(index);
        G9B1699A.MC1E5C17(local.J0AC49B1());
    }

    private void J02F1F91()
    {
        H3093623 right = G9B1699A.O1A3C883();
        int left = G9B1699A.O1A3C883().I71CC295();
        int rightValue = right.I71CC295();
        G9B1699A.MC1E5C17(new OB903235(left + rightValue));
        short index = M192F589.GD043329();
        H3093623 copy = G9B1699A.C60C15B0(index).J0AC49B1();
        byte constant = M192F589.I01EE03F();
        H3093623 operand = new NA34A51B(constant);
        G9B1699A.MC1E5C17(OB903235.G0205238(copy, operand));
        index = M192F589.GD043329();
        H3093623 local = G9B1699A.C60C15B0(index);
        G9B1699A.MC1E5C17(local.J0AC49B1());
    }

    private void D8BC6221()
    {
        int operand = M192F589.N308688F();
        H3093623 operandValue = new OB903235(operand);
        int value = G9B1699A.O1A3C883().I71CC295();
        int addend = operandValue.I71CC295();
        G9B1699A.MC1E5C17(new OB903235(value + addend));
    }

    private void A68FA5A7()
    {
        byte first = M192F589.DB13600E();
        // Casting to sbyte sign-extends the first byte, so 0xFF counts as -1. The second byte
        // stays unsigned, so 0xFF counts as 255.
        H3093623 left = new J589CB39((sbyte)first);
        byte second = M192F589.DB13600E();
        H3093623 right = new NA34A51B(second);
        long leftValue = left.B403AAB2();
        long rightValue = right.B403AAB2();
        G9B1699A.MC1E5C17(new M6A18202(leftValue + rightValue));
    }
}
