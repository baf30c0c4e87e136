using System;
namespace Controller.API;

public partial class InstructionInterpreter
{
    private void ExecuteConvertThenPushByteAndInt()
    {
        H3093623 typeValue = frame.Pop();
        H3093623 value = frame.Pop();
        // The type entry is read before the value it converts.
        frame.Push(value.E9A416A3((Type)typeValue.LA903506()));

        byte byteOperand = operands.ReadByteA();
        frame.Push(new NA34A51B(byteOperand));

        int intOperand = operands.ReadInt32E();
        frame.Push(new OB903235(intOperand));
    }

    private void ExecuteStoreThroughReference()
    {
        H3093623 address = frame.Pop();
        H3093623 target = new F902CDB5(address.LA903506(), this);
        H3093623 value = frame.Pop();
        target.NFB5153E(value);
    }

    private void ExecuteLocalNandNorThenLoadLocal()
    {
        short index = operands.ReadInt16J();
        H3093623 local = frame.GetSlot(index);
        H3093623 copy = local.J0AC49B1();
        // ~a | ~b equals ~(a & b), a NAND. For a = 12 and b = 10 the result is ~8 = -9.
        int left = ~frame.Pop().I71CC295();
        int right = ~copy.I71CC295();
        frame.Push(new OB903235(left | right));

        // This slot index is fixed in the handler, not read from the operand stream.
        local = frame.GetSlot(-1);
        copy = local.J0AC49B1();
        left = ~frame.Pop().I71CC295();
        right = ~copy.I71CC295();
        // ~a & ~b equals ~(a | b), a NOR. For a = 12 and b = 10 the result is ~14 = -15.
        frame.Push(new OB903235(left & right));

        index = operands.ReadInt16J();
        local = frame.GetSlot(index);
        frame.Push(local.J0AC49B1());
    }

    private void ExecuteConstantLocalNor()
    {
        int constant = operands.ReadInt32G();
        frame.Push(new OB903235(constant));

        short index = operands.ReadInt16J();
        H3093623 local = frame.GetSlot(index);
        H3093623 copy = local.J0AC49B1();
        int left = ~frame.Pop().I71CC295();
        int right = ~copy.I71CC295();
        frame.Push(new OB903235(left & right));
    }

    private void ExecuteNandNorThenLocalNor()
    {
        H3093623 top = frame.Pop();
        int left = ~frame.Pop().I71CC295();
        int right = ~top.I71CC295();
        H3093623 nand = new OB903235(left | right);

        // This is a NOR of the next entry with the NAND above, giving ~x & (a & b).
        right = ~frame.Pop().I71CC295();
        left = ~nand.I71CC295();
        frame.Push(new OB903235(right & left));

        short index = operands.ReadInt16E();
        H3093623 local = frame.GetSlot(index);
        frame.Push(local.J0AC49B1());

        local = frame.GetSlot(-3);
        H3093623 copy = local.J0AC49B1();
        left = ~frame.Pop().I71CC295();
        right = ~copy.I71CC295();
        frame.Push(new OB903235(left & right));
    }

    private void ExecuteLocalNandInt64()
    {
        short index = operands.ReadInt16J();
        H3093623 local = frame.GetSlot(index);
        H3093623 copy = local.J0AC49B1();
        // This is the same NAND on 64-bit values, so the result is wrapped as M6A18202 rather than
        // OB903235.
        long left = ~frame.Pop().B403AAB2();
        long right = ~copy.B403AAB2();
        frame.Push(new M6A18202(left | right));
    }

    private void ExecuteNorOrThenLocalNorAdd()
    {
        H3093623 top = frame.Pop();
        int left = ~frame.Pop().I71CC295();
        int right = ~top.I71CC295();
        H3093623 nor = new OB903235(left & right);

        // This is a NAND of the next entry with the NOR above, giving ~x | (a | b).
        left = ~frame.Pop().I71CC295();
        right = ~nor.I71CC295();
        frame.Push(new OB903235(left | right));

        short index = operands.ReadInt16F();
        H3093623 local = frame.GetSlot(index);
        H3093623 copy = local.J0AC49B1();
        left = ~frame.Pop().I71CC295();
        right = ~copy.I71CC295();
        H3093623 localNor = new OB903235(left & right);

        int addend = frame.Pop().I71CC295();
        int norValue = localNor.I71CC295();
        // In an unchecked context the sum wraps, so int.MaxValue + 1 gives int.MinValue.
        frame.Push(new OB903235(addend + norValue));
    }

    private void ExecuteStoreLocalPushConstantLoadLocal()
    {
        short index = operands.ReadInt16C();
        H3093623 value = frame.Pop();
        frame.SetSlot(index, value);

        int constant = operands.ReadInt32A();
        frame.Push(new OB903235(constant));

        index = operands.ReadInt16C();
        H3093623 local = frame.GetSlot(index);
        frame.Push(local.J0AC49B1());
    }

    private void ExecuteLoadLocalThenLocalNand()
    {
        short index = operands.ReadInt16E();
        H3093623 local = frame.GetSlot(index);
        frame.Push(local.J0AC49B1());

        index = operands.ReadInt16E();
        local = frame.GetSlot(index);
        H3093623 copy = local.J0AC49B1();
        int left = ~frame.Pop().I71CC295();
        int right = ~copy.I71CC295();
        frame.Push(new OB903235(left | right));
    }

    private void ExecuteInt32Operation()
    {
        // The right operand is read before the left one, so the pair reaches C99BE0A7 in its
        // original order, which matters for operations that are not commutative.
        H3093623 right = frame.Pop();
        H3093623 left = frame.Pop();
        frame.Push(OB903235.C99BE0A7(left, right));
    }
}
