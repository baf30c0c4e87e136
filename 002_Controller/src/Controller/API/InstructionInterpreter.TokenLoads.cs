namespace Controller.API;
public partial class InstructionInterpreter
{
    private void A78FC521()
    {
        // The right operand sits on top and is popped first. Swapping these two pops would reverse
        // the operand order.
        H3093623 right = frame.Pop();
        H3093623 left = frame.Pop();
        frame.Push(M6A18202.H507250C(left, right));
    }

    private void E6134180()
    {
        short index = operands.ReadInt16E();
        H3093623 local = frame.GetSlot(index);
        H3093623 copy = local.J0AC49B1();
        int left = frame.Pop().I71CC295();
        int right = copy.I71CC295();
        H3093623 sum = new OB903235(left + right);
        H3093623 target = frame.Pop();
        H3093623 result = new BA0C36A6(target.LA903506(), sum.I71CC295());
        frame.Push(result.B01D1E04());
        int token = operands.ReadInt32F();
        frame.Push(new O409CD26(ResolveToken(token)));
    }

    private void AF2CFA2F()
    {
        short index = 1;
        H3093623 local = frame.GetSlot(index);
        frame.Push(local.J0AC49B1());
        int token = operands.ReadInt32A();
        frame.Push(new O409CD26(ResolveToken(token)));
    }

    private void K505D6A9()
    {
        short index = operands.ReadInt16I();
        H3093623 local = frame.GetSlot(index);
        frame.Push(local.J0AC49B1());
        index = operands.ReadInt16I();
        local = frame.GetSlot(index);
        H3093623 copy = local.J0AC49B1();
        // Complementing both operands and then ANDing gives NOR, ~(a | b). For example, 1 and 2
        // give ~3 = -4.
        int left = ~frame.Pop().I71CC295();
        int right = ~copy.I71CC295();
        frame.Push(new OB903235(left & right));
    }

    private void O32823A7()
    {
        H3093623 top = frame.Pop();
        int left = ~frame.Pop().I71CC295();
        int right = ~top.I71CC295();
        frame.Push(new OB903235(left & right));
        short index = operands.ReadInt16F();
        H3093623 local = frame.GetSlot(index);
        H3093623 copy = local.J0AC49B1();
        // Complementing both operands and then ORing gives NAND, ~(a & b). For example, 3 and 1
        // give ~1 = -2.
        right = ~frame.Pop().I71CC295();
        left = ~copy.I71CC295();
        frame.Push(new OB903235(right | left));
    }

    private void ABAC0D16()
    {
        H3093623 top = frame.Pop();
        object left = frame.Pop().LA903506();
        object right = top.LA903506();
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
        frame.Push(new OB903235(result));
    }

    private void JD926FB4()
    {
        byte count = operands.ReadByteA();
        // This is a do-while, so at least one token is always pushed. A count of 0 wraps to 255 on
        // the first decrement, so it pushes 256 tokens.
        do
        {
            int token = operands.ReadInt32E();
            frame.Push(new O409CD26(ResolveToken(token)));
            count--;
        } while (count != 0);
        H3093623 target = frame.Pop();
        H3093623 argument = frame.Pop();
        H3093623 result = new J09AA4A2(target.LA903506(), argument);
        frame.Push(result.B01D1E04());
    }

    private void DC149D1B()
    {
        byte value = operands.ReadByteA();
        // The cast reinterprets the byte as signed, so 200 becomes -56.
        frame.Push(new J589CB39((sbyte) value));
    }

    private void G184E19B()
    {
        short index = 0;
        H3093623 stored = null;
        // Slot 0 is cleared before a slot index is read, so a read of slot 0 pushes a copy of
        // null.
        frame.SetSlot(index, stored);
        index = operands.ReadInt16E();
        H3093623 local = frame.GetSlot(index);
        frame.Push(local.J0AC49B1());
    }

    private void D399A905()
    {
        H3093623 top = frame.Pop();
        int left = frame.Pop().I71CC295();
        int right = top.I71CC295();
        H3093623 sum = new OB903235(left + right);
        short index = operands.ReadInt16G();
        // The sum goes into a slot and is not pushed; the next two pops take the values
        // underneath.
        frame.SetSlot(index, sum);
        H3093623 value = frame.Pop();
        H3093623 target = frame.Pop();
        H3093623 result = new BA0C36A6(target.LA903506(), value.I71CC295());
        frame.Push(result.B01D1E04());
        int token = operands.ReadInt32B();
        frame.Push(new O409CD26(ResolveToken(token)));
    }

    private void G7AC4783()
    {
        frame.Pop();
        int token = operands.ReadInt32E();
        frame.Push(new O409CD26(ResolveToken(token)));
    }

    private void MD9C8B0A()
    {
        short index = operands.ReadInt16H();
        H3093623 local = frame.GetSlot(index);
        frame.Push(local.J0AC49B1());
        byte value = operands.ReadByteH();
        frame.Push(new NA34A51B(value));
        index = operands.ReadInt16H();
        local = frame.GetSlot(index);
        frame.Push(local.J0AC49B1());
    }
}
