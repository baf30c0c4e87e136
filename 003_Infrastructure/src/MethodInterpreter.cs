using System;

public partial class MethodInterpreter
{
    /// <summary>
    /// Each local read goes through Copy before its value is used, so the arithmetic never
    /// works on the slot object itself.
    /// </summary>
    private void NorLocalAddThenNandLocal()
    {
        short index = this.instructions.ReadShort2();
        StackValue local = this.frame.GetLocal(index);
        StackValue copy = local.Copy();
        // ~a & ~b equals ~(a | b), so this step builds NOR of the top stack value and the local.
        int left = ~this.frame.Pop().ToInt32();
        int right = ~copy.ToInt32();
        // The top value is popped before the operand is read, so its position on the stack decides
        // which side it takes.
        StackValue combined = new Int32Value(left & right);
        left = this.frame.Pop().ToInt32();
        right = combined.ToInt32();
        this.frame.Push(new Int32Value(left + right));
        index = this.instructions.ReadShort2();
        local = this.frame.GetLocal(index);
        copy = local.Copy();
        left = ~this.frame.Pop().ToInt32();
        right = ~copy.ToInt32();
        this.frame.Push(new Int32Value(left | right));
    }

    private void ConvertAddressThenStoreLocal()
    {
        StackValue value = this.frame.Pop();
        StackValue converted = value.GetAddress();
        int token = this.instructions.ReadInt6();
        StackValue typeValue = new ObjectValue(ResolveToken(token));
        StackValue result = converted.ConvertTo((Type)typeValue.ToObject());
        this.frame.SetLocal(15, result);
    }

    private void LoadLocalsNandThenShiftRight()
    {
        byte count = this.instructions.ReadByte7();
        // A do-while loop runs its body before it tests the count, so a count byte of zero still
        // copies one local. The byte then wraps to 255 and the loop runs 256 times.
        do
        {
            short index = this.instructions.ReadShort2();
            StackValue local = this.frame.GetLocal(index);
            this.frame.Push(local.Copy());
            count--;
        }
        while (count != 0);
        StackValue top = this.frame.Pop();
        // ~a | ~b equals ~(a & b), so this step computes NAND of the two popped values.
        int left = ~this.frame.Pop().ToInt32();
        int right = ~top.ToInt32();
        StackValue combined = new Int32Value(left | right);
        byte amount = this.instructions.ReadByte7();
        StackValue shift = new ByteValue(amount);
        // Shifting the value as a uint makes the right shift logical, with zeros filling from the
        // left. For example, 0xFFFFFFFF >> 4 gives 0x0FFFFFFF, not -1.
        uint bits = combined.ToUInt32();
        int distance = shift.ToInt32();
        this.frame.Push(new Int32Value((int)(bits >> distance)));
    }

    private void NorThenPushByte()
    {
        StackValue top = this.frame.Pop();
        int left = ~this.frame.Pop().ToInt32();
        int right = ~top.ToInt32();
        this.frame.Push(new Int32Value(left & right));
        byte operand = this.instructions.ReadByte1();
        this.frame.Push(new ByteValue(operand));
    }

    private void ConvertAddLocalThenLoadLocal()
    {
        int token = this.instructions.ReadInt5();
        StackValue typeValue = new ObjectValue(ResolveToken(token));
        StackValue value = this.frame.Pop();
        this.frame.Push(value.ConvertTo((Type)typeValue.ToObject()));
        short index = this.instructions.ReadShort6();
        StackValue local = this.frame.GetLocal(index);
        StackValue copy = local.Copy();
        int left = this.frame.Pop().ToInt32();
        int right = copy.ToInt32();
        this.frame.Push(new Int32Value(left + right));
        index = this.instructions.ReadShort6();
        local = this.frame.GetLocal(index);
        this.frame.Push(local.Copy());
    }

    private void CopyLocal4ToLocal()
    {
        StackValue local = this.frame.GetLocal(4);
        StackValue copy = local.Copy();
        short index = this.instructions.ReadShort10();
        this.frame.SetLocal(index, copy);
    }

    private void PushInt64Operand5()
    {
        long operand = this.instructions.ReadLong6();
        this.frame.Push(new Int64Value(operand));
    }

    private void CompareReferences2()
    {
        StackValue top = this.frame.Pop();
        // The == test here compares object references, not values, so two equal boxed values can
        // still take the else path.
        object left = this.frame.Pop().ToObject();
        object right = top.ToObject();
        int result;
        if (left == right)
        {
            result = -651607920;
        }
        else if (left != null)
        {
            result = 0;
        }
        else
        {
            result = -1138740896;
        }
        this.frame.Push(new Int32Value(result));
    }

    private void PushTokenAddressThenToken()
    {
        int token = this.instructions.ReadInt2();
        StackValue typeValue = new ObjectValue(ResolveToken(token));
        this.frame.Push(typeValue.GetAddress());
        token = this.instructions.ReadInt2();
        this.frame.Push(new ObjectValue(ResolveToken(token)));
    }
}
