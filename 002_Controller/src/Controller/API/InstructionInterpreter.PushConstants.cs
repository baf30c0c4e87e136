/*
 * Handlers for an interpreter's combined instructions. Each one reads its inline operands from
 * operands and then pushes, pops or stores values on the current frame. Operands are consumed in
 * the order the reads appear, so a handler's read sequence must match the encoded instruction
 * stream. Tokens become objects through ResolveToken, and locals are pushed through Copy rather
 * than as the slot value itself.
 */
namespace Controller.API;
public partial class InstructionInterpreter
{
   private void NorLastPushInt32LoadTwoLocals()
   {
      // Slot -1 is fixed here, not read from the stream. Its value is combined with the popped top
      // as ~a & ~b, which equals ~(a | b); for example, a=1 and b=2 give ~3 = -4.
      short slot = -1;
      StackValue local = frame.GetSlot(slot);
      StackValue second = local.Copy();
      int left = ~frame.Pop().ToInt32();
      int right = ~second.ToInt32();
      frame.Push(new Int32Value(left & right));
      int operand = operands.ReadInt32E();
      frame.Push(new Int32Value(operand));
      slot = operands.ReadInt16B();
      local = frame.GetSlot(slot);
      frame.Push(local.Copy());
      slot = operands.ReadInt16B();
      local = frame.GetSlot(slot);
      frame.Push(local.Copy());
   }

   private unsafe void LoadFloatConstantB()
   {
      int bits = operands.ReadInt32F();
      // Reinterprets the 32 bits as a float with no numeric conversion; for example, bits
      // 0x3F800000 give 1.0f.
      frame.Push(new SingleValue(*(float*)(&bits)));
   }

   private void PushInstanceFieldOfTokens()
   {
      int first = operands.ReadInt32G();
      StackValue firstValue = new ObjectValue(ResolveToken(first));
      int second = operands.ReadInt32G();
      StackValue secondValue = new ObjectValue(ResolveToken(second));
      // The arguments are passed in the reverse of read order: the object of the second token
      // comes first and the first token's value comes second.
      frame.Push(new InstanceFieldValue(secondValue.ToObject(), firstValue));
   }

   private void LoadTwoLocalsPushByte()
   {
      short slot = operands.ReadInt16J();
      StackValue local = frame.GetSlot(slot);
      frame.Push(local.Copy());
      slot = operands.ReadInt16J();
      local = frame.GetSlot(slot);
      frame.Push(local.Copy());
      byte operand = operands.ReadByteB();
      frame.Push(new ByteValue(operand));
   }

   private void ConvertDoubleToInt64CheckedB()
   {
      double value = frame.Pop().ToDouble();
      // NaN fails both comparisons, so it counts as out of range. The cast always runs, and the
      // second argument is 0 only when the value is in range.
      bool inRange = value > -9.223372036854778E+18 && value < 9.223372036854776E+18;
      frame.Push(new OverflowCheckedValue(new Int64Value((long)value), inRange ? 0 : -810133372));
   }

   private void PopPushInt32()
   {
      // The popped value is discarded unused.
      frame.Pop();
      int operand = operands.ReadInt32E();
      frame.Push(new Int32Value(operand));
   }

   private void PushTokenPushZeroByte()
   {
      int operand = operands.ReadInt32B();
      frame.Push(new ObjectValue(ResolveToken(operand)));
      byte flag = 0;
      frame.Push(new ByteValue(flag));
   }

   private void SkipInt32PushTwoTokens()
   {
      int operand = operands.ReadInt32G();
      new Int32Value(operand);
      operand = operands.ReadInt32G();
      frame.Push(new ObjectValue(ResolveToken(operand)));
      operand = operands.ReadInt32G();
      frame.Push(new ObjectValue(ResolveToken(operand)));
   }

   private void LoadSlotMinus2LoadTwoLocals()
   {
      // The first slot number is fixed here, while the second comes from the stream.
      short slot = -2;
      StackValue local = frame.GetSlot(slot);
      frame.Push(local.Copy());
      slot = operands.ReadInt16B();
      local = frame.GetSlot(slot);
      frame.Push(local.Copy());
   }

   private void LoadInstanceFieldOfSlot0PushToken()
   {
      short slot = 0;
      StackValue local = frame.GetSlot(slot);
      StackValue element = local.Copy();
      int operand = operands.ReadInt32F();
      StackValue value = new ObjectValue(ResolveToken(operand));
      StackValue combined = new InstanceFieldValue(value.ToObject(), element);
      // The field is dereferenced before the push, so the stack gets the field's value rather than
      // the field reference that PushInstanceFieldOfTokens pushes.
      frame.Push(combined.Dereference());
      operand = operands.ReadInt32F();
      frame.Push(new ObjectValue(ResolveToken(operand)));
   }

   private void PushToken()
   {
      int operand = operands.ReadInt32H();
      frame.Push(new ObjectValue(ResolveToken(operand)));
   }

   private void LoadSlotMinus3LoadTwoLocals()
   {
      short slot = -3;
      StackValue local = frame.GetSlot(slot);
      frame.Push(local.Copy());
      slot = operands.ReadInt16B();
      local = frame.GetSlot(slot);
      frame.Push(local.Copy());
      slot = operands.ReadInt16B();
      local = frame.GetSlot(slot);
      frame.Push(local.Copy());
   }

   private void PushStaticField()
   {
      int operand = operands.ReadInt32I();
      StackValue value = new ObjectValue(ResolveToken(operand));
      // Passes the interpreter itself with the resolved field, where instance fields take a target
      // value instead.
      frame.Push(new StaticFieldValue(value.ToObject(), this));
   }

   private void NandStoreLocalPop()
   {
      // The top is popped first, so right is the former top. ~a | ~b equals ~(a & b); for example,
      // 6 and 3 give ~2 = -3. After the store, one more value is popped and discarded.
      StackValue top = frame.Pop();
      int left = ~frame.Pop().ToInt32();
      int right = ~top.ToInt32();
      StackValue result = new Int32Value(left | right);
      short slot = operands.ReadInt16A();
      frame.SetSlot(slot, result);
      frame.Pop();
   }
}
