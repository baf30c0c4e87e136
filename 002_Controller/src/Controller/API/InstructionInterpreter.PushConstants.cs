namespace Controller.API;
public partial class InstructionInterpreter
{
   private void PB35D5B5()
   {
      short slot = -1;
      H3093623 local = G9B1699A.C60C15B0(slot);
      H3093623 second = local.J0AC49B1();
      // Bitwise NOR of the two values, since ~a & ~b equals ~(a | b). For a=5 and b=3 the result
      // is ~7, which is -8.
      int left = ~G9B1699A.O1A3C883().I71CC295();
      int right = ~second.I71CC295();
      G9B1699A.MC1E5C17(new OB903235(left & right));
      int operand = M192F589.I4A38189();
      G9B1699A.MC1E5C17(new OB903235(operand));
      slot = M192F589.CF0F8FB7();
      local = G9B1699A.C60C15B0(slot);
      G9B1699A.MC1E5C17(local.J0AC49B1());
      slot = M192F589.CF0F8FB7();
      local = G9B1699A.C60C15B0(slot);
      G9B1699A.MC1E5C17(local.J0AC49B1());
   }

   private unsafe void G0888827()
   {
      int bits = M192F589.JF10F789();
      // Reinterprets the operand's raw bits as an IEEE 754 float with no numeric conversion, so
      // bits 0x3F800000 give 1.0f.
      G9B1699A.MC1E5C17(new FDAD9225(*(float*)(&bits)));
   }

   private void CA38F105()
   {
      int first = M192F589.N308688F();
      H3093623 firstValue = new O409CD26(JBABBCA9(first));
      int second = M192F589.N308688F();
      H3093623 secondValue = new O409CD26(JBABBCA9(second));
      // Operands are read in stream order, but the second one's value comes first in the result.
      G9B1699A.MC1E5C17(new J09AA4A2(secondValue.LA903506(), firstValue));
   }

   private void IF9C1409()
   {
      short slot = M192F589.M41A0E9A();
      H3093623 local = G9B1699A.C60C15B0(slot);
      G9B1699A.MC1E5C17(local.J0AC49B1());
      slot = M192F589.M41A0E9A();
      local = G9B1699A.C60C15B0(slot);
      G9B1699A.MC1E5C17(local.J0AC49B1());
      byte operand = M192F589.DB13600E();
      G9B1699A.MC1E5C17(new NA34A51B(operand));
   }

   private void B09B8923()
   {
      double value = G9B1699A.O1A3C883().G6A59CB5();
      // Both comparisons are strict, and NaN and infinities fail them. Such inputs get the nonzero
      // second argument.
      bool inRange = value > -9.223372036854778E+18 && value < 9.223372036854776E+18;
      // Outside the long range, the unchecked cast gives an unspecified value, so inRange is the
      // only reliable signal.
      G9B1699A.MC1E5C17(new B6B11414(new M6A18202((long)value), inRange ? 0 : -810133372));
   }

   private void F20DF4BB()
   {
      G9B1699A.O1A3C883();
      int operand = M192F589.I4A38189();
      G9B1699A.MC1E5C17(new OB903235(operand));
   }

   private void EDB1B619()
   {
      int operand = M192F589.F71D90B8();
      G9B1699A.MC1E5C17(new O409CD26(JBABBCA9(operand)));
      byte flag = 0;
      G9B1699A.MC1E5C17(new NA34A51B(flag));
   }

   private void IE8F949D()
   {
      int operand = M192F589.N308688F();
      new OB903235(operand);
      operand = M192F589.N308688F();
      G9B1699A.MC1E5C17(new O409CD26(JBABBCA9(operand)));
      operand = M192F589.N308688F();
      G9B1699A.MC1E5C17(new O409CD26(JBABBCA9(operand)));
   }

   private void MB194C2C()
   {
      short slot = -2;
      H3093623 local = G9B1699A.C60C15B0(slot);
      G9B1699A.MC1E5C17(local.J0AC49B1());
      slot = M192F589.CF0F8FB7();
      local = G9B1699A.C60C15B0(slot);
      G9B1699A.MC1E5C17(local.J0AC49B1());
   }

   private void G22EA627()
   {
      short slot = 0;
      H3093623 local = G9B1699A.C60C15B0(slot);
      H3093623 element = local.J0AC49B1();
      int operand = M192F589.JF10F789();
      H3093623 value = new O409CD26(JBABBCA9(operand));
      H3093623 combined = new J09AA4A2(value.LA903506(), element);
      G9B1699A.MC1E5C17(combined.B01D1E04());
      operand = M192F589.JF10F789();
      G9B1699A.MC1E5C17(new O409CD26(JBABBCA9(operand)));
   }

   private void AB89EC27()
   {
      int operand = M192F589.N9866407();
      G9B1699A.MC1E5C17(new O409CD26(JBABBCA9(operand)));
   }

   private void B9A08E04()
   {
      short slot = -3;
      H3093623 local = G9B1699A.C60C15B0(slot);
      G9B1699A.MC1E5C17(local.J0AC49B1());
      slot = M192F589.CF0F8FB7();
      local = G9B1699A.C60C15B0(slot);
      G9B1699A.MC1E5C17(local.J0AC49B1());
      slot = M192F589.CF0F8FB7();
      local = G9B1699A.C60C15B0(slot);
      G9B1699A.MC1E5C17(local.J0AC49B1());
   }

   private void MC01132B()
   {
      int operand = M192F589.O91E263D();
      H3093623 value = new O409CD26(JBABBCA9(operand));
      G9B1699A.MC1E5C17(new F902CDB5(value.LA903506(), this));
   }

   private void AB9D4A10()
   {
      H3093623 top = G9B1699A.O1A3C883();
      // Bitwise NAND, since ~a | ~b equals ~(a & b). For a=6 and b=3 the result is ~2, which is
      // -3.
      int left = ~G9B1699A.O1A3C883().I71CC295();
      int right = ~top.I71CC295();
      H3093623 result = new OB903235(left | right);
      short slot = M192F589.A03ADB8E();
      // The result goes into a local slot instead of onto the stack.
      G9B1699A.JEB90837(slot, result);
      G9B1699A.O1A3C883();
   }
}
