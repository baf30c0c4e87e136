public partial class MethodInterpreter {
    private void NorAddThenLoadReserved() {
        // The first pop is the top of the stack. Order matters only for the sums; the bitwise
        // parts are symmetric.
        StackValue first = frame.Pop();
        int left = ~frame.Pop().ToInt32();
        int right = ~first.ToInt32();
        // By De Morgan, ~x & ~y equals ~(x | y), so this pushes NOT-OR of the two popped ints. For
        // example, 5 and 3 give ~7 = -8.
        StackValue combined = new Int32Value(left & right);
        int top = frame.Pop().ToInt32();
        frame.Push(new Int32Value(top + combined.ToInt32()));
        // Fixed negative indexes here and at -3 select a local without reading an operand from the
        // stream.
        short index = -1;
        StackValue local = frame.GetLocal(index);
        frame.Push(local.Copy());
    }
    private void StoreStaticField() {
        StackValue value = frame.Pop();
        // The popped value's ToObject result wraps the target. The next pop is the value stored
        // into it.
        StackValue target = new StaticFieldValue(value.ToObject(), this);
        value = frame.Pop();
        target.Assign(value);
    }
    private void AddNorThenPushByte() {
        StackValue first = frame.Pop();
        int second = frame.Pop().ToInt32();
        StackValue sum = new Int32Value(second + first.ToInt32());
        int left = ~frame.Pop().ToInt32();
        int right = ~sum.ToInt32();
        // This is ~(x | sum), the NOR of the third popped value with the sum of the first two.
        frame.Push(new Int32Value(left & right));
        byte operand = instructions.ReadByte7();
        frame.Push(new ByteValue(operand));
    }
    private void NandAddStoreLocalThenPushStaticField() {
        StackValue first = frame.Pop();
        int left = ~frame.Pop().ToInt32();
        int right = ~first.ToInt32();
        // ~x | ~y equals ~(x & y), so this is NAND. For example, 6 and 3 give ~2 = -3.
        StackValue combined = new Int32Value(left | right);
        int top = frame.Pop().ToInt32();
        StackValue sum = new Int32Value(top + combined.ToInt32());
        short index = instructions.ReadShort8();
        frame.SetLocal(index, sum);
        int operand = instructions.ReadInt7();
        StackValue value = new ObjectValue(ResolveToken(operand));
        frame.Push(new StaticFieldValue(value.ToObject(), this));
    }
    private void NorTwiceThenStoreLocal() {
        StackValue first = frame.Pop();
        int left = ~frame.Pop().ToInt32();
        int right = ~first.ToInt32();
        StackValue combined = new Int32Value(left & right);
        int top = ~frame.Pop().ToInt32();
        // Here combined is ~(a|b), so ~combined is a|b and result is ~top & (a|b). For example,
        // a=1, b=2 and top=4 give 3 & ~4 = 3.
        StackValue result = new Int32Value(top & ~combined.ToInt32());
        short index = instructions.ReadShort7();
        frame.SetLocal(index, result);
    }
    private void NandStoreLocalThenAddSByteThenLoadLocal() {
        StackValue first = frame.Pop();
        int left = ~frame.Pop().ToInt32();
        int right = ~first.ToInt32();
        StackValue combined = new Int32Value(left | right);
        short index = instructions.ReadShort5();
        frame.SetLocal(index, combined);
        byte operand = instructions.ReadByte10();
        // The cast through sbyte sign-extends the operand, so 0xFF is added as -1, not 255.
        StackValue constant = new SByteValue((sbyte)operand);
        int top = frame.Pop().ToInt32();
        frame.Push(new Int32Value(top + constant.ToInt32()));
        index = instructions.ReadShort5();
        StackValue local = frame.GetLocal(index);
        frame.Push(local.Copy());
    }
    private void NandInt64Operand() {
        long operand = instructions.ReadLong1();
        StackValue constant = new Int64Value(operand);
        long left = ~frame.Pop().ToInt64();
        long right = ~constant.ToInt64();
        // This is ~(popped & operand), a 64-bit NAND against the immediate.
        frame.Push(new Int64Value(left | right));
    }
    private void LoadReservedThenLoadLocal() {
        short index = -3;
        StackValue local = frame.GetLocal(index);
        frame.Push(local.Copy());
        index = instructions.ReadShort3();
        local = frame.GetLocal(index);
        frame.Push(local.Copy());
    }
    private void AddInt32Operand() {
        int operand = instructions.ReadInt2();
        StackValue constant = new Int32Value(operand);
        int top = frame.Pop().ToInt32();
        frame.Push(new Int32Value(top + constant.ToInt32()));
    }
    private void PushElementAddressOfLocal() {
        short index = instructions.ReadShort1();
        StackValue local = frame.GetLocal(index);
        StackValue value = local.Copy();
        byte operand = instructions.ReadByte8();
        StackValue constant = new ByteValue(operand);
        StackValue result = new ArrayElementValue(value.ToObject(), constant.ToInt32());
        frame.Push(result.GetAddress());
    }
    private void LoadLocalPushInt32ThenLoadTwoLocals() {
        // Each load reads its own index, so the instruction carries three index operands and one
        // int operand, in that order.
        short index = instructions.ReadShort9();
        StackValue local = frame.GetLocal(index);
        frame.Push(local.Copy());
        int operand = instructions.ReadInt2();
        frame.Push(new Int32Value(operand));
        index = instructions.ReadShort9();
        local = frame.GetLocal(index);
        frame.Push(local.Copy());
        index = instructions.ReadShort9();
        local = frame.GetLocal(index);
        frame.Push(local.Copy());
    }
}
