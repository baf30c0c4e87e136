public partial class ValueEmitter {
  private ValueEmitter.ValueSource valueSource;

  private ValueEmitter.OperandStack channel;

  private void EmitBinaryOperation() {
    ValueEmitter.Handle left = default(ValueEmitter.Handle);

    // The right operand is popped first because it sits on top of the stack, above the left
    // operand.
    ValueEmitter.Handle right = this.channel.Advance();

    left = this.channel.Advance();

    this.channel.Append(ValueEmitter.LongValue.AndUnsigned(left, right));
  }

  private void EmitComparison2() {
    ValueEmitter.Handle right = this.channel.Advance();

    ValueEmitter.Handle left = this.channel.Advance();

    this.channel.Append(ValueEmitter.IntValue.Compare(left, right));
  }

  private unsafe void EmitFloatBits3() {
    int bits = this.valueSource.ReadIntDigest();

    // Reinterprets the int's raw bits as a float instead of converting its value, so 0x3F800000
    // yields 1.0f.
    this.channel.Append(new ValueEmitter.FloatValue(*(( float* )(&bits))));
  }

  private void EmitShortValue() {
    short value;

    value = this.valueSource.ReadInt16Pair();
    // The cast keeps the same 16 bits, so a read value of -1 is pushed as 65535.
    this.channel.Append(new ValueEmitter.UShortValue(( ushort )value));
  }

  private void EmitTypedLookup() {
    ValueEmitter.Handle target;

    ValueEmitter.Handle typeHandle;

    // The type handle is on top, so it is popped before the target it is applied to.
    typeHandle = this.channel.Advance();

    target = this.channel.Advance();

    this.channel.Append(new ValueEmitter.ObjectValue2(target.WrapByType((
        System.Type)typeHandle.GetValue()).GetValue()));
  }
}
