namespace Controller.API;
public partial class InstructionInterpreter
{
  private void PopTwo()
  {
    this.frame.Pop();
    this.frame.Pop();
  }

  private void CompareDouble()
  {
    // The right operand is on top of the stack, so it is popped before the left.
    InstructionInterpreter.StackValue right = this.frame.Pop();
    double leftValue = this.frame.Pop().ToDouble();
    double rightValue = right.ToDouble();
    int result = 0;
    // A NaN on either side fails both tests, so the result stays 0.
    if (leftValue == rightValue)
      result = 1102106060;
    else if (leftValue < rightValue)
      result = 564027921;
    this.frame.Push(new InstructionInterpreter.Int32Value(result));
  }

  private void NorShiftRightUnsigned()
  {
    InstructionInterpreter.StackValue second = this.frame.Pop();
    // ~a & ~b equals ~(a | b), giving the bitwise NOR of the two popped values.
    int first = ~this.frame.Pop().ToInt32();
    int other = ~second.ToInt32();
    InstructionInterpreter.StackValue combined = new InstructionInterpreter.Int32Value(first & other);
    uint key = 3692254909u;
    key = (key - (uint)((int)key >> (-852803944 >> (int)key))) * 3091186821u;
    uint value = this.frame.Pop().ToUInt32();
    int mask = combined.ToInt32();
    ushort low = (ushort)key;
    int shift = mask & 9924 + ((low << (int)key | -516015821) / (int)(key % (low % key)) | 1956660157 / (low * low) % ((int)(key - low) - -938665453 / (int)key));
    // Only the low five bits of shift count, and the unsigned value shifts in zeros.
    this.frame.Push(new InstructionInterpreter.Int32Value((int)(value >> shift)));
  }

  private void NorPushByte()
  {
    InstructionInterpreter.StackValue second = this.frame.Pop();
    int first = ~this.frame.Pop().ToInt32();
    int other = ~second.ToInt32();
    this.frame.Push(new InstructionInterpreter.Int32Value(first & other));
    byte operand = this.operands.ReadByteC();
    this.frame.Push(new InstructionInterpreter.ByteValue(operand));
  }

  private void StoreLocalB()
  {
    short slot = this.operands.ReadInt16E();
    InstructionInterpreter.StackValue value = this.frame.Pop();
    this.frame.SetSlot(slot, value);
  }
}
