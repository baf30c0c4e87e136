namespace Controller.API;
public partial class InstructionInterpreter
{
    private void A78FC521()
    {
        // The right operand sits on top and is popped first. Swapping these two pops would reverse
        // the operand order.
        H3093623 right = G9B1699A.O1A3C883();
        H3093623 left = G9B1699A.O1A3C883();
        G9B1699A.MC1E5C17(M6A18202.H507250C(left, right));
    }

    private void E6134180()
    {
        short index = M192F589.G93A760D();
        H3093623 local = G9B1699A.C60C15B0(index);
        H3093623 copy = local.J0AC49B1();
        int left = G9B1699A.O1A3C883().I71CC295();
        int right = copy.I71CC295();
        H3093623 sum = new OB903235(left + right);
        H3093623 target = G9B1699A.O1A3C883();
        H3093623 result = new BA0C36A6(target.LA903506(), sum.I71CC295());
        G9B1699A.MC1E5C17(result.B01D1E04());
        int token = M192F589.JF10F789();
        G9B1699A.MC1E5C17(new O409CD26(JBABBCA9(token)));
    }

    private void AF2CFA2F()
    {
        short index = 1;
        H3093623 local = G9B1699A.C60C15B0(index);
        G9B1699A.MC1E5C17(local.J0AC49B1());
        int token = M192F589.A1826EAF();
        G9B1699A.MC1E5C17(new O409CD26(JBABBCA9(token)));
    }

    private void K505D6A9()
    {
        short index = M192F589.M12B231F();
        H3093623 local = G9B1699A.C60C15B0(index);
        G9B1699A.MC1E5C17(local.J0AC49B1());
        index = M192F589.M12B231F();
        local = G9B1699A.C60C15B0(index);
        H3093623 copy = local.J0AC49B1();
        // Complementing both operands and then ANDing gives NOR, ~(a | b). For example, 1 and 2
        // give ~3 = -4.
        int left = ~G9B1699A.O1A3C883().I71CC295();
        int right = ~copy.I71CC295();
        G9B1699A.MC1E5C17(new OB903235(left & right));
    }

    private void O32823A7()
    {
        H3093623 top = G9B1699A.O1A3C883();
        int left = ~G9B1699A.O1A3C883().I71CC295();
        int right = ~top.I71CC295();
        G9B1699A.MC1E5C17(new OB903235(left & right));
        short index = M192F589.GD043329();
        H3093623 local = G9B1699A.C60C15B0(index);
        H3093623 copy = local.J0AC49B1();
        // Complementing both operands and then ORing gives NAND, ~(a & b). For example, 3 and 1
        // give ~1 = -2.
        right = ~G9B1699A.O1A3C883().I71CC295();
        left = ~copy.I71CC295();
        G9B1699A.MC1E5C17(new OB903235(right | left));
    }

    private void ABAC0D16()
    {
        H3093623 top = G9B1699A.O1A3C883();
        object left = G9B1699A.O1A3C883().LA903506();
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
        G9B1699A.MC1E5C17(new OB903235(result));
    }

    private void JD926FB4()
    {
        byte count = M192F589.A6992881();
        // This is a do-while, so at least one token is always pushed. A count of 0 wraps to 255 on
        // the first decrement, so it pushes 256 tokens.
        do
        {
            int token = M192F589.I4A38189();
            G9B1699A.MC1E5C17(new O409CD26(JBABBCA9(token)));
            count--;
        } while (count != 0);
        H3093623 target = G9B1699A.O1A3C883();
        H3093623 argument = G9B1699A.O1A3C883();
        H3093623 result = new J09AA4A2(target.LA903506(), argument);
        G9B1699A.MC1E5C17(result.B01D1E04());
    }

    private void DC149D1B()
    {
        byte value = M192F589.A6992881();
        // The cast reinterprets the byte as signed, so 200 becomes -56.
        G9B1699A.MC1E5C17(new J589CB39((sbyte) value));
    }

    private void G184E19B()
    {
        short index = 0;
        H3093623 stored = null;
        // Slot 0 is cleared before a slot index is read, so a read of slot 0 pushes a copy of
        // null.
        G9B1699A.JEB90837(index, stored);
        index = M192F589.G93A760D();
        H3093623 local = G9B1699A.C60C15B0(index);
        G9B1699A.MC1E5C17(local.J0AC49B1());
    }

    private void D399A905()
    {
        H3093623 top = G9B1699A.O1A3C883();
        int left = G9B1699A.O1A3C883().I71CC295();
        int right = top.I71CC295();
        H3093623 sum = new OB903235(left + right);
        short index = M192F589.I5AC782E();
        // The sum goes into a slot and is not pushed; the next two pops take the values
        // underneath.
        G9B1699A.JEB90837(index, sum);
        H3093623 value = G9B1699A.O1A3C883();
        H3093623 target = G9B1699A.O1A3C883();
        H3093623 result = new BA0C36A6(target.LA903506(), value.I71CC295());
        G9B1699A.MC1E5C17(result.B01D1E04());
        int token = M192F589.F71D90B8();
        G9B1699A.MC1E5C17(new O409CD26(JBABBCA9(token)));
    }

    private void G7AC4783()
    {
        G9B1699A.O1A3C883();
        int token = M192F589.I4A38189();
        G9B1699A.MC1E5C17(new O409CD26(JBABBCA9(token)));
    }

    private void MD9C8B0A()
    {
        short index = M192F589.J80AAB1A();
        H3093623 local = G9B1699A.C60C15B0(index);
        G9B1699A.MC1E5C17(local.J0AC49B1());
        byte value = M192F589.JBBAFAB8();
        G9B1699A.MC1E5C17(new NA34A51B(value));
        index = M192F589.J80AAB1A();
        local = G9B1699A.C60C15B0(index);
        G9B1699A.MC1E5C17(local.J0AC49B1());
    }
}
