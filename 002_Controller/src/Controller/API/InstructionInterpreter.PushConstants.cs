namespace Controller.API;
public partial class InstructionInterpreter
{
   private void PB35D5B5()
   {
      short slot = -1;
      H3093623 local = frame.GetSlot(slot);
      H3093623 second = local.J0AC49B1();
      // Bitwise NOR of the two values, since ~a & ~b equals ~(a | b). For a=5 and b=3 the result
      // is ~7, which is -8.
      int left = ~frame.Pop().I71CC295();
      int right = ~second.I71CC295();
      frame.Push(new OB903235(left & right));
      int operand = operands.ReadInt32E();
      frame.Push(new OB903235(operand));
      slot = operands.ReadInt16B();
      local = frame.GetSlot(slot);
      frame.Push(local.J0AC49B1());
      slot = operands.ReadInt16B();
      local = frame.GetSlot(slot);
      frame.Push(local.J0AC49B1());
   }

   private unsafe void G0888827()
   {
      int bits = operands.ReadInt32F();
      // Reinterprets the operand's raw bits as an IEEE 754 float with no numeric conversion, so
      // bits 0x3F800000 give 1.0f.
      frame.Push(new FDAD9225(*(float*)(&bits)));
   }

   private void CA38F105()
   {
      int first = operands.ReadInt32G();
      H3093623 firstValue = new O409CD26(ResolveToken(first));
      int second = operands.ReadInt32G();
      H3093623 secondValue = new O409CD26(ResolveToken(second));
      // Operands are read in stream order, but the second one's value comes first in the result.
      frame.Push(new J09AA4A2(secondValue.LA903506(), firstValue));
   }

   private void IF9C1409()
   {
      short slot = operands.ReadInt16J();
      H3093623 local = frame.GetSlot(slot);
      frame.Push(local.J0AC49B1());
      slot = operands.ReadInt16J();
      local = frame.GetSlot(slot);
      frame.Push(local.J0AC49B1());
      byte operand = operands.ReadByteB();
      frame.Push(new NA34A51B(operand));
   }

   private void B09B8923()
   {
      double value = frame.Pop().G6A59CB5();
      // Both comparisons are strict, and NaN and infinities fail them. Such inputs get the nonzero
      // second argument.
      bool inRange = value > -9.223372036854778E+18 && value < 9.223372036854776E+18;
      // Outside the long range, the unchecked cast gives an unspecified value, so inRange is the
      // only reliable signal.
      frame.Push(new B6B11414(new M6A18202((long)value), inRange ? 0 : -810133372));
   }

   private void F20DF4BB()
   {
      frame.Pop();
      int operand = operands.ReadInt32E();
      frame.Push(new OB903235(operand));
   }

   private void EDB1B619()
   {
      int operand = operands.ReadInt32B();
      frame.Push(new O409CD26(ResolveToken(operand)));
      byte flag = 0;
      frame.Push(new NA34A51B(flag));
   }

   private void IE8F949D()
   {
      int operand = operands.ReadInt32G();
      new OB903235(operand);
      operand = operands.ReadInt32G();
      frame.Push(new O409CD26(ResolveToken(operand)));
      operand = operands.ReadInt32G();
      frame.Push(new O409CD26(ResolveToken(operand)));
   }

   private void MB194C2C()
   {
      short slot = -2;
      H3093623 local = frame.GetSlot(slot);
      frame.Push(local.J0AC49B1());
      slot = operands.ReadInt16B();
      local = frame.GetSlot(slot);
      frame.Push(local.J0AC49B1());
   }

   private void G22EA627()
   {
      short slot = 0;
      H3093623 local = frame.GetSlot(slot);
      H3093623 element = local.J0AC49B1();
      int operand = operands.ReadInt32F();
      H3093623 value = new O409CD26(ResolveToken(operand));
      H3093623 combined = new J09AA4A2(value.LA903506(), element);
      frame.Push(combined.B01D1E04());
      operand = operands.ReadInt32F();
      frame.Push(new O409CD26(ResolveToken(operand)));
   }

   private void AB89EC27()
   {
      int operand = operands.ReadInt32H();
      frame.Push(new O409CD26(ResolveToken(operand)));
   }

   private void B9A08E04()
   {
      short slot = -3;
      H3093623 local = frame.GetSlot(slot);
      frame.Push(local.J0AC49B1());
      slot = operands.ReadInt16B();
      local = frame.GetSlot(slot);
      frame.Push(local.J0AC49B1());
      slot = operands.ReadInt16B();
      local = frame.GetSlot(slot);
      frame.Push(local.J0AC49B1());
   }

   private void MC01132B()
   {
      int operand = operands.ReadInt32I();
      H3093623 value = new O409CD26(ResolveToken(operand));
      frame.Push(new F902CDB5(value.LA903506(), this));
   }

   private void AB9D4A10()
   {
      H3093623 top = frame.Pop();
      // Bitwise NAND, since ~a | ~b equals ~(a & b). For a=6 and b=3 the result is ~2, which is
      // -3.
      int left = ~frame.Pop().I71CC295();
      int right = ~top.I71CC295();
      H3093623 result = new OB903235(left | right);
      short slot = operands.ReadInt16A();
      // The result goes into a local slot instead of onto the stack.
      frame.SetSlot(slot, result);
      frame.Pop();
   }
}
