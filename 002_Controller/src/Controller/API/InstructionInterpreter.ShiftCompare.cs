namespace Controller.API;
public partial class InstructionInterpreter
{
  private void AddLoadLocal()
  {
    InstructionInterpreter.StackValue right = this.frame.Pop();
    int leftValue = this.frame.Pop().ToInt32();
    int rightValue = right.ToInt32();
    this.frame.Push(new InstructionInterpreter.Int32Value(leftValue + rightValue));
    short index = this.operands.ReadInt16E();
    InstructionInterpreter.StackValue local = this.frame.GetSlot(index);
    this.frame.Push(local.Copy());
  }

  private void NandLastNor()
  {
    InstructionInterpreter.StackValue operand = this.frame.GetSlot((short) -1).Copy();
    int first = ~this.frame.Pop().ToInt32();
    int second = ~operand.ToInt32();
    InstructionInterpreter.StackValue intermediate = new InstructionInterpreter.Int32Value(first | second);
    first = ~this.frame.Pop().ToInt32();
    second = ~intermediate.ToInt32();
    // Net result is x & operand & ~y, where x and y are the first and second Pop results;
    // x=6, operand=3, y=0 gives 2.
    this.frame.Push(new InstructionInterpreter.Int32Value(first & second));
  }

  private void ShiftRightUnsignedStoreLocalLoadLocal()
  {
    InstructionInterpreter.StackValue top = this.frame.Pop();
    uint value = this.frame.Pop().ToUInt32();
    int shift = top.ToInt32();
    // A logical shift on uint: 0xFFFFFFF0 >> 4 gives 0x0FFFFFFF, not -1.
    InstructionInterpreter.StackValue result = new InstructionInterpreter.Int32Value((int) (value >> shift));
    short index = this.operands.ReadInt16G();
    // The first inline index names the slot stored to, the second the slot pushed.
    this.frame.SetSlot(index, result);
    index = this.operands.ReadInt16G();
    InstructionInterpreter.StackValue local = this.frame.GetSlot(index);
    this.frame.Push(local.Copy());
  }

  private void StoreLocalAddSByte()
  {
    short index = this.operands.ReadInt16D();
    InstructionInterpreter.StackValue value = this.frame.Pop();
    this.frame.SetSlot(index, value);
    byte operand = this.operands.ReadByteI();
    // The sbyte cast sign-extends the inline byte, so 0xFF adds -1 and 0x80 adds -128.
    InstructionInterpreter.StackValue constant = new InstructionInterpreter.SByteValue((sbyte) operand);
    int leftValue = this.frame.Pop().ToInt32();
    int rightValue = constant.ToInt32();
    this.frame.Push(new InstructionInterpreter.Int32Value(leftValue + rightValue));
  }

  private void NorLocalNorStoreLocal()
  {
    short index = this.operands.ReadInt16B();
    InstructionInterpreter.StackValue local = this.frame.GetSlot(index);
    InstructionInterpreter.StackValue copy = local.Copy();
    int first = ~this.frame.Pop().ToInt32();
    int second = ~copy.ToInt32();
    InstructionInterpreter.StackValue intermediate = new InstructionInterpreter.Int32Value(first & second);
    first = ~this.frame.Pop().ToInt32();
    second = ~intermediate.ToInt32();
    // Net result is ~y & (x | copy); x=1, copy=4, y=0 gives 5, and any bit set in y is cleared.
    InstructionInterpreter.StackValue result = new InstructionInterpreter.Int32Value(first & second);
    index = this.operands.ReadInt16B();
    this.frame.SetSlot(index, result);
  }

  private void CompareNativeB()
  {
    InstructionInterpreter.StackValue right = this.frame.Pop();
    InstructionInterpreter.StackValue left = this.frame.Pop();
    long leftValue;
    long rightValue;
    // Only when PointerSize is 4 are both sides compared as int; otherwise as long through ToInt64.
    // The greater case yields 0.
    if (InstructionInterpreter.StackValue.PointerSize == 4)
    {
      leftValue = left.ToInt32();
      rightValue = right.ToInt32();
    }
    else
    {
      leftValue = left.ToInt64();
      rightValue = right.ToInt64();
    }
    int result;
    if (leftValue == rightValue)
      result = 185127837;
    else if (leftValue < rightValue)
      result = -180983228;
    else
      result = 0;
    this.frame.Push(new InstructionInterpreter.Int32Value(result));
  }

  private void NorShiftRightByByteNandLocal()
  {
    InstructionInterpreter.StackValue top = this.frame.Pop();
    int first = ~this.frame.Pop().ToInt32();
    int second = ~top.ToInt32();
    InstructionInterpreter.StackValue intermediate = new InstructionInterpreter.Int32Value(first & second);
    byte operand = this.operands.ReadByteC();
    InstructionInterpreter.StackValue shiftValue = new InstructionInterpreter.ByteValue(operand);
    uint value = intermediate.ToUInt32();
    int shift = shiftValue.ToInt32();
    // The uint makes the shift logical, and only the low five bits of shift count, so 33 acts as
    // 1.
    this.frame.Push(new InstructionInterpreter.Int32Value((int) (value >> shift)));
    short index = this.operands.ReadInt16C();
    InstructionInterpreter.StackValue local = this.frame.GetSlot(index);
    InstructionInterpreter.StackValue copy = local.Copy();
    // This takes back the value pushed just above, so the second step yields ~(shifted & copy).
    first = ~this.frame.Pop().ToInt32();
    second = ~copy.ToInt32();
    this.frame.Push(new InstructionInterpreter.Int32Value(first | second));
  }

  private void MultiplyCheckedInt64B()
  {
    InstructionInterpreter.StackValue right = this.frame.Pop();
    InstructionInterpreter.StackValue left = this.frame.Pop();
    this.frame.Push(InstructionInterpreter.Int64Value.MultiplyCheckedB(left, right));
  }

  private void PushTokenB()
  {
    int operand = this.operands.ReadInt32I();
    this.frame.Push(new InstructionInterpreter.ObjectValue(ResolveToken(operand)));
  }

  private void CompareUInt32B()
  {
    InstructionInterpreter.StackValue right = this.frame.Pop();
    // Unsigned comparison: -1 reads as 4294967295 and ranks above 1.
    uint leftValue = this.frame.Pop().ToUInt32();
    uint rightValue = right.ToUInt32();
    int result;
    if (leftValue == rightValue)
      result = 1577696518;
    else if (leftValue < rightValue)
      result = 1225632643;
    else
      result = 0;
    this.frame.Push(new InstructionInterpreter.Int32Value(result));
  }
}
