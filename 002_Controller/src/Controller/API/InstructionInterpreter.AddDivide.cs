using System;
namespace Controller.API;

public partial class InstructionInterpreter
{
    private void M9972324()
    {
        var first = G9B1699A.O1A3C883();
        var second = G9B1699A.O1A3C883();
        // The first value popped was the top of the stack, so the deeper value is passed first.
        InstructionInterpreter.H3093623 combined = InstructionInterpreter.OB903235.EB1A3002(second, first);
        int left = G9B1699A.O1A3C883().I71CC295();
        int right = combined.I71CC295();
        InstructionInterpreter.H3093623 sum = new InstructionInterpreter.OB903235(left + right);
        short index = M192F589.CF0F8FB7();
        G9B1699A.JEB90837(index, sum);
        InstructionInterpreter.H3093623 local = G9B1699A.C60C15B0(1);
        G9B1699A.MC1E5C17(local.J0AC49B1());
    }

    private void MB252832()
    {
        int operand = M192F589.F71D90B8();
        new InstructionInterpreter.OB903235(operand);
        byte value = M192F589.E7A176A3();
        G9B1699A.MC1E5C17(new InstructionInterpreter.NA34A51B(value));
    }

    private void HAA04203()
    {
        int operand = M192F589.F71D90B8();
        InstructionInterpreter.H3093623 offset = new InstructionInterpreter.OB903235(operand);
        int value = G9B1699A.O1A3C883().I71CC295();
        int delta = offset.I71CC295();
        InstructionInterpreter.H3093623 result = new InstructionInterpreter.OB903235(value + delta);
        int token = M192F589.F71D90B8();
        InstructionInterpreter.H3093623 target = new InstructionInterpreter.O409CD26(JBABBCA9(token));
        InstructionInterpreter.H3093623 wrapper = new InstructionInterpreter.F902CDB5(target.LA903506(), this);
        wrapper.NFB5153E(result);
    }

    private void F89C1A11()
    {
        int operand = M192F589.N308688F();
        G9B1699A.MC1E5C17(new InstructionInterpreter.OB903235(operand));
        short index = M192F589.M41A0E9A();
        InstructionInterpreter.H3093623 local = G9B1699A.C60C15B0(index);
        G9B1699A.MC1E5C17(local.J0AC49B1());
        local = G9B1699A.C60C15B0(-1);
        G9B1699A.MC1E5C17(local.J0AC49B1());
    }

    private void LD025F32()
    {
        InstructionInterpreter.H3093623 type = G9B1699A.O1A3C883();
        InstructionInterpreter.H3093623 value = G9B1699A.O1A3C883();
        G9B1699A.MC1E5C17(value.E9A416A3((System.Type)type.LA903506()));
        long operand = M192F589.A18E351A();
        G9B1699A.MC1E5C17(new InstructionInterpreter.M6A18202(operand));
        short index = M192F589.M41A0E9A();
        InstructionInterpreter.H3093623 local = G9B1699A.C60C15B0(index);
        InstructionInterpreter.H3093623 copy = local.J0AC49B1();
        // ~a & ~b equals ~(a | b), so this pushes the bitwise NOR of the two values; for 1 and 2
        // it pushes ~3, which is -4.
        long left = ~G9B1699A.O1A3C883().B403AAB2();
        long right = ~copy.B403AAB2();
        G9B1699A.MC1E5C17(new InstructionInterpreter.M6A18202(left & right));
    }

    private void ND1625B1()
    {
        InstructionInterpreter.H3093623 top = G9B1699A.O1A3C883();
        int left = G9B1699A.O1A3C883().I71CC295();
        int right = top.I71CC295();
        G9B1699A.MC1E5C17(new InstructionInterpreter.OB903235(left + right));
        short index = M192F589.F5235D2D();
        InstructionInterpreter.H3093623 local = G9B1699A.C60C15B0(index);
        G9B1699A.MC1E5C17(local.J0AC49B1());
        int token = M192F589.A1826EAF();
        InstructionInterpreter.H3093623 target = new InstructionInterpreter.O409CD26(JBABBCA9(token));
        index = M192F589.F5235D2D();
        G9B1699A.JEB90837(index, target);
    }

    private void I3027CA4()
    {
        InstructionInterpreter.H3093623 top = G9B1699A.O1A3C883();
        int left = G9B1699A.O1A3C883().I71CC295();
        int right = top.I71CC295();
        G9B1699A.MC1E5C17(new InstructionInterpreter.OB903235(left + right));
        short index = M192F589.CF0F8FB7();
        InstructionInterpreter.H3093623 local = G9B1699A.C60C15B0(index);
        InstructionInterpreter.H3093623 copy = local.J0AC49B1();
        // ~a | ~b equals ~(a & b), so this pushes the bitwise NAND; for 6 and 3 it pushes ~2,
        // which is -3.
        int first = ~G9B1699A.O1A3C883().I71CC295();
        int second = ~copy.I71CC295();
        G9B1699A.MC1E5C17(new InstructionInterpreter.OB903235(first | second));
    }

    private void J504CFBD()
    {
        InstructionInterpreter.H3093623 top = G9B1699A.O1A3C883();
        // Bitwise NOR of the two top values, computed as ~a & ~b.
        int left = ~G9B1699A.O1A3C883().I71CC295();
        int right = ~top.I71CC295();
        G9B1699A.MC1E5C17(new InstructionInterpreter.OB903235(left & right));
    }

    private void B2066399()
    {
        // The right operand was pushed last, so it is popped first.
        InstructionInterpreter.H3093623 right = G9B1699A.O1A3C883();
        InstructionInterpreter.H3093623 left = G9B1699A.O1A3C883();
        G9B1699A.MC1E5C17(InstructionInterpreter.N53DFB1E.P0A80332(left, right));
    }

    private void P4A64F28()
    {
        InstructionInterpreter.H3093623 divisor = G9B1699A.O1A3C883();
        // The division is done in double, so a zero divisor gives infinity or NaN rather than
        // throwing.
        double dividend = G9B1699A.O1A3C883().G6A59CB5();
        double divisorValue = divisor.G6A59CB5();
        G9B1699A.MC1E5C17(new InstructionInterpreter.FA2D5E3B(dividend / divisorValue));
    }

    private void HF134789()
    {
        InstructionInterpreter.H3093623 top = G9B1699A.O1A3C883();
        // The comparison is unsigned, so a value with the top bit set ranks above every value
        // without it.
        uint left = G9B1699A.O1A3C883().P51CE184();
        uint right = top.P51CE184();
        int result;
        // Each of the three outcomes (equal, greater, less) pushes its own fixed code.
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

        G9B1699A.MC1E5C17(new InstructionInterpreter.OB903235(result));
    }

    private void NF835FAB()
    {
        InstructionInterpreter.H3093623 top = G9B1699A.O1A3C883();
        int left = G9B1699A.O1A3C883().I71CC295();
        int right = top.I71CC295();
        InstructionInterpreter.H3093623 sum = new InstructionInterpreter.OB903235(left + right);
        // The target lies beneath the two summed operands on the stack.
        InstructionInterpreter.H3093623 target = G9B1699A.O1A3C883();
        InstructionInterpreter.H3093623 result = new InstructionInterpreter.BA0C36A6(target.LA903506(), sum.I71CC295());
        G9B1699A.MC1E5C17(result.B01D1E04());
    }
}
