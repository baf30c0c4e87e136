namespace Controller.API;
public partial class InstructionInterpreter
{
  private void I2A635BE()
  {
    this.G9B1699A.O1A3C883();
    this.G9B1699A.O1A3C883();
  }

  private void M0AC85A3()
  {
    // The right operand is on top of the stack, so it is popped before the left.
    InstructionInterpreter.H3093623 right = this.G9B1699A.O1A3C883();
    double leftValue = this.G9B1699A.O1A3C883().G6A59CB5();
    double rightValue = right.G6A59CB5();
    int result = 0;
    // A NaN on either side fails both tests, so the result stays 0.
    if (leftValue == rightValue)
      result = 1102106060;
    else if (leftValue < rightValue)
      result = 564027921;
    this.G9B1699A.MC1E5C17(new InstructionInterpreter.OB903235(result));
  }

  private void F916E223()
  {
    InstructionInterpreter.H3093623 second = this.G9B1699A.O1A3C883();
    // ~a & ~b equals ~(a | b), giving the bitwise NOR of the two popped values.
    int first = ~this.G9B1699A.O1A3C883().I71CC295();
    int other = ~second.I71CC295();
    InstructionInterpreter.H3093623 combined = new InstructionInterpreter.OB903235(first & other);
    uint key = 3692254909u;
    key = (key - (uint)((int)key >> (-852803944 >> (int)key))) * 3091186821u;
    uint value = this.G9B1699A.O1A3C883().P51CE184();
    int mask = combined.I71CC295();
    ushort low = (ushort)key;
    int shift = mask & 9924 + ((low << (int)key | -516015821) / (int)(key % (low % key)) | 1956660157 / (low * low) % ((int)(key - low) - -938665453 / (int)key));
    // Only the low five bits of shift count, and the unsigned value shifts in zeros.
    this.G9B1699A.MC1E5C17(new InstructionInterpreter.OB903235((int)(value >> shift)));
  }

  private void O61AE4BC()
  {
    InstructionInterpreter.H3093623 second = this.G9B1699A.O1A3C883();
    int first = ~this.G9B1699A.O1A3C883().I71CC295();
    int other = ~second.I71CC295();
    this.G9B1699A.MC1E5C17(new InstructionInterpreter.OB903235(first & other));
    byte operand = this.M192F589.DDB9D115();
    this.G9B1699A.MC1E5C17(new InstructionInterpreter.NA34A51B(operand));
  }

  private void L52A2B94()
  {
    short slot = this.M192F589.G93A760D();
    InstructionInterpreter.H3093623 value = this.G9B1699A.O1A3C883();
    this.G9B1699A.JEB90837(slot, value);
  }
}
