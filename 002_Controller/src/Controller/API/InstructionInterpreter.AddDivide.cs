using System;
namespace Controller.API;

public partial class InstructionInterpreter
{
    private void M9972324()
    {
        var first = frame.Pop();
        var second = frame.Pop();
        // The first value popped was the top of the stack, so the deeper value is passed first.
        InstructionInterpreter.H3093623 combined = InstructionInterpreter.OB903235.EB1A3002(second, first);
        int left = frame.Pop().I71CC295();
        int right = combined.I71CC295();
        InstructionInterpreter.H3093623 sum = new InstructionInterpreter.OB903235(left + right);
        short index = operands.ReadInt16B();
        frame.SetSlot(index, sum);
        InstructionInterpreter.H3093623 local = frame.GetSlot(1);
        frame.Push(local.J0AC49B1());
    }

    private void MB252832()
    {
        int operand = operands.ReadInt32B();
        new InstructionInterpreter.OB903235(operand);
        byte value = operands.ReadByteD();
        frame.Push(new InstructionInterpreter.NA34A51B(value));
    }

    private void HAA04203()
    {
        int operand = operands.ReadInt32B();
        InstructionInterpreter.H3093623 offset = new InstructionInterpreter.OB903235(operand);
        int value = frame.Pop().I71CC295();
        int delta = offset.I71CC295();
        InstructionInterpreter.H3093623 result = new InstructionInterpreter.OB903235(value + delta);
        int token = operands.ReadInt32B();
        InstructionInterpreter.H3093623 target = new InstructionInterpreter.O409CD26(ResolveToken(token));
        InstructionInterpreter.H3093623 wrapper = new InstructionInterpreter.F902CDB5(target.LA903506(), this);
        wrapper.NFB5153E(result);
    }

    private void F89C1A11()
    {
        int operand = operands.ReadInt32G();
        frame.Push(new InstructionInterpreter.OB903235(operand));
        short index = operands.ReadInt16J();
        InstructionInterpreter.H3093623 local = frame.GetSlot(index);
        frame.Push(local.J0AC49B1());
        local = frame.GetSlot(-1);
        frame.Push(local.J0AC49B1());
    }

    private void LD025F32()
    {
        InstructionInterpreter.H3093623 type = frame.Pop();
        InstructionInterpreter.H3093623 value = frame.Pop();
        frame.Push(value.E9A416A3((System.Type)type.LA903506()));
        long operand = operands.ReadInt64A();
        frame.Push(new InstructionInterpreter.M6A18202(operand));
        short index = operands.ReadInt16J();
        InstructionInterpreter.H3093623 local = frame.GetSlot(index);
        InstructionInterpreter.H3093623 copy = local.J0AC49B1();
        // ~a & ~b equals ~(a | b), so this pushes the bitwise NOR of the two values; for 1 and 2
        // it pushes ~3, which is -4.
        long left = ~frame.Pop().B403AAB2();
        long right = ~copy.B403AAB2();
        frame.Push(new InstructionInterpreter.M6A18202(left & right));
    }

    private void ND1625B1()
    {
        InstructionInterpreter.H3093623 top = frame.Pop();
        int left = frame.Pop().I71CC295();
        int right = top.I71CC295();
        frame.Push(new InstructionInterpreter.OB903235(left + right));
        short index = operands.ReadInt16C();
        InstructionInterpreter.H3093623 local = frame.GetSlot(index);
        frame.Push(local.J0AC49B1());
        int token = operands.ReadInt32A();
        InstructionInterpreter.H3093623 target = new InstructionInterpreter.O409CD26(ResolveToken(token));
        index = operands.ReadInt16C();
        frame.SetSlot(index, target);
    }

    private void I3027CA4()
    {
        InstructionInterpreter.H3093623 top = frame.Pop();
        int left = frame.Pop().I71CC295();
        int right = top.I71CC295();
        frame.Push(new InstructionInterpreter.OB903235(left + right));
        short index = operands.ReadInt16B();
        InstructionInterpreter.H3093623 local = frame.GetSlot(index);
        InstructionInterpreter.H3093623 copy = local.J0AC49B1();
        // ~a | ~b equals ~(a & b), so this pushes the bitwise NAND; for 6 and 3 it pushes ~2,
        // which is -3.
        int first = ~frame.Pop().I71CC295();
        int second = ~copy.I71CC295();
        frame.Push(new InstructionInterpreter.OB903235(first | second));
    }

    private void J504CFBD()
    {
        InstructionInterpreter.H3093623 top = frame.Pop();
        // Bitwise NOR of the two top values, computed as ~a & ~b.
        int left = ~frame.Pop().I71CC295();
        int right = ~top.I71CC295();
        frame.Push(new InstructionInterpreter.OB903235(left & right));
    }

    private void B2066399()
    {
        // The right operand was pushed last, so it is popped first.
        InstructionInterpreter.H3093623 right = frame.Pop();
        InstructionInterpreter.H3093623 left = frame.Pop();
        frame.Push(InstructionInterpreter.N53DFB1E.P0A80332(left, right));
    }

    private void P4A64F28()
    {
        InstructionInterpreter.H3093623 divisor = frame.Pop();
        // The division is done in double, so a zero divisor gives infinity or NaN rather than
        // throwing.
        double dividend = frame.Pop().G6A59CB5();
        double divisorValue = divisor.G6A59CB5();
        frame.Push(new InstructionInterpreter.FA2D5E3B(dividend / divisorValue));
    }

    private void HF134789()
    {
        InstructionInterpreter.H3093623 top = frame.Pop();
        // The comparison is unsigned, so a value with the top bit set ranks above every value
        // without it.
        uint left = frame.Pop().P51CE184();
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

        frame.Push(new InstructionInterpreter.OB903235(result));
    }

    private void NF835FAB()
    {
        InstructionInterpreter.H3093623 top = frame.Pop();
        int left = frame.Pop().I71CC295();
        int right = top.I71CC295();
        InstructionInterpreter.H3093623 sum = new InstructionInterpreter.OB903235(left + right);
        // The target lies beneath the two summed operands on the stack.
        InstructionInterpreter.H3093623 target = frame.Pop();
        InstructionInterpreter.H3093623 result = new InstructionInterpreter.BA0C36A6(target.LA903506(), sum.I71CC295());
        frame.Push(result.B01D1E04());
    }
}
