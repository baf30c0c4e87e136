public partial class MethodInterpreter
{
    void E194A1AE()
    {
        short index = instructions.ReadShort9();
        MethodInterpreter.StackValue local = frame.GetLocal(index);
        MethodInterpreter.StackValue copy = local.Copy();
        // The two complements combined with AND give NOR, ~(a | b). The second popped value is the
        // deeper operand, and the local's copy is the other.
        int left = ~frame.Pop().ToInt32();
        int right = ~copy.ToInt32();
        MethodInterpreter.StackValue inner = new Int32Value(left & right);
        left = ~frame.Pop().ToInt32();
        // A second NOR against the first result. With the same value on both sides, NOR acts as
        // NOT.
        right = ~inner.ToInt32();
        MethodInterpreter.StackValue result = new Int32Value(left & right);
        index = instructions.ReadShort9();
        frame.SetLocal(index, result);
    }
    void F0B23681()
    {
        MethodInterpreter.StackValue top = frame.Pop();
        int left = frame.Pop().ToInt32();
        int right = top.ToInt32();
        frame.Push(new Int32Value(left + right));
        short index = instructions.ReadShort5();
        MethodInterpreter.StackValue local = frame.GetLocal(index);
        MethodInterpreter.StackValue copy = local.Copy();
        left = ~frame.Pop().ToInt32();
        right = ~copy.ToInt32();
        frame.Push(new Int32Value(left & right));
        index = instructions.ReadShort5();
        local = frame.GetLocal(index);
        frame.Push(local.Copy());
        int constant = instructions.ReadInt10();
        frame.Push(new Int32Value(constant));
    }
    void M5BAAF13()
    {
        short index = instructions.ReadShort10();
        MethodInterpreter.StackValue value = frame.Pop();
        frame.SetLocal(index, value);
        byte operand = instructions.ReadByte5();
        frame.Push(new ByteValue(operand));
    }
    /// <summary>
    /// Compares as unsigned, so a negative int counts as greater than any non-negative one. Equal
    /// and less each push their own constant, and greater pushes 0.
    /// </summary>
    void GEAD46B5()
    {
        MethodInterpreter.StackValue top = frame.Pop();
        uint left = frame.Pop().ToUInt32();
        uint right = top.ToUInt32();
        int result = 0;
        if (left == right)
        {
            result = -535127784;
        }
        else if (left < right)
        {
            result = -2110944767;
        }
        frame.Push(new Int32Value(result));
    }
    void K2360D83()
    {
        frame.Push(new SByteValue((sbyte)-1));
        int operand = instructions.ReadInt1();
        frame.Push(new ObjectValue(ResolveToken(operand)));
    }
    void AE3C659E()
    {
        byte count = instructions.ReadByte6();
        // This is a do-while on a byte, so a count of 0 wraps to 255 and pops 256 values, not
        // none.
        do
        {
            frame.Pop();
            count--;
        }
        while (count != 0);
        int constant = instructions.ReadInt4();
        frame.Push(new Int32Value(constant));
    }
    void HBA3D406()
    {
        MethodInterpreter.StackValue top = frame.Pop();
        int left = ~frame.Pop().ToInt32();
        int right = ~top.ToInt32();
        MethodInterpreter.StackValue combined = new Int32Value(left & right);
        byte operand = instructions.ReadByte10();
        MethodInterpreter.StackValue shift = new ByteValue(operand);
        uint bits = combined.ToUInt32();
        int count = shift.ToInt32();
        // The combined bits are read unsigned, so the shift fills with zeros. Masking with 31
        // keeps the count in 0..31, as C# does for int shifts.
        frame.Push(new Int32Value((int)(bits >> (count & 31))));
        short index = instructions.ReadShort5();
        MethodInterpreter.StackValue local = frame.GetLocal(index);
        frame.Push(local.Copy());
    }
    void DF85F227()
    {
        MethodInterpreter.StackValue top = frame.Pop();
        MethodInterpreter.StackValue next = frame.Pop();
        // The top is popped first, so the arguments are passed as (next, top) to keep the original
        // operand order.
        frame.Push(Int64Value.Remainder(next, top));
    }
    void K8825DB9()
    {
        // The popped value is discarded.
        frame.Pop();
        short index = instructions.ReadShort10();
        MethodInterpreter.StackValue local = frame.GetLocal(index);
        MethodInterpreter.StackValue copy = local.Copy();
        MethodInterpreter.StackValue shift = new ByteValue(8);
        ulong bits = copy.ToUInt64();
        int count = shift.ToInt32();
        // A 64-bit unsigned shift, so the low byte is dropped and the top 8 bits become zero.
        MethodInterpreter.StackValue result = new Int64Value((long)(bits >> (count & 63)));
        index = instructions.ReadShort10();
        frame.SetLocal(index, result);
    }
    void G108AEB0()
    {
        MethodInterpreter.StackValue top = frame.Pop();
        int left = ~frame.Pop().ToInt32();
        int right = ~top.ToInt32();
        // The complements combined with OR give NAND, ~(a & b).
        frame.Push(new Int32Value(left | right));
        int constant = instructions.ReadInt3();
        frame.Push(new Int32Value(constant));
    }
    void F6355CA7()
    {
        MethodInterpreter.StackValue top = frame.Pop();
        int left = ~frame.Pop().ToInt32();
        int right = ~top.ToInt32();
        MethodInterpreter.StackValue inner = new Int32Value(left & right);
        left = ~frame.Pop().ToInt32();
        right = ~inner.ToInt32();
        frame.Push(new Int32Value(left & right));
        short index = instructions.ReadShort1();
        MethodInterpreter.StackValue local = frame.GetLocal(index);
        frame.Push(local.Copy());
    }
}
