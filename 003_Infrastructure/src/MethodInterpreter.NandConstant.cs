using System;

public partial class MethodInterpreter {
    private void StoreLocalThenPushToken() {
        short localIndex = instructions.ReadShort7();
        StackValue value = frame.Pop();
        frame.SetLocal(localIndex, value);
        int operand = instructions.ReadInt1();
        frame.Push(new ObjectValue(ResolveToken(operand)));
    }

    /// <summary>
    /// Pops one value and pushes ~value | ~operand, which equals ~(value &amp; operand); for
    /// example, 6 and 3 give ~2.
    /// </summary>
    private void NandByteOperand() {
        byte operand = instructions.ReadByte1();
        StackValue constant = new ByteValue(operand);
        int left = ~frame.Pop().ToInt32();
        int right = ~constant.ToInt32();
        frame.Push(new Int32Value(left | right));
    }

    /// <summary>
    /// Pops three values a, b and c, top first, and pushes ~c &amp; (a &amp; b). For example, a=6,
    /// b=3, c=0 gives 2.
    /// </summary>
    private void NandThenNor() {
        StackValue top = frame.Pop();
        int first = ~frame.Pop().ToInt32();
        int second = ~top.ToInt32();
        StackValue combined = new Int32Value(first | second);
        second = ~frame.Pop().ToInt32();
        // Inverting the NAND result gives back a & b from the first two values popped.
        first = ~combined.ToInt32();
        frame.Push(new Int32Value(second & first));
    }

    private void PopCountThenPushInt32AndStaticField() {
        byte count = instructions.ReadByte5();
        // The loop pops once before testing the count, so a count of 0 wraps the byte to 255 and
        // discards 256 values instead of none.
        do {
            frame.Pop();
            count--;
        } while (count != 0);
        int operand = instructions.ReadInt8();
        frame.Push(new Int32Value(operand));
        operand = instructions.ReadInt8();
        StackValue target = new ObjectValue(ResolveToken(operand));
        frame.Push(new StaticFieldValue(target.ToObject(), this));
    }

    private void LoadLocalThenPushToken() {
        short localIndex = instructions.ReadShort5();
        StackValue local = frame.GetLocal(localIndex);
        frame.Push(local.Copy());
        int operand = instructions.ReadInt10();
        frame.Push(new ObjectValue(ResolveToken(operand)));
    }

    private void StoreLocalThenPushSByte() {
        short localIndex = instructions.ReadShort6();
        StackValue value = frame.Pop();
        frame.SetLocal(localIndex, value);
        // The cast to sbyte sign-extends the byte, so 0xFF becomes -1, not 255.
        byte operand = instructions.ReadByte9();
        frame.Push(new SByteValue((sbyte)operand));
    }

    private void NandWithReservedLocal() {
        // Slot -1 is a fixed index and is not read from the instruction stream.
        StackValue local = frame.GetLocal(-1);
        StackValue loaded = local.Copy();
        // The stack value and the local are NANDed bitwise.
        int left = ~frame.Pop().ToInt32();
        int right = ~loaded.ToInt32();
        frame.Push(new Int32Value(left | right));
    }

    private void AddLocalThenLoadReservedAndTwoLocals() {
        short localIndex = instructions.ReadShort6();
        StackValue local = frame.GetLocal(localIndex);
        StackValue loaded = local.Copy();
        // The popped value is added to the local after the local is read, so the sum uses the
        // local's value before any later stores.
        int left = frame.Pop().ToInt32();
        int right = loaded.ToInt32();
        frame.Push(new Int32Value(left + right));
        local = frame.GetLocal(-2);
        frame.Push(local.Copy());
        localIndex = instructions.ReadShort6();
        local = frame.GetLocal(localIndex);
        frame.Push(local.Copy());
        localIndex = instructions.ReadShort6();
        local = frame.GetLocal(localIndex);
        frame.Push(local.Copy());
    }

    private void PushToken() {
        int operand = instructions.ReadInt6();
        frame.Push(new ObjectValue(ResolveToken(operand)));
    }

    private void AddSByteThenNandLocalWithInt32() {
        byte operand = instructions.ReadByte8();
        StackValue constant = new SByteValue((sbyte)operand);
        int left = frame.Pop().ToInt32();
        int right = constant.ToInt32();
        frame.Push(new Int32Value(left + right));
        short localIndex = instructions.ReadShort1();
        StackValue local = frame.GetLocal(localIndex);
        StackValue loaded = local.Copy();
        left = instructions.ReadInt9();
        StackValue number = new Int32Value(left);
        // Pushes ~(local & operand).
        right = ~loaded.ToInt32();
        left = ~number.ToInt32();
        frame.Push(new Int32Value(right | left));
    }

    private void StoreLoadLocalThenPushByte() {
        short localIndex = instructions.ReadShort1();
        StackValue value = frame.Pop();
        frame.SetLocal(localIndex, value);
        localIndex = instructions.ReadShort1();
        value = frame.GetLocal(localIndex);
        frame.Push(value.Copy());
        byte operand = instructions.ReadByte8();
        frame.Push(new ByteValue(operand));
    }

    private void ConvertAddThenPushInt32() {
        // The type must be on top of the stack, with the value to convert beneath it and the
        // addend beneath that.
        StackValue typeValue = frame.Pop();
        StackValue source = frame.Pop();
        StackValue converted = source.ConvertTo((System.Type)typeValue.ToObject());
        int left = frame.Pop().ToInt32();
        int right = converted.ToInt32();
        // The addition is unchecked int arithmetic, so an overflow wraps instead of throwing.
        frame.Push(new Int32Value(left + right));
        left = instructions.ReadInt3();
        frame.Push(new Int32Value(left));
    }

    private void LoadLocalThenPushInt32() {
        short localIndex = instructions.ReadShort2();
        StackValue local = frame.GetLocal(localIndex);
        frame.Push(local.Copy());
        int operand = instructions.ReadInt3();
        frame.Push(new Int32Value(operand));
    }
}
