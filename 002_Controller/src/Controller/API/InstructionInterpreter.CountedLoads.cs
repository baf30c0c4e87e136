/*
 * Implements fused instruction handlers for a stack interpreter. Each method reads its inline
 * operands from the shared operand reader in a fixed order, then pops, pushes or updates local
 * slots on the current frame. All handlers share one operand cursor, so reading one operand too
 * many or too few shifts every operand after it. Tokens become objects through ResolveToken, and
 * values taken from slots go through Copy() before they are pushed.
 */
using System;
namespace Controller.API;

public partial class InstructionInterpreter
{
    /// <summary>
    /// Reads, in order, an int, then a byte that is pushed as a ByteValue, then a token that is
    /// resolved and pushed as a static field reference.
    /// </summary>
    private void SkipInt32PushBytePushStaticField()
    {
        int token = this.operands.ReadInt32C();
        new Int32Value(token);
        byte code = this.operands.ReadByteG();
        this.frame.Push(new ByteValue(code));
        token = this.operands.ReadInt32C();
        StackValue member = new ObjectValue(this.ResolveToken(token));
        this.frame.Push(new StaticFieldValue(member.ToObject(), this));
    }
    private void ShiftRightByByteStoreLocalAddSByte()
    {
        byte operand = this.operands.ReadByteG();
        StackValue first = new ByteValue(operand);
        // The value is popped as unsigned, so the shift is logical: 0x80000000 shifted by 4 gives
        // 0x08000000, with no sign extension. C# uses only the low five bits of the count, so a
        // count of 33 shifts by 1.
        uint value = this.frame.Pop().ToUInt32();
        int count = first.ToInt32();
        StackValue shifted = new Int32Value((int)(value >> count));
        short slot = this.operands.ReadInt16A();
        this.frame.SetSlot(slot, shifted);
        // The byte is reinterpreted as signed, so 0xFF adds -1. The add pops the value that lay
        // below the one just stored.
        operand = this.operands.ReadByteG();
        StackValue second = new SByteValue((sbyte)operand);
        int current = this.frame.Pop().ToInt32();
        int step = second.ToInt32();
        this.frame.Push(new Int32Value(current + step));
    }
    private void PushByteLoadLocal()
    {
        byte operand = this.operands.ReadByteD();
        this.frame.Push(new ByteValue(operand));
        short index = this.operands.ReadInt16G();
        StackValue item = this.frame.GetSlot(index);
        this.frame.Push(item.Copy());
    }
    private void PushInt32PushToken()
    {
        sbyte flags;
        int token = this.operands.ReadInt32D();
        this.frame.Push(new Int32Value(token));
        flags = 41;
        do
        {
            token = this.operands.ReadInt32D();
        } while ((flags & 506820764) == 0);
        this.frame.Push(new ObjectValue(this.ResolveToken(token)));
    }
    private void LoadLocalsDereferencePushToken()
    {
        byte count = this.operands.ReadByteC();
        // A do-while runs at least once. A count of 0 wraps to 255 on the first decrement, so the
        // loop runs 256 times.
        do
        {
            short index = this.operands.ReadInt16C();
            StackValue item = this.frame.GetSlot(index);
            this.frame.Push(item.Copy());
            count--;
        } while (count != 0);
        // Only the last local pushed is dereferenced. Earlier ones stay on the stack as they were.
        StackValue top = this.frame.Pop();
        this.frame.Push(top.Dereference());
        int token = this.operands.ReadInt32A();
        this.frame.Push(new ObjectValue(this.ResolveToken(token)));
    }
    private void StoreStaticFieldLoadLocal()
    {
        // The top of the stack names the field. The value below it is the one assigned, so the
        // push order is field last.
        StackValue source = this.frame.Pop();
        StackValue member = new StaticFieldValue(source.ToObject(), this);
        source = this.frame.Pop();
        member.Assign(source);
        short index = this.operands.ReadInt16F();
        StackValue item = this.frame.GetSlot(index);
        this.frame.Push(item.Copy());
    }
    private void CompareNative()
    {
        StackValue right = this.frame.Pop();
        StackValue left = this.frame.Pop();
        long leftValue;
        long rightValue;
        // When PointerSize equals 4, the operands are compared as ToInt32 values widened to long,
        // otherwise as ToInt64 values. Both comparisons are signed.
        if (StackValue.PointerSize == 4)
        {
            leftValue = left.ToInt32();
            rightValue = right.ToInt32();
        }
        else
        {
            leftValue = left.ToInt64();
            rightValue = right.ToInt64();
        }
        // The result stays 0 when left is greater than right. Equal and less-than each push their
        // own constant.
        int result = 0;
        if (leftValue == rightValue)
        {
            result = -1568502746;
        }
        else if (leftValue < rightValue)
        {
            result = -2018867832;
        }
        this.frame.Push(new Int32Value(result));
    }
    private void PopManyPushInt32()
    {
        byte count = this.operands.ReadByteE();
        // As with the local loads, a count operand of 0 makes this loop pop 256 values.
        do
        {
            this.frame.Pop();
            count--;
        } while (count != 0);
        int value = this.operands.ReadInt32F();
        this.frame.Push(new Int32Value(value));
    }
    private void PopStoreByteToSlot6()
    {
        // The popped value is discarded. Slot 6 is fixed, not taken from an operand.
        this.frame.Pop();
        byte operand = this.operands.ReadByteA();
        StackValue item = new ByteValue(operand);
        this.frame.SetSlot(6, item);
    }
    private void LoadLocalDereferenceConvertLoadLocal()
    {
        short index = this.operands.ReadInt16C();
        StackValue item = this.frame.GetSlot(index);
        StackValue copy = item.Copy();
        StackValue target = copy.Dereference();
        int token = this.operands.ReadInt32A();
        StackValue member = new ObjectValue(this.ResolveToken(token));
        // The cast throws InvalidCastException if ToObject returns something that is not a Type.
        this.frame.Push(target.ConvertTo((Type)member.ToObject()));
        index = this.operands.ReadInt16C();
        item = this.frame.GetSlot(index);
        this.frame.Push(item.Copy());
    }
    private void PushUInt16LoadLocal()
    {
        StackValue item;
        short index = this.operands.ReadInt16C();
        // The raw 16-bit operand is reinterpreted, so -1 is pushed as 65535.
        this.frame.Push(new UInt16Value((ushort)index));
        index = this.operands.ReadInt16C();
        item = this.frame.GetSlot(index);
        this.frame.Push(item.Copy());
    }
}
