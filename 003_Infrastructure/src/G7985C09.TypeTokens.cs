using System;

public partial class G7985C09
{
    private void MB370398()
    {
        // Operands are read in stream order, so the source slot index comes before the constant
        // and the type token; reordering these reads would desynchronize the instruction pointer.
        short index = J0309DA9.FA13E128();
        G7985C09.O89AD2BA value = I71DEC18.H3163D01();
        I71DEC18.J618BC10(index, value);
        byte constant = J0309DA9.L80C661A();
        G7985C09.O89AD2BA constantValue = new G7985C09.JB1A5A37(constant);
        int token = J0309DA9.PE919CAD();
        G7985C09.O89AD2BA typeValue = new G7985C09.LDA47AAB(BC3BBC04(token));
        G7985C09.O89AD2BA converted = constantValue.M8B970B7((System.Type)typeValue.AEAF2E86());
        short targetIndex = J0309DA9.FA13E128();
        I71DEC18.J618BC10(targetIndex, converted);
    }

    private void ME2B48A2()
    {
        G7985C09.O89AD2BA right = I71DEC18.H3163D01();
        // The right operand is popped first because it sits on top of the stack; swapping these
        // pops reverses non-commutative operations.
        G7985C09.O89AD2BA left = I71DEC18.H3163D01();
        I71DEC18.HC972B21(G7985C09.I9849D3C.B9AF0617(left, right));
        byte constant = J0309DA9.HA01CA26();
        I71DEC18.HC972B21(new G7985C09.JB1A5A37(constant));
        short index = J0309DA9.O53A24A7();
        G7985C09.O89AD2BA local = I71DEC18.DE9D2F3D(index);
        I71DEC18.HC972B21(local.D99D589A());
    }

    private void B38BDBAC()
    {
        G7985C09.O89AD2BA value = I71DEC18.H3163D01();
        G7985C09.O89AD2BA copy = value.KBA61129();
        int token = J0309DA9.N4147033();
        G7985C09.O89AD2BA typeValue = new G7985C09.LDA47AAB(BC3BBC04(token));
        I71DEC18.HC972B21(copy.M8B970B7((System.Type)typeValue.AEAF2E86()));
    }

    private void EA3AA21D()
    {
        G7985C09.O89AD2BA right = I71DEC18.H3163D01();
        // Both operands are bitwise-complemented before combining, so left & inverted equals
        // ~(left | right) by De Morgan.
        int left = ~I71DEC18.H3163D01().MA985E96();
        int inverted = ~right.MA985E96();
        I71DEC18.HC972B21(new G7985C09.I9849D3C(left & inverted));
        short index = J0309DA9.DE041E39();
        G7985C09.O89AD2BA local = I71DEC18.DE9D2F3D(index).D99D589A();
        left = ~I71DEC18.H3163D01().MA985E96();
        inverted = ~local.MA985E96();
        I71DEC18.HC972B21(new G7985C09.I9849D3C(left & inverted));
        index = J0309DA9.DE041E39();
        I71DEC18.HC972B21(I71DEC18.DE9D2F3D(index).D99D589A());
    }

    private void G6966E03()
    {
        G7985C09.O89AD2BA value = I71DEC18.H3163D01();
        G7985C09.O89AD2BA target = I71DEC18.H3163D01();
        // The combined value pairs the raw object of the popped value with the second popped value
        // itself, not its raw object.
        G7985C09.O89AD2BA combined = new G7985C09.F43B1A92(value.AEAF2E86(), target);
        G7985C09.O89AD2BA copy = combined.KBA61129();
        byte constant = J0309DA9.DC17AF05();
        G7985C09.O89AD2BA constantValue = new G7985C09.JB1A5A37(constant);
        G7985C09.O89AD2BA result = new G7985C09.K998B337(copy.AEAF2E86(), constantValue.MA985E96());
        I71DEC18.HC972B21(result.KBA61129());
    }

    private void GAA02538()
    {
        short index = J0309DA9.J996109C();
        G7985C09.O89AD2BA local = I71DEC18.DE9D2F3D(index);
        I71DEC18.HC972B21(new G7985C09.HD39DDA5(local));
    }

    private void MCB7B186()
    {
        G7985C09.O89AD2BA right = I71DEC18.H3163D01();
        G7985C09.O89AD2BA left = I71DEC18.H3163D01();
        I71DEC18.HC972B21(G7985C09.F0B73A30.DC252A9C(left, right));
    }

    private void M0A30380()
    {
        short index = J0309DA9.J996109C();
        G7985C09.O89AD2BA value = I71DEC18.H3163D01();
        I71DEC18.J618BC10(index, value);
    }

    private void CB037BAE()
    {
        byte constant = J0309DA9.F6B2C319();
        G7985C09.O89AD2BA constantValue = new G7985C09.JB1A5A37(constant);
        // Complementing both operands before OR gives ~(a & b), the NAND of the popped value and
        // the constant.
        int left = ~I71DEC18.H3163D01().MA985E96();
        int right = ~constantValue.MA985E96();
        I71DEC18.HC972B21(new G7985C09.I9849D3C(left | right));
        // Slot -1 is fixed here rather than read from the instruction stream, so this step
        // consumes no operand bytes.
        short index = -1;
        G7985C09.O89AD2BA local = I71DEC18.DE9D2F3D(index).D99D589A();
        // This pops the value below the NAND result pushed above, not that result itself, because
        // the local's copy has not been pushed yet.
        right = ~I71DEC18.H3163D01().MA985E96();
        left = ~local.MA985E96();
        I71DEC18.HC972B21(new G7985C09.I9849D3C(right & left));
        index = J0309DA9.ED13AC95();
        I71DEC18.HC972B21(I71DEC18.DE9D2F3D(index).D99D589A());
    }

    private void L921512A()
    {
        // The constant is fixed in the handler rather than read from the stream; only the slot
        // index and two ints are consumed.
        byte constant = 62;
        G7985C09.O89AD2BA constantValue = new G7985C09.JB1A5A37(constant);
        short index = J0309DA9.ED13AC95();
        I71DEC18.J618BC10(index, constantValue);
        int operand = J0309DA9.LBA607BD();
        I71DEC18.HC972B21(new G7985C09.I9849D3C(operand));
        int token = J0309DA9.LBA607BD();
        I71DEC18.HC972B21(new G7985C09.LDA47AAB(BC3BBC04(token)));
    }

    private void CB908C39()
    {
        // The type is expected on top of the stack, above the value to convert, and is cast to
        // System.Type, so any other object fails the cast.
        G7985C09.O89AD2BA typeValue = I71DEC18.H3163D01();
        G7985C09.O89AD2BA value = I71DEC18.H3163D01();
        I71DEC18.HC972B21(value.M8B970B7((System.Type)typeValue.AEAF2E86()));
        short index = J0309DA9.ED13AC95();
        G7985C09.O89AD2BA local = I71DEC18.DE9D2F3D(index);
        I71DEC18.HC972B21(local.D99D589A());
        byte constant = J0309DA9.F6B2C319();
        I71DEC18.HC972B21(new G7985C09.JB1A5A37(constant));
    }
}
