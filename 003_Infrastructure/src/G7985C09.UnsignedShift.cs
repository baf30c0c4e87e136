public partial class G7985C09
{
    void E194A1AE()
    {
        short index = J0309DA9.N5310727();
        G7985C09.O89AD2BA local = I71DEC18.DE9D2F3D(index);
        G7985C09.O89AD2BA copy = local.D99D589A();
        // The two complements combined with AND give NOR, ~(a | b). The second popped value is the
        // deeper operand, and the local's copy is the other.
        int left = ~I71DEC18.H3163D01().MA985E96();
        int right = ~copy.MA985E96();
        G7985C09.O89AD2BA inner = new I9849D3C(left & right);
        left = ~I71DEC18.H3163D01().MA985E96();
        // A second NOR against the first result. With the same value on both sides, NOR acts as
        // NOT.
        right = ~inner.MA985E96();
        G7985C09.O89AD2BA result = new I9849D3C(left & right);
        index = J0309DA9.N5310727();
        I71DEC18.J618BC10(index, result);
    }
    void F0B23681()
    {
        G7985C09.O89AD2BA top = I71DEC18.H3163D01();
        int left = I71DEC18.H3163D01().MA985E96();
        int right = top.MA985E96();
        I71DEC18.HC972B21(new I9849D3C(left + right));
        short index = J0309DA9.FA13E128();
        G7985C09.O89AD2BA local = I71DEC18.DE9D2F3D(index);
        G7985C09.O89AD2BA copy = local.D99D589A();
        left = ~I71DEC18.H3163D01().MA985E96();
        right = ~copy.MA985E96();
        I71DEC18.HC972B21(new I9849D3C(left & right));
        index = J0309DA9.FA13E128();
        local = I71DEC18.DE9D2F3D(index);
        I71DEC18.HC972B21(local.D99D589A());
        int constant = J0309DA9.PE919CAD();
        I71DEC18.HC972B21(new I9849D3C(constant));
    }
    void M5BAAF13()
    {
        short index = J0309DA9.O53A24A7();
        G7985C09.O89AD2BA value = I71DEC18.H3163D01();
        I71DEC18.J618BC10(index, value);
        byte operand = J0309DA9.HA01CA26();
        I71DEC18.HC972B21(new JB1A5A37(operand));
    }
    /// <summary>
    /// Compares as unsigned, so a negative int counts as greater than any non-negative one. Equal
    /// and less each push their own constant, and greater pushes 0.
    /// </summary>
    void GEAD46B5()
    {
        G7985C09.O89AD2BA top = I71DEC18.H3163D01();
        uint left = I71DEC18.H3163D01().P485E430();
        uint right = top.P485E430();
        int result = 0;
        if (left == right)
        {
            result = -535127784;
        }
        else if (left < right)
        {
            result = -2110944767;
        }
        I71DEC18.HC972B21(new I9849D3C(result));
    }
    void K2360D83()
    {
        I71DEC18.HC972B21(new M0A4F1A8((sbyte)-1));
        int operand = J0309DA9.D5AA75B6();
        I71DEC18.HC972B21(new LDA47AAB(BC3BBC04(operand)));
    }
    void AE3C659E()
    {
        byte count = J0309DA9.J53BD192();
        // This is a do-while on a byte, so a count of 0 wraps to 255 and pops 256 values, not
        // none.
        do
        {
            I71DEC18.H3163D01();
            count--;
        }
        while (count != 0);
        int constant = J0309DA9.G9AA5891();
        I71DEC18.HC972B21(new I9849D3C(constant));
    }
    void HBA3D406()
    {
        G7985C09.O89AD2BA top = I71DEC18.H3163D01();
        int left = ~I71DEC18.H3163D01().MA985E96();
        int right = ~top.MA985E96();
        G7985C09.O89AD2BA combined = new I9849D3C(left & right);
        byte operand = J0309DA9.L80C661A();
        G7985C09.O89AD2BA shift = new JB1A5A37(operand);
        uint bits = combined.P485E430();
        int count = shift.MA985E96();
        // The combined bits are read unsigned, so the shift fills with zeros. Masking with 31
        // keeps the count in 0..31, as C# does for int shifts.
        I71DEC18.HC972B21(new I9849D3C((int)(bits >> (count & 31))));
        short index = J0309DA9.FA13E128();
        G7985C09.O89AD2BA local = I71DEC18.DE9D2F3D(index);
        I71DEC18.HC972B21(local.D99D589A());
    }
    void DF85F227()
    {
        G7985C09.O89AD2BA top = I71DEC18.H3163D01();
        G7985C09.O89AD2BA next = I71DEC18.H3163D01();
        // The top is popped first, so the arguments are passed as (next, top) to keep the original
        // operand order.
        I71DEC18.HC972B21(F0B73A30.CDB9E18A(next, top));
    }
    void K8825DB9()
    {
        // The popped value is discarded.
        I71DEC18.H3163D01();
        short index = J0309DA9.O53A24A7();
        G7985C09.O89AD2BA local = I71DEC18.DE9D2F3D(index);
        G7985C09.O89AD2BA copy = local.D99D589A();
        G7985C09.O89AD2BA shift = new JB1A5A37(8);
        ulong bits = copy.M80ADF0D();
        int count = shift.MA985E96();
        // A 64-bit unsigned shift, so the low byte is dropped and the top 8 bits become zero.
        G7985C09.O89AD2BA result = new F0B73A30((long)(bits >> (count & 63)));
        index = J0309DA9.O53A24A7();
        I71DEC18.J618BC10(index, result);
    }
    void G108AEB0()
    {
        G7985C09.O89AD2BA top = I71DEC18.H3163D01();
        int left = ~I71DEC18.H3163D01().MA985E96();
        int right = ~top.MA985E96();
        // The complements combined with OR give NAND, ~(a & b).
        I71DEC18.HC972B21(new I9849D3C(left | right));
        int constant = J0309DA9.F4B98D18();
        I71DEC18.HC972B21(new I9849D3C(constant));
    }
    void F6355CA7()
    {
        G7985C09.O89AD2BA top = I71DEC18.H3163D01();
        int left = ~I71DEC18.H3163D01().MA985E96();
        int right = ~top.MA985E96();
        G7985C09.O89AD2BA inner = new I9849D3C(left & right);
        left = ~I71DEC18.H3163D01().MA985E96();
        right = ~inner.MA985E96();
        I71DEC18.HC972B21(new I9849D3C(left & right));
        short index = J0309DA9.A3211539();
        G7985C09.O89AD2BA local = I71DEC18.DE9D2F3D(index);
        I71DEC18.HC972B21(local.D99D589A());
    }
}
