/*
 * Runs fused interpreter handlers, each of which replays a fixed sequence of stack operations
 * against the shared frame and the operands stream. Each handler pops its inputs from the frame's
 * evaluation stack, reads any immediates from operands in encoding order, and then either pushes
 * results or writes them to locals, static fields or array elements. The operand reads must stay
 * in the order the handlers perform them, because each read advances the stream for the next one.
 */
using System;
namespace Controller.API;

public partial class InstructionInterpreter
{
    /// <summary>
    /// Multiplies the top two values, adds the value beneath them, stores the sum in the local at
    /// an Int16 index, then pushes a copy of slot 1; for example, stack [5, 3, 4] with 4 on top
    /// gives 3*4=12, then 5+12=17.
    /// </summary>
    private void MultiplyCheckedAddStoreLocalLoadSlot1()
    {
        var first = frame.Pop();
        var second = frame.Pop();
        // first was the top, so passing second before first keeps the operands in their stack
        // order.
        InstructionInterpreter.StackValue combined = InstructionInterpreter.Int32Value.MultiplyCheckedC(second, first);
        int left = frame.Pop().ToInt32();
        int right = combined.ToInt32();
        InstructionInterpreter.StackValue sum = new InstructionInterpreter.Int32Value(left + right);
        short index = operands.ReadInt16B();
        frame.SetSlot(index, sum);
        InstructionInterpreter.StackValue local = frame.GetSlot(1);
        frame.Push(local.Copy());
    }

    /// <summary>
    /// The Int32 operand is read only to step past it, so the byte after it is the one that gets
    /// pushed.
    /// </summary>
    private void SkipInt32PushByte()
    {
        int operand = operands.ReadInt32B();
        new InstructionInterpreter.Int32Value(operand);
        byte value = operands.ReadByteD();
        frame.Push(new InstructionInterpreter.ByteValue(value));
    }

    /// <summary>
    /// Adds the Int32 immediate to the popped value and writes the sum through StaticFieldValue to
    /// the field resolved from the token that follows; for example, 10 with immediate 5 stores 15.
    /// </summary>
    private void AddInt32StoreStaticField()
    {
        int operand = operands.ReadInt32B();
        InstructionInterpreter.StackValue offset = new InstructionInterpreter.Int32Value(operand);
        int value = frame.Pop().ToInt32();
        int delta = offset.ToInt32();
        InstructionInterpreter.StackValue result = new InstructionInterpreter.Int32Value(value + delta);
        int token = operands.ReadInt32B();
        InstructionInterpreter.StackValue target = new InstructionInterpreter.ObjectValue(ResolveToken(token));
        InstructionInterpreter.StackValue wrapper = new InstructionInterpreter.StaticFieldValue(target.ToObject(), this);
        wrapper.Assign(result);
    }

    /// <summary>
    /// Pushes an Int32 immediate, then a copy of a local, then a copy of slot -1.
    /// </summary>
    private void PushInt32LoadLocalDup()
    {
        int operand = operands.ReadInt32G();
        frame.Push(new InstructionInterpreter.Int32Value(operand));
        short index = operands.ReadInt16J();
        InstructionInterpreter.StackValue local = frame.GetSlot(index);
        frame.Push(local.Copy());
        local = frame.GetSlot(-1);
        frame.Push(local.Copy());
    }

    /// <summary>
    /// Converts the value beneath the top to the System.Type on top, leaves it on the stack, then
    /// pushes an Int64 immediate and replaces that immediate with the NOR of it and a local.
    /// </summary>
    private void ConvertPushInt64NorLocal()
    {
        InstructionInterpreter.StackValue type = frame.Pop();
        InstructionInterpreter.StackValue value = frame.Pop();
        frame.Push(value.ConvertTo((System.Type)type.ToObject()));
        long operand = operands.ReadInt64A();
        frame.Push(new InstructionInterpreter.Int64Value(operand));
        short index = operands.ReadInt16J();
        InstructionInterpreter.StackValue local = frame.GetSlot(index);
        InstructionInterpreter.StackValue copy = local.Copy();
        // ~a & ~b equals ~(a | b); for example, 0b1100 and 0b1010 give ~0b1110.
        long left = ~frame.Pop().ToInt64();
        long right = ~copy.ToInt64();
        frame.Push(new InstructionInterpreter.Int64Value(left & right));
    }

