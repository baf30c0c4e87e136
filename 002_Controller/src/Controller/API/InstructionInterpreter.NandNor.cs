using System;
namespace Controller.API;

public partial class InstructionInterpreter
{
    private void ExecuteConvertThenPushByteAndInt()
    {
        H3093623 typeValue = G9B1699A.O1A3C883();
        H3093623 value = G9B1699A.O1A3C883();
        // The type entry is read before the value it converts.
        G9B1699A.MC1E5C17(value.E9A416A3((Type)typeValue.LA903506()));

        byte byteOperand = M192F589.A6992881();
        G9B1699A.MC1E5C17(new NA34A51B(byteOperand));

        int intOperand = M192F589.I4A38189();
        G9B1699A.MC1E5C17(new OB903235(intOperand));
    }

    private void ExecuteStoreThroughReference()
    {
        H3093623 address = G9B1699A.O1A3C883();
        H3093623 target = new F902CDB5(address.LA903506(), this);
        H3093623 value = G9B1699A.O1A3C883();
        target.NFB5153E(value);
    }

    private void ExecuteLocalNandNorThenLoadLocal()
    {
        short index = M192F589.M41A0E9A();
        H3093623 local = G9B1699A.C60C15B0(index);
        H3093623 copy = local.J0AC49B1();
        // ~a | ~b equals ~(a & b), a NAND. For a = 12 and b = 10 the result is ~8 = -9.
        int left = ~G9B1699A.O1A3C883().I71CC295();
        int right = ~copy.I71CC295();
        G9B1699A.MC1E5C17(new OB903235(left | right));

        // This slot index is fixed in the handler, not read from the operand stream.
        local = G9B1699A.C60C15B0(-1);
        copy = local.J0AC49B1();
        left = ~G9B1699A.O1A3C883().I71CC295();
        right = ~copy.I71CC295();
        // ~a & ~b equals ~(a | b), a NOR. For a = 12 and b = 10 the result is ~14 = -15.
        G9B1699A.MC1E5C17(new OB903235(left & right));

        index = M192F589.M41A0E9A();
        local = G9B1699A.C60C15B0(index);
        G9B1699A.MC1E5C17(local.J0AC49B1());
    }

    private void ExecuteConstantLocalNor()
    {
        int constant = M192F589.N308688F();
        G9B1699A.MC1E5C17(new OB903235(constant));

        short index = M192F589.M41A0E9A();
        H3093623 local = G9B1699A.C60C15B0(index);
        H3093623 copy = local.J0AC49B1();
        int left = ~G9B1699A.O1A3C883().I71CC295();
        int right = ~copy.I71CC295();
        G9B1699A.MC1E5C17(new OB903235(left & right));
    }

    private void ExecuteNandNorThenLocalNor()
    {
        H3093623 top = G9B1699A.O1A3C883();
        int left = ~G9B1699A.O1A3C883().I71CC295();
        int right = ~top.I71CC295();
        H3093623 nand = new OB903235(left | right);

        // This is a NOR of the next entry with the NAND above, giving ~x & (a & b).
        right = ~G9B1699A.O1A3C883().I71CC295();
        left = ~nand.I71CC295();
        G9B1699A.MC1E5C17(new OB903235(right & left));

        short index = M192F589.G93A760D();
        H3093623 local = G9B1699A.C60C15B0(index);
        G9B1699A.MC1E5C17(local.J0AC49B1());

        local = G9B1699A.C60C15B0(-3);
        H3093623 copy = local.J0AC49B1();
        left = ~G9B1699A.O1A3C883().I71CC295();
        right = ~copy.I71CC295();
        G9B1699A.MC1E5C17(new OB903235(left & right));
    }

    private void ExecuteLocalNandInt64()
    {
        short index = M192F589.M41A0E9A();
        H3093623 local = G9B1699A.C60C15B0(index);
        H3093623 copy = local.J0AC49B1();
        // This is the same NAND on 64-bit values, so the result is wrapped as M6A18202 rather than
        // OB903235.
        long left = ~G9B1699A.O1A3C883().B403AAB2();
        long right = ~copy.B403AAB2();
        G9B1699A.MC1E5C17(new M6A18202(left | right));
    }

    private void ExecuteNorOrThenLocalNorAdd()
    {
        H3093623 top = G9B1699A.O1A3C883();
        int left = ~G9B1699A.O1A3C883().I71CC295();
        int right = ~top.I71CC295();
        H3093623 nor = new OB903235(left & right);

        // This is a NAND of the next entry with the NOR above, giving ~x | (a | b).
        left = ~G9B1699A.O1A3C883().I71CC295();
        right = ~nor.I71CC295();
        G9B1699A.MC1E5C17(new OB903235(left | right));

        short index = M192F589.GD043329();
        H3093623 local = G9B1699A.C60C15B0(index);
        H3093623 copy = local.J0AC49B1();
        left = ~G9B1699A.O1A3C883().I71CC295();
        right = ~copy.I71CC295();
        H3093623 localNor = new OB903235(left & right);

        int addend = G9B1699A.O1A3C883().I71CC295();
        int norValue = localNor.I71CC295();
        // In an unchecked context the sum wraps, so int.MaxValue + 1 gives int.MinValue.
        G9B1699A.MC1E5C17(new OB903235(addend + norValue));
    }

    private void ExecuteStoreLocalPushConstantLoadLocal()
    {
        short index = M192F589.F5235D2D();
        H3093623 value = G9B1699A.O1A3C883();
        G9B1699A.JEB90837(index, value);

        int constant = M192F589.A1826EAF();
        G9B1699A.MC1E5C17(new OB903235(constant));

        index = M192F589.F5235D2D();
        H3093623 local = G9B1699A.C60C15B0(index);
        G9B1699A.MC1E5C17(local.J0AC49B1());
    }

    private void ExecuteLoadLocalThenLocalNand()
    {
        short index = M192F589.G93A760D();
        H3093623 local = G9B1699A.C60C15B0(index);
        G9B1699A.MC1E5C17(local.J0AC49B1());

        index = M192F589.G93A760D();
        local = G9B1699A.C60C15B0(index);
        H3093623 copy = local.J0AC49B1();
        int left = ~G9B1699A.O1A3C883().I71CC295();
        int right = ~copy.I71CC295();
        G9B1699A.MC1E5C17(new OB903235(left | right));
    }

    private void ExecuteInt32Operation()
    {
        // The right operand is read before the left one, so the pair reaches C99BE0A7 in its
        // original order, which matters for operations that are not commutative.
        H3093623 right = G9B1699A.O1A3C883();
        H3093623 left = G9B1699A.O1A3C883();
        G9B1699A.MC1E5C17(OB903235.C99BE0A7(left, right));
    }
}
