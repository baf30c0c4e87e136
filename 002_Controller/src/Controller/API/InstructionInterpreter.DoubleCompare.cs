namespace Controller.API;
public partial class InstructionInterpreter
{
  private void I2A635BE()
  {
    this.frame.Pop();
    this.frame.Pop();
  }

  private void M0AC85A3()
  {
    // The right operand is on top of the stack, so it is popped before the left.
    InstructionInterpreter.H3093623 right = this.frame.Pop();
    double leftValue = this.frame.Pop().G6A59CB5();
    double rightValue = right.G6A59CB5();
    int result = 0;
    // A NaN on either side fails both tests, so the result stays 0.
    if (leftValue == rightValue)
      result = 1102106060;
    else if (leftValue < rightValue)
      result = 564027921;
    this.frame.Push(new InstructionInterpreter.OB903235(result));
  }

  private void F916E223()
  {
    InstructionInterpreter.H3093623 second = this.frame.Pop();
    // ~a & ~b equals ~(a | b), giving the bitwise NOR of the two popped values.
    int first = ~this.frame.Pop().I71CC295();
    int other = ~second.I71CC295();
    InstructionInterpreter.H3093623 combined = new InstructionInterpreter.OB903235(first & other);
    uint key = 3692254909u;
    key = (key - (uint)((int)key >> (-852803944 >> (int)key))) * 3091186821u;
    uint value = this.frame.Pop().P51CE184();
    int mask = combined.I71CC295();
    ushort low = (ushort)key;
    int shift = mask & 9924 + ((low << (int)key | -516015821) / (int)(key % (low % key)) | 1956660157 / (low * low) % ((int)(key - low) - -938665453 / (int)key));
    // Only the low five bits of shift count, and the unsigned value shifts in zeros.
    this.frame.Push(new InstructionInterpreter.OB903235((int)(value >> shift)));
  }

  private void O61AE4BC()
  {
    InstructionInterpreter.H3093623 second = this.frame.Pop();
    int first = ~this.frame.Pop().I71CC295();
    int other = ~second.I71CC295();
    this.frame.Push(new InstructionInterpreter.OB903235(first & other));
    byte operand = this.operands.ReadByteC();
    this.frame.Push(new InstructionInterpreter.NA34A51B(operand));
  }

  private void L52A2B94()
  {
    short slot = this.operands.ReadInt16E();
    InstructionInterpreter.H3093623 value = this.frame.Pop();
    this.frame.SetSlot(slot, value);
  }
}
