using System;

public partial class G7985C09 {
    private void E015AF13() {
        short localIndex = J0309DA9.K6BD7219();
        O89AD2BA value = I71DEC18.H3163D01();
        I71DEC18.J618BC10(localIndex, value);
        int operand = J0309DA9.D5AA75B6();
        I71DEC18.HC972B21(new LDA47AAB(BC3BBC04(operand)));
    }

    /// <summary>
    /// Pops one value and pushes ~value | ~operand, which equals ~(value &amp; operand); for
    /// example, 6 and 3 give ~2.
    /// </summary>
    private void J019B61A() {
        byte operand = J0309DA9.BB28712E();
        O89AD2BA constant = new JB1A5A37(operand);
        int left = ~I71DEC18.H3163D01().MA985E96();
        int right = ~constant.MA985E96();
        I71DEC18.HC972B21(new I9849D3C(left | right));
    }

    /// <summary>
    /// Pops three values a, b and c, top first, and pushes ~c &amp; (a &amp; b). For example, a=6,
    /// b=3, c=0 gives 2.
    /// </summary>
    private void HC062418() {
        O89AD2BA top = I71DEC18.H3163D01();
        int first = ~I71DEC18.H3163D01().MA985E96();
        int second = ~top.MA985E96();
        O89AD2BA combined = new I9849D3C(first | second);
        second = ~I71DEC18.H3163D01().MA985E96();
        // Inverting the NAND result gives back a & b from the first two values popped.
        first = ~combined.MA985E96();
        I71DEC18.HC972B21(new I9849D3C(second & first));
    }

    private void P3A3D095() {
        byte count = J0309DA9.HA01CA26();
        // The loop pops once before testing the count, so a count of 0 wraps the byte to 255 and
        // discards 256 values instead of none.
        do {
            I71DEC18.H3163D01();
            count--;
        } while (count != 0);
        int operand = J0309DA9.N4147033();
        I71DEC18.HC972B21(new I9849D3C(operand));
        operand = J0309DA9.N4147033();
        O89AD2BA target = new LDA47AAB(BC3BBC04(operand));
        I71DEC18.HC972B21(new CA30F9A2(target.AEAF2E86(), this));
    }

    private void O291831D() {
        short localIndex = J0309DA9.FA13E128();
        O89AD2BA local = I71DEC18.DE9D2F3D(localIndex);
        I71DEC18.HC972B21(local.D99D589A());
        int operand = J0309DA9.PE919CAD();
        I71DEC18.HC972B21(new LDA47AAB(BC3BBC04(operand)));
    }

    private void CB3CB2B1() {
        short localIndex = J0309DA9.J996109C();
        O89AD2BA value = I71DEC18.H3163D01();
        I71DEC18.J618BC10(localIndex, value);
        // The cast to sbyte sign-extends the byte, so 0xFF becomes -1, not 255.
        byte operand = J0309DA9.K235E1A8();
        I71DEC18.HC972B21(new M0A4F1A8((sbyte)operand));
    }

    private void NF2AE03A() {
        // Slot -1 is a fixed index and is not read from the instruction stream.
        O89AD2BA local = I71DEC18.DE9D2F3D(-1);
        O89AD2BA loaded = local.D99D589A();
        // The stack value and the local are NANDed bitwise.
        int left = ~I71DEC18.H3163D01().MA985E96();
        int right = ~loaded.MA985E96();
        I71DEC18.HC972B21(new I9849D3C(left | right));
    }

    private void N22C218A() {
        short localIndex = J0309DA9.J996109C();
        O89AD2BA local = I71DEC18.DE9D2F3D(localIndex);
        O89AD2BA loaded = local.D99D589A();
        // The popped value is added to the local after the local is read, so the sum uses the
        // local's value before any later stores.
        int left = I71DEC18.H3163D01().MA985E96();
        int right = loaded.MA985E96();
        I71DEC18.HC972B21(new I9849D3C(left + right));
        local = I71DEC18.DE9D2F3D(-2);
        I71DEC18.HC972B21(local.D99D589A());
        localIndex = J0309DA9.J996109C();
        local = I71DEC18.DE9D2F3D(localIndex);
        I71DEC18.HC972B21(local.D99D589A());
        localIndex = J0309DA9.J996109C();
        local = I71DEC18.DE9D2F3D(localIndex);
        I71DEC18.HC972B21(local.D99D589A());
    }

    private void D434B2AD() {
        int operand = J0309DA9.LBA607BD();
        I71DEC18.HC972B21(new LDA47AAB(BC3BBC04(operand)));
    }

    private void IE295D8B() {
        byte operand = J0309DA9.JBA5BFAC();
        O89AD2BA constant = new M0A4F1A8((sbyte)operand);
        int left = I71DEC18.H3163D01().MA985E96();
        int right = constant.MA985E96();
        I71DEC18.HC972B21(new I9849D3C(left + right));
        short localIndex = J0309DA9.A3211539();
        O89AD2BA local = I71DEC18.DE9D2F3D(localIndex);
        O89AD2BA loaded = local.D99D589A();
        left = J0309DA9.PB3F1F16();
        O89AD2BA number = new I9849D3C(left);
        // Pushes ~(local & operand).
        right = ~loaded.MA985E96();
        left = ~number.MA985E96();
        I71DEC18.HC972B21(new I9849D3C(right | left));
    }

    private void AD29CE86() {
        short localIndex = J0309DA9.A3211539();
        O89AD2BA value = I71DEC18.H3163D01();
        I71DEC18.J618BC10(localIndex, value);
        localIndex = J0309DA9.A3211539();
        value = I71DEC18.DE9D2F3D(localIndex);
        I71DEC18.HC972B21(value.D99D589A());
        byte operand = J0309DA9.JBA5BFAC();
        I71DEC18.HC972B21(new JB1A5A37(operand));
    }

    private void L49BEC8B() {
        // The type must be on top of the stack, with the value to convert beneath it and the
        // addend beneath that.
        O89AD2BA typeValue = I71DEC18.H3163D01();
        O89AD2BA source = I71DEC18.H3163D01();
        O89AD2BA converted = source.M8B970B7((System.Type)typeValue.AEAF2E86());
        int left = I71DEC18.H3163D01().MA985E96();
        int right = converted.MA985E96();
        // The addition is unchecked int arithmetic, so an overflow wraps instead of throwing.
        I71DEC18.HC972B21(new I9849D3C(left + right));
        left = J0309DA9.F4B98D18();
        I71DEC18.HC972B21(new I9849D3C(left));
    }

    private void KF347F8C() {
        short localIndex = J0309DA9.D13A0C12();
        O89AD2BA local = I71DEC18.DE9D2F3D(localIndex);
        I71DEC18.HC972B21(local.D99D589A());
        int operand = J0309DA9.F4B98D18();
        I71DEC18.HC972B21(new I9849D3C(operand));
    }
}
