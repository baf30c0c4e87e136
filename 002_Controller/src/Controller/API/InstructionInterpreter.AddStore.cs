/*
 * Fused stack-machine handlers that work on a shared frame: each pops its operands, does integer,
 * bitwise or comparison work, then stores to frame slots or pushes results back. Slot indices and
 * constants come from the operand reader. A handler's pops, stores and pushes follow the same
 * order as the separate steps its name joins, so the stack it leaves matches running those steps
 * one at a time.
 */
namespace Controller.API;
public partial class InstructionInterpreter
{
    private void ShiftRightUnsignedToSlotMinus4LoadTwoLocals()
    {
        // The shift amount is on top of the stack and the value to shift is beneath it.
        StackValue shiftOperand = frame.Pop();
        uint value = frame.Pop().ToUInt32();
        int shift = shiftOperand.ToInt32();
        // The shift is masked to five bits, so 33 acts as 1. The shift is unsigned, so zeros fill
        // from the left: 0x80000000 >> 31 gives 1.
        StackValue result = new Int32Value((int)(value >> (shift & 31)));
        // The target slot is fixed at -4 and is not read from the operands.
        short index = -4;
        frame.SetSlot(index, result);
        index = operands.ReadInt16H();
        StackValue local = frame.GetSlot(index);
        frame.Push(local.Copy());
        index = operands.ReadInt16H();
        local = frame.GetSlot(index);
        frame.Push(local.Copy());
    }

    private void NorStoreLocalPopNandLocal()
    {
        StackValue right = frame.Pop();
        // ~a & ~b equals ~(a | b), so this is NOR. For a=1 and b=2 the result is -4.
        int left = ~frame.Pop().ToInt32();
        int rightInverted = ~right.ToInt32();
        StackValue result = new Int32Value(left & rightInverted);
        short index = operands.ReadInt16E();
        frame.SetSlot(index, result);
        // After the store, the next stack value is dropped before the second operation reads its
        // operand.
        frame.Pop();
        index = operands.ReadInt16E();
        StackValue local = frame.GetSlot(index).Copy();
        left = ~frame.Pop().ToInt32();
        rightInverted = ~local.ToInt32();
        // ~a | ~b is NAND of the popped value and the copied local.
        frame.Push(new Int32Value(left | rightInverted));
    }

    private void StoreLocal()
    {
        short index = operands.ReadInt16D();
        StackValue value = frame.Pop();
        frame.SetSlot(index, value);
    }

    private void PopPushByteDupStoreToken()
    {
        frame.Pop();
        byte constant = operands.ReadByteB();
        frame.Push(new ByteValue(constant));
        short index = -1;
        StackValue local = frame.GetSlot(index);
        frame.Push(local.Copy());
        int operand = operands.ReadInt32G();
        // The token from the operands is resolved, wrapped as an object, and stored, not pushed.
        StackValue value = new ObjectValue(ResolveToken(operand));
        index = operands.ReadInt16J();
        frame.SetSlot(index, value);
    }

    private void CompareUInt64()
    {
        StackValue right = frame.Pop();
        ulong left = frame.Pop().ToUInt64();
        ulong rightValue = right.ToUInt64();
        // Equal operands push the first constant, a smaller left operand pushes the second, and a
        // greater one leaves zero.
        int flags = 0;
        if (left == rightValue)
        {
            flags = 698045572;
        }
        else if (left < rightValue)
        {
            flags = -2145332991;
        }
        frame.Push(new Int32Value(flags));
    }

    private void AddStoreLocalLoadTwoLocals()
    {
        StackValue right = frame.Pop();
        int left = frame.Pop().ToInt32();
        int rightValue = right.ToInt32();
        StackValue sum = new Int32Value(left + rightValue);
        short index = operands.ReadInt16J();
        frame.SetSlot(index, sum);
        index = operands.ReadInt16J();
        StackValue local = frame.GetSlot(index);
        frame.Push(local.Copy());
        index = operands.ReadInt16J();
        local = frame.GetSlot(index);
        frame.Push(local.Copy());
    }

    private void AddMultiplyLocalByByteLoadLocal()
    {
        StackValue right = frame.Pop();
        int left = frame.Pop().ToInt32();
        int rightValue = right.ToInt32();
        frame.Push(new Int32Value(left + rightValue));
        short index = operands.ReadInt16F();
        StackValue copy = frame.GetSlot(index).Copy();
        byte constant = operands.ReadByteF();
        StackValue operand = new ByteValue(constant);
        // The product goes above the sum, and the local loaded next goes above both.
        frame.Push(Int32Value.MultiplyCheckedUnsignedB(copy, operand));
        index = operands.ReadInt16F();
        StackValue local = frame.GetSlot(index);
        frame.Push(local.Copy());
    }

    private void AddInt32()
    {
        int operand = operands.ReadInt32G();
        StackValue operandValue = new Int32Value(operand);
        int value = frame.Pop().ToInt32();
        int addend = operandValue.ToInt32();
        frame.Push(new Int32Value(value + addend));
    }

    private void PushSumOfSByteAndByte()
    {
        byte first = operands.ReadByteB();
        // The first byte is read as signed, so 0xFF is -1. Bytes 0xFF and 10 therefore give 9,
        // widened to a 64-bit result.
        StackValue left = new SByteValue((sbyte)first);
        byte second = operands.ReadByteB();
        StackValue right = new ByteValue(second);
        long leftValue = left.ToInt64();
        long rightValue = right.ToInt64();
        frame.Push(new Int64Value(leftValue + rightValue));
    }
}