    /// <summary>
    /// The operand order is Int16 local index, Int32 token, Int16 target index.
    /// </summary>
    private void AddLoadLocalStoreToken()
    {
        InstructionInterpreter.StackValue top = frame.Pop();
        int left = frame.Pop().ToInt32();
        int right = top.ToInt32();
        frame.Push(new InstructionInterpreter.Int32Value(left + right));
        short index = operands.ReadInt16C();
        InstructionInterpreter.StackValue local = frame.GetSlot(index);
        frame.Push(local.Copy());
        int token = operands.ReadInt32A();
        InstructionInterpreter.StackValue target = new InstructionInterpreter.ObjectValue(ResolveToken(token));
        index = operands.ReadInt16C();
        frame.SetSlot(index, target);
    }

    /// <summary>
    /// The sum pushed here is popped straight back as the left input of the NAND with the local.
    /// </summary>
    private void AddNandLocal()
    {
        InstructionInterpreter.StackValue top = frame.Pop();
        int left = frame.Pop().ToInt32();
        int right = top.ToInt32();
        frame.Push(new InstructionInterpreter.Int32Value(left + right));
        short index = operands.ReadInt16B();
        InstructionInterpreter.StackValue local = frame.GetSlot(index);
        InstructionInterpreter.StackValue copy = local.Copy();
        int first = ~frame.Pop().ToInt32();
        int second = ~copy.ToInt32();
        // ~a | ~b equals ~(a & b).
        frame.Push(new InstructionInterpreter.Int32Value(first | second));
    }

    private void Nor()
    {
        InstructionInterpreter.StackValue top = frame.Pop();
        int left = ~frame.Pop().ToInt32();
        int right = ~top.ToInt32();
        frame.Push(new InstructionInterpreter.Int32Value(left & right));
    }

    private void MultiplyCheckedUnsignedNative()
    {
        InstructionInterpreter.StackValue right = frame.Pop();
        InstructionInterpreter.StackValue left = frame.Pop();
        frame.Push(InstructionInterpreter.IntPtrValue.MultiplyCheckedUnsigned(left, right));
    }

    /// <summary>
    /// Double division raises no exception on zero and yields infinity or NaN instead.
    /// </summary>
    private void DivideDouble()
    {
        InstructionInterpreter.StackValue divisor = frame.Pop();
        double dividend = frame.Pop().ToDouble();
        double divisorValue = divisor.ToDouble();
        frame.Push(new InstructionInterpreter.DoubleValue(dividend / divisorValue));
    }

    /// <summary>
    /// Compares as unsigned, so -1 becomes 4294967295 and counts as greater than 1, which gives 0;
    /// equality and less-than each push their own constant.
    /// </summary>
    private void CompareUInt32()
    {
        InstructionInterpreter.StackValue top = frame.Pop();
        uint left = frame.Pop().ToUInt32();
        uint right = top.ToUInt32();
        int result;
        if (left == right)
        {
            result = 781699601;
        }
        else if (left >= right)
        {
            result = 0;
        }
        else
        {
            result = 1989632838;
        }

        frame.Push(new InstructionInterpreter.Int32Value(result));
    }

    /// <summary>
    /// The top two ints are summed into an index, then the array beneath them is popped; for
    /// example, [arr, 2, 3] loads arr[5].
    /// </summary>
    private void AddLoadElement()
    {
        InstructionInterpreter.StackValue top = frame.Pop();
        int left = frame.Pop().ToInt32();
        int right = top.ToInt32();
        InstructionInterpreter.StackValue sum = new InstructionInterpreter.Int32Value(left + right);
        InstructionInterpreter.StackValue target = frame.Pop();
        InstructionInterpreter.StackValue result = new InstructionInterpreter.ArrayElementValue(target.ToObject(), sum.ToInt32());
        frame.Push(result.Dereference());
    }
}
