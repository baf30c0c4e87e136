public partial class MethodInterpreter
{
    private void PopThenLoadLocalsThenPushToken()
    {
        // The popped value is discarded, which drops the top entry before the loads below.
        frame.Pop();
        short slot = instructions.ReadShort2();
        StackValue local = frame.GetLocal(slot);
        frame.Push(local.Copy());
        local = frame.GetLocal(-1);
        frame.Push(local.Copy());
        int operand = instructions.ReadInt3();
        frame.Push(new ObjectValue(ResolveToken(operand)));
    }

    private void RemainderUnsignedInt64()
    {
        // The right operand sits on top of the stack, so it must be popped before the left one.
        StackValue right = frame.Pop();
        StackValue left = frame.Pop();
        frame.Push(Int64Value.RemainderUnsigned(left, right));
    }

    private void PushCountTokensThenFieldAddress()
    {
        byte count = instructions.ReadByte4();
        // This is a do-while on a byte, so the body always runs at least once. A count of 0 wraps
        // to 255 after the decrement, so it pushes 256 operands, not none.
        do
        {
            int operand = instructions.ReadInt6();
            frame.Push(new ObjectValue(ResolveToken(operand)));
            count--;
        }
        while (count != 0);

        StackValue first = frame.Pop();
        StackValue second = frame.Pop();
        StackValue result = new InstanceFieldValue(first.ToObject(), second);
        frame.Push(result.GetAddress());
    }

    private void StoreIndirectThenLoadLocalThenPushZero()
    {
        StackValue target = frame.Pop();
        StackValue value = frame.Pop();
        target.Assign(value);
        short slot = instructions.ReadShort10();
        StackValue local = frame.GetLocal(slot);
        frame.Push(local.Copy());
        byte initial = 0;
        frame.Push(new ByteValue(initial));
    }

    private void PopThree()
    {
        // These three pops discard the top three stack entries.
        frame.Pop();
        frame.Pop();
        frame.Pop();
    }

    private void AddThenLoadTwoLocals()
    {
        StackValue right = frame.Pop();
        int leftValue = frame.Pop().ToInt32();
        int rightValue = right.ToInt32();
        // The int sum wraps on overflow unless it runs in a checked context.
        frame.Push(new Int32Value(leftValue + rightValue));

        short slot = instructions.ReadShort6();
        StackValue local = frame.GetLocal(slot);
        frame.Push(local.Copy());

        slot = instructions.ReadShort6();
        local = frame.GetLocal(slot);
        frame.Push(local.Copy());
    }

    private void CompareSigned32()
    {
        StackValue right = frame.Pop();
        int leftValue = frame.Pop().ToInt32();
        int rightValue = right.ToInt32();

        int result;
        // Equal and less each produce their own fixed code, and greater produces 0. Callers rely
        // on these exact values.
        if (leftValue == rightValue)
        {
            result = 615751342;
        }
        else if (leftValue < rightValue)
        {
            result = 1335072312;
        }
        else
        {
            result = 0;
        }

        frame.Push(new Int32Value(result));
    }

    private void ShiftLocalLeftThenLoadLocal()
    {
        short slot = instructions.ReadShort9();
        StackValue local = frame.GetLocal(slot);
        StackValue value = local.Copy();
        byte amount = instructions.ReadByte3();
        StackValue shift = new ByteValue(amount);
        int leftValue = value.ToInt32();
        int shiftValue = shift.ToInt32();
        // The shift amount is a byte (0 to 255), but only its low five bits count, so 33 shifts by
        // 1 and 32 shifts by 0. C# masks an int shift count the same way, so the explicit mask
        // only makes that visible.
        frame.Push(new Int32Value(leftValue << (shiftValue & 31)));

        slot = instructions.ReadShort9();
        local = frame.GetLocal(slot);
        frame.Push(local.Copy());
    }

    private void NorThenLoadLocalAndAddLocal()
    {
        StackValue right = frame.Pop();
        // ~a & ~b equals ~(a | b), a NOR. For example, 5 and 3 give ~7, which is -8.
        int leftValue = ~frame.Pop().ToInt32();
        int rightValue = ~right.ToInt32();
        frame.Push(new Int32Value(leftValue & rightValue));

        short slot = instructions.ReadShort1();
        StackValue local = frame.GetLocal(slot);
        frame.Push(local.Copy());

        slot = instructions.ReadShort1();
        local = frame.GetLocal(slot);
        StackValue value = local.Copy();
        leftValue = frame.Pop().ToInt32();
        rightValue = value.ToInt32();
        frame.Push(new Int32Value(leftValue + rightValue));
    }

    private void LoadLocalsNandNorThenStoreLocal()
    {
        byte count = instructions.ReadByte8();
        // A count of 0 wraps to 255 after the decrement, so this loads 256 slots, not none.
        do
        {
            short slot = instructions.ReadShort1();
            StackValue local = frame.GetLocal(slot);
            frame.Push(local.Copy());
            count--;
        }
        while (count != 0);

        StackValue right = frame.Pop();
        // ~a | ~b equals ~(a & b), so this combines the top two values with NAND.
        int leftValue = ~frame.Pop().ToInt32();
        int rightValue = ~right.ToInt32();
        StackValue combined = new Int32Value(leftValue | rightValue);

        // ~c & ~(~(a & b)) reduces to ~c & a & b. For example, a=6, b=3, c=0 gives 2.
        leftValue = ~frame.Pop().ToInt32();
        rightValue = ~combined.ToInt32();
        StackValue result = new Int32Value(leftValue & rightValue);

        short target = instructions.ReadShort1();
        frame.SetLocal(target, result);
    }

    private void MultiplyChecked5Int32()
    {
        StackValue right = frame.Pop();
        StackValue left = frame.Pop();
        frame.Push(Int32Value.MultiplyChecked5(left, right));
    }

    private void LoadLocalThenNorLocal()
    {
        short slot = instructions.ReadShort10();
        StackValue local = frame.GetLocal(slot);
        frame.Push(local.Copy());

        slot = instructions.ReadShort10();
        local = frame.GetLocal(slot);
        StackValue value = local.Copy();
        // This pops the first slot's value pushed above, so the result is the NOR of the two
        // slots.
        int leftValue = ~frame.Pop().ToInt32();
        int rightValue = ~value.ToInt32();
        frame.Push(new Int32Value(leftValue & rightValue));
    }
}
