namespace Controller.API;
public partial class InstructionInterpreter
{
  private void BF002692()
  {
    InstructionInterpreter.H3093623 right = this.frame.Pop();
    int leftValue = this.frame.Pop().I71CC295();
    int rightValue = right.I71CC295();
    this.frame.Push(new InstructionInterpreter.OB903235(leftValue + rightValue));
    short index = this.operands.ReadInt16E();
    InstructionInterpreter.H3093623 local = this.frame.GetSlot(index);
    this.frame.Push(local.J0AC49B1());
  }

  private void G5A4180B()
  {
    InstructionInterpreter.H3093623 operand = this.frame.GetSlot((short) -1).J0AC49B1();
    int first = ~this.frame.Pop().I71CC295();
    int second = ~operand.I71CC295();
    InstructionInterpreter.H3093623 intermediate = new InstructionInterpreter.OB903235(first | second);
    first = ~this.frame.Pop().I71CC295();
    second = ~intermediate.I71CC295();
    // Net result is x & operand & ~y, where x and y are the first and second Pop results;
    // x=6, operand=3, y=0 gives 2.
    this.frame.Push(new InstructionInterpreter.OB903235(first & second));
  }

  private void I6325F0B()
  {
    InstructionInterpreter.H3093623 top = this.frame.Pop();
    uint value = this.frame.Pop().P51CE184();
    int shift = top.I71CC295();
    // A logical shift on uint: 0xFFFFFFF0 >> 4 gives 0x0FFFFFFF, not -1.
    InstructionInterpreter.H3093623 result = new InstructionInterpreter.OB903235((int) (value >> shift));
    short index = this.operands.ReadInt16G();
    // The first inline index names the slot stored to, the second the slot pushed.
    this.frame.SetSlot(index, result);
    index = this.operands.ReadInt16G();
    InstructionInterpreter.H3093623 local = this.frame.GetSlot(index);
    this.frame.Push(local.J0AC49B1());
  }

  private void M507B206()
  {
    short index = this.operands.ReadInt16D();
    InstructionInterpreter.H3093623 value = this.frame.Pop();
    this.frame.SetSlot(index, value);
    byte operand = this.operands.ReadByteI();
    // The sbyte cast sign-extends the inline byte, so 0xFF adds -1 and 0x80 adds -128.
    InstructionInterpreter.H3093623 constant = new InstructionInterpreter.J589CB39((sbyte) operand);
    int leftValue = this.frame.Pop().I71CC295();
    int rightValue = constant.I71CC295();
    this.frame.Push(new InstructionInterpreter.OB903235(leftValue + rightValue));
  }

  private void F5AF5DA2()
  {
    short index = this.operands.ReadInt16B();
    InstructionInterpreter.H3093623 local = this.frame.GetSlot(index);
    InstructionInterpreter.H3093623 copy = local.J0AC49B1();
    int first = ~this.frame.Pop().I71CC295();
    int second = ~copy.I71CC295();
    InstructionInterpreter.H3093623 intermediate = new InstructionInterpreter.OB903235(first & second);
    first = ~this.frame.Pop().I71CC295();
    second = ~intermediate.I71CC295();
    // Net result is ~y & (x | copy); x=1, copy=4, y=0 gives 5, and any bit set in y is cleared.
    InstructionInterpreter.H3093623 result = new InstructionInterpreter.OB903235(first & second);
    index = this.operands.ReadInt16B();
    this.frame.SetSlot(index, result);
  }

  private void LD0880A8()
  {
    InstructionInterpreter.H3093623 right = this.frame.Pop();
    InstructionInterpreter.H3093623 left = this.frame.Pop();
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
    this.frame.Push(new InstructionInterpreter.OB903235(result));
  }

  private void HEBFE7A2()
  {
    InstructionInterpreter.H3093623 top = this.frame.Pop();
    int first = ~this.frame.Pop().I71CC295();
    int second = ~top.I71CC295();
    InstructionInterpreter.H3093623 intermediate = new InstructionInterpreter.OB903235(first & second);
    byte operand = this.operands.ReadByteC();
    InstructionInterpreter.H3093623 shiftValue = new InstructionInterpreter.NA34A51B(operand);
    uint value = intermediate.P51CE184();
    int shift = shiftValue.I71CC295();
    // The uint makes the shift logical, and only the low five bits of shift count, so 33 acts as
    // 1.
    this.frame.Push(new InstructionInterpreter.OB903235((int) (value >> shift)));
    short index = this.operands.ReadInt16C();
    InstructionInterpreter.H3093623 local = this.frame.GetSlot(index);
    InstructionInterpreter.H3093623 copy = local.J0AC49B1();
    // This takes back the value pushed just above, so the second step yields ~(shifted & copy).
    first = ~this.frame.Pop().I71CC295();
    second = ~copy.I71CC295();
    this.frame.Push(new InstructionInterpreter.OB903235(first | second));
  }

  private void J7B34F24()
  {
    InstructionInterpreter.H3093623 right = this.frame.Pop();
    InstructionInterpreter.H3093623 left = this.frame.Pop();
    this.frame.Push(InstructionInterpreter.M6A18202.IF25693B(left, right));
  }

  private void G31D2A87()
  {
    int operand = this.operands.ReadInt32I();
    this.frame.Push(new InstructionInterpreter.O409CD26(ResolveToken(operand)));
  }

  private void B7813E2D()
  {
    InstructionInterpreter.H3093623 right = this.frame.Pop();
    // Unsigned comparison: -1 reads as 4294967295 and ranks above 1.
    uint leftValue = this.frame.Pop().P51CE184();
    uint rightValue = right.P51CE184();
    int result;
    if (leftValue == rightValue)
      result = 1577696518;
    else if (leftValue < rightValue)
      result = 1225632643;
    else
      result = 0;
    this.frame.Push(new InstructionInterpreter.OB903235(result));
  }
}
