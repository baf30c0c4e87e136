namespace Controller.API;
public partial class InstructionInterpreter
{
  private void BF002692()
  {
    InstructionInterpreter.H3093623 right = this.G9B1699A.O1A3C883();
    int leftValue = this.G9B1699A.O1A3C883().I71CC295();
    int rightValue = right.I71CC295();
    this.G9B1699A.MC1E5C17(new InstructionInterpreter.OB903235(leftValue + rightValue));
    short index = this.M192F589.G93A760D();
    InstructionInterpreter.H3093623 local = this.G9B1699A.C60C15B0(index);
    this.G9B1699A.MC1E5C17(local.J0AC49B1());
  }

  private void G5A4180B()
  {
    InstructionInterpreter.H3093623 operand = this.G9B1699A.C60C15B0((short) -1).J0AC49B1();
    int first = ~this.G9B1699A.O1A3C883().I71CC295();
    int second = ~operand.I71CC295();
    InstructionInterpreter.H3093623 intermediate = new InstructionInterpreter.OB903235(first | second);
    first = ~this.G9B1699A.O1A3C883().I71CC295();
    second = ~intermediate.I71CC295();
    // Net result is x & operand & ~y, where x and y are the first and second O1A3C883 results;
    // x=6, operand=3, y=0 gives 2.
    this.G9B1699A.MC1E5C17(new InstructionInterpreter.OB903235(first & second));
  }

  private void I6325F0B()
  {
    InstructionInterpreter.H3093623 top = this.G9B1699A.O1A3C883();
    uint value = this.G9B1699A.O1A3C883().P51CE184();
    int shift = top.I71CC295();
    // A logical shift on uint: 0xFFFFFFF0 >> 4 gives 0x0FFFFFFF, not -1.
    InstructionInterpreter.H3093623 result = new InstructionInterpreter.OB903235((int) (value >> shift));
    short index = this.M192F589.I5AC782E();
    // The first inline index names the slot stored to, the second the slot pushed.
    this.G9B1699A.JEB90837(index, result);
    index = this.M192F589.I5AC782E();
    InstructionInterpreter.H3093623 local = this.G9B1699A.C60C15B0(index);
    this.G9B1699A.MC1E5C17(local.J0AC49B1());
  }

  private void M507B206()
  {
    short index = this.M192F589.F813FA99();
    InstructionInterpreter.H3093623 value = this.G9B1699A.O1A3C883();
    this.G9B1699A.JEB90837(index, value);
    byte operand = this.M192F589.M62CCB31();
    // The sbyte cast sign-extends the inline byte, so 0xFF adds -1 and 0x80 adds -128.
    InstructionInterpreter.H3093623 constant = new InstructionInterpreter.J589CB39((sbyte) operand);
    int leftValue = this.G9B1699A.O1A3C883().I71CC295();
    int rightValue = constant.I71CC295();
    this.G9B1699A.MC1E5C17(new InstructionInterpreter.OB903235(leftValue + rightValue));
  }

  private void F5AF5DA2()
  {
    short index = this.M192F589.CF0F8FB7();
    InstructionInterpreter.H3093623 local = this.G9B1699A.C60C15B0(index);
    InstructionInterpreter.H3093623 copy = local.J0AC49B1();
    int first = ~this.G9B1699A.O1A3C883().I71CC295();
    int second = ~copy.I71CC295();
    InstructionInterpreter.H3093623 intermediate = new InstructionInterpreter.OB903235(first & second);
    first = ~this.G9B1699A.O1A3C883().I71CC295();
    second = ~intermediate.I71CC295();
    // Net result is ~y & (x | copy); x=1, copy=4, y=0 gives 5, and any bit set in y is cleared.
    InstructionInterpreter.H3093623 result = new InstructionInterpreter.OB903235(first & second);
    index = this.M192F589.CF0F8FB7();
    this.G9B1699A.JEB90837(index, result);
  }

  private void LD0880A8()
  {
    InstructionInterpreter.H3093623 right = this.G9B1699A.O1A3C883();
    InstructionInterpreter.H3093623 left = this.G9B1699A.O1A3C883();
    long leftValue;
    long rightValue;
    // Only when K915479D is 4 are both sides compared as int; otherwise as long through B403AAB2.
    // The greater case yields 0.
    if (InstructionInterpreter.H3093623.K915479D == 4)
    {
      leftValue = left.I71CC295();
      rightValue = right.I71CC295();
    }
    else
    {
      leftValue = left.B403AAB2();
      rightValue = right.B403AAB2();
    }
    int result;
    if (leftValue == rightValue)
      result = 185127837;
    else if (leftValue < rightValue)
      result = -180983228;
    else
      result = 0;
    this.G9B1699A.MC1E5C17(new InstructionInterpreter.OB903235(result));
  }

  private void HEBFE7A2()
  {
    InstructionInterpreter.H3093623 top = this.G9B1699A.O1A3C883();
    int first = ~this.G9B1699A.O1A3C883().I71CC295();
    int second = ~top.I71CC295();
    InstructionInterpreter.H3093623 intermediate = new InstructionInterpreter.OB903235(first & second);
    byte operand = this.M192F589.DDB9D115();
    InstructionInterpreter.H3093623 shiftValue = new InstructionInterpreter.NA34A51B(operand);
    uint value = intermediate.P51CE184();
    int shift = shiftValue.I71CC295();
    // The uint makes the shift logical, and only the low five bits of shift count, so 33 acts as
    // 1.
    this.G9B1699A.MC1E5C17(new InstructionInterpreter.OB903235((int) (value >> shift)));
    short index = this.M192F589.F5235D2D();
    InstructionInterpreter.H3093623 local = this.G9B1699A.C60C15B0(index);
    InstructionInterpreter.H3093623 copy = local.J0AC49B1();
    // This takes back the value pushed just above, so the second step yields ~(shifted & copy).
    first = ~this.G9B1699A.O1A3C883().I71CC295();
    second = ~copy.I71CC295();
    this.G9B1699A.MC1E5C17(new InstructionInterpreter.OB903235(first | second));
  }

  private void J7B34F24()
  {
    InstructionInterpreter.H3093623 right = this.G9B1699A.O1A3C883();
    InstructionInterpreter.H3093623 left = this.G9B1699A.O1A3C883();
    this.G9B1699A.MC1E5C17(InstructionInterpreter.M6A18202.IF25693B(left, right));
  }

  private void G31D2A87()
  {
    int operand = this.M192F589.O91E263D();
    this.G9B1699A.MC1E5C17(new InstructionInterpreter.O409CD26(JBABBCA9(operand)));
  }

  private void B7813E2D()
  {
    InstructionInterpreter.H3093623 right = this.G9B1699A.O1A3C883();
    // Unsigned comparison: -1 reads as 4294967295 and ranks above 1.
    uint leftValue = this.G9B1699A.O1A3C883().P51CE184();
    uint rightValue = right.P51CE184();
    int result;
    if (leftValue == rightValue)
      result = 1577696518;
    else if (leftValue < rightValue)
      result = 1225632643;
    else
      result = 0;
    this.G9B1699A.MC1E5C17(new InstructionInterpreter.OB903235(result));
  }
}
