namespace Controller.API;
public partial class InstructionInterpreter
{
    private void MultiplyCheckedUnsignedInt64()
    {
        // The right operand sits on top and is popped first. Swapping these two pops would reverse
        // the operand order.
        StackValue right = frame.Pop();
        StackValue left = frame.Pop();
        frame.Push(Int64Value.MultiplyCheckedUnsigned(left, right));
    }

    private void AddLocalLoadElementPushToken()
    {
        short index = operands.ReadInt16E();
        StackValue local = frame.GetSlot(index);
        StackValue copy = local.Copy();
        int left = frame.Pop().ToInt32();
        int right = copy.ToInt32();
        StackValue sum = new Int32Value(left + right);
        StackValue target = frame.Pop();
        StackValue result = new ArrayElementValue(target.ToObject(), sum.ToInt32());
        frame.Push(result.Dereference());
        int token = operands.ReadInt32F();
        frame.Push(new ObjectValue(ResolveToken(token)));
    }

    private void LoadSlot1PushToken()
    {
        short index = 1;
        StackValue local = frame.GetSlot(index);
        frame.Push(local.Copy());
        int token = operands.ReadInt32A();
        frame.Push(new ObjectValue(ResolveToken(token)));
    }

    private void LoadLocalNorLocal()
    {
        short index = operands.ReadInt16I();
        StackValue local = frame.GetSlot(index);
        frame.Push(local.Copy());
        index = operands.ReadInt16I();
        local = frame.GetSlot(index);
        StackValue copy = local.Copy();
        // Complementing both operands and then ANDing gives NOR, ~(a | b). For example, 1 and 2
        // give ~3 = -4.
        int left = ~frame.Pop().ToInt32();
        int right = ~copy.ToInt32();
        frame.Push(new Int32Value(left & right));
    }

    private void NorNandLocal()
    {
        StackValue top = frame.Pop();
        int left = ~frame.Pop().ToInt32();
        int right = ~top.ToInt32();
        frame.Push(new Int32Value(left & right));
        short index = operands.ReadInt16F();
        StackValue local = frame.GetSlot(index);
        StackValue copy = local.Copy();
        // Complementing both operands and then ORing gives NAND, ~(a & b). For example, 3 and 1
        // give ~1 = -2.
        right = ~frame.Pop().ToInt32();
        left = ~copy.ToInt32();
        frame.Push(new Int32Value(right | left));
    }

    private void CompareReferencesB()
    {
        StackValue top = frame.Pop();
        object left = frame.Pop().ToObject();
        object right = top.ToObject();
        int result;
        if (left == right)
        {
            // The object comparison here is by reference, because both operands are typed as
            // object; two distinct but equal values fall through to the other branches.
            result = -661006332;
        }
        else if (left != null)
        {
            result = 0;
        }
        else
        {
            result = -677768784;
        }
        frame.Push(new Int32Value(result));
    }

    private void PushTokensLoadInstanceField()
    {
        byte count = operands.ReadByteA();
        // This is a do-while, so at least one token is always pushed. A count of 0 wraps to 255 on
        // the first decrement, so it pushes 256 tokens.
        do
        {
            int token = operands.ReadInt32E();
            frame.Push(new ObjectValue(ResolveToken(token)));
            count--;
        } while (count != 0);
        StackValue target = frame.Pop();
        StackValue argument = frame.Pop();
        StackValue result = new InstanceFieldValue(target.ToObject(), argument);
        frame.Push(result.Dereference());
    }

    private void PushSByte()
    {
        byte value = operands.ReadByteA();
        // The cast reinterprets the byte as signed, so 200 becomes -56.
        frame.Push(new SByteValue((sbyte) value));
    }

    private void ClearSlot0LoadLocal()
    {
        short index = 0;
        StackValue stored = null;
        // Slot 0 is cleared before a slot index is read, so a read of slot 0 pushes a copy of
        // null.
        frame.SetSlot(index, stored);
        index = operands.ReadInt16E();
        StackValue local = frame.GetSlot(index);
        frame.Push(local.Copy());
    }

    private void AddStoreLocalLoadElementPushToken()
    {
        StackValue top = frame.Pop();
        int left = frame.Pop().ToInt32();
        int right = top.ToInt32();
        StackValue sum = new Int32Value(left + right);
        short index = operands.ReadInt16G();
        // The sum goes into a slot and is not pushed; the next two pops take the values
        // underneath.
        frame.SetSlot(index, sum);
        StackValue value = frame.Pop();
        StackValue target = frame.Pop();
        StackValue result = new ArrayElementValue(target.ToObject(), value.ToInt32());
        frame.Push(result.Dereference());
        int token = operands.ReadInt32B();
        frame.Push(new ObjectValue(ResolveToken(token)));
    }

    private void PopPushToken()
    {
        frame.Pop();
        int token = operands.ReadInt32E();
        frame.Push(new ObjectValue(ResolveToken(token)));
    }

    private void LoadLocalPushByteLoadLocal()
    {
        short index = operands.ReadInt16H();
        StackValue local = frame.GetSlot(index);
        frame.Push(local.Copy());
        byte value = operands.ReadByteH();
        frame.Push(new ByteValue(value));
        index = operands.ReadInt16H();
        local = frame.GetSlot(index);
        frame.Push(local.Copy());
    }
}
