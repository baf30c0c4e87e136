using System;

public partial class G7985C09
{
    /// <summary>
    /// Each local read goes through D99D589A before its value is used, so the arithmetic never
    /// works on the slot object itself.
    /// </summary>
    private void PE23300A()
    {
        short index = this.J0309DA9.D13A0C12();
        O89AD2BA local = this.I71DEC18.DE9D2F3D(index);
        O89AD2BA copy = local.D99D589A();
        // ~a & ~b equals ~(a | b), so this step builds NOR of the top stack value and the local.
        int left = ~this.I71DEC18.H3163D01().MA985E96();
        int right = ~copy.MA985E96();
        // The top value is popped before the operand is read, so its position on the stack decides
        // which side it takes.
        O89AD2BA combined = new I9849D3C(left & right);
        left = this.I71DEC18.H3163D01().MA985E96();
        right = combined.MA985E96();
        this.I71DEC18.HC972B21(new I9849D3C(left + right));
        index = this.J0309DA9.D13A0C12();
        local = this.I71DEC18.DE9D2F3D(index);
        copy = local.D99D589A();
        left = ~this.I71DEC18.H3163D01().MA985E96();
        right = ~copy.MA985E96();
        this.I71DEC18.HC972B21(new I9849D3C(left | right));
    }

    private void O90227A0()
    {
        O89AD2BA value = this.I71DEC18.H3163D01();
        O89AD2BA converted = value.KBA61129();
        int token = this.J0309DA9.LBA607BD();
        O89AD2BA typeValue = new LDA47AAB(BC3BBC04(token));
        O89AD2BA result = converted.M8B970B7((Type)typeValue.AEAF2E86());
        this.I71DEC18.J618BC10(15, result);
    }

    private void E7A804B8()
    {
        byte count = this.J0309DA9.JBA08A35();
        // A do-while loop runs its body before it tests the count, so a count byte of zero still
        // copies one local. The byte then wraps to 255 and the loop runs 256 times.
        do
        {
            short index = this.J0309DA9.D13A0C12();
            O89AD2BA local = this.I71DEC18.DE9D2F3D(index);
            this.I71DEC18.HC972B21(local.D99D589A());
            count--;
        }
        while (count != 0);
        O89AD2BA top = this.I71DEC18.H3163D01();
        // ~a | ~b equals ~(a & b), so this step computes NAND of the two popped values.
        int left = ~this.I71DEC18.H3163D01().MA985E96();
        int right = ~top.MA985E96();
        O89AD2BA combined = new I9849D3C(left | right);
        byte amount = this.J0309DA9.JBA08A35();
        O89AD2BA shift = new JB1A5A37(amount);
        // Shifting the value as a uint makes the right shift logical, with zeros filling from the
        // left. For example, 0xFFFFFFFF >> 4 gives 0x0FFFFFFF, not -1.
        uint bits = combined.P485E430();
        int distance = shift.MA985E96();
        this.I71DEC18.HC972B21(new I9849D3C((int)(bits >> distance)));
    }

    private void H418DA0C()
    {
        O89AD2BA top = this.I71DEC18.H3163D01();
        int left = ~this.I71DEC18.H3163D01().MA985E96();
        int right = ~top.MA985E96();
        this.I71DEC18.HC972B21(new I9849D3C(left & right));
        byte operand = this.J0309DA9.BB28712E();
        this.I71DEC18.HC972B21(new JB1A5A37(operand));
    }

    private void P409A98C()
    {
        int token = this.J0309DA9.I312ED16();
        O89AD2BA typeValue = new LDA47AAB(BC3BBC04(token));
        O89AD2BA value = this.I71DEC18.H3163D01();
        this.I71DEC18.HC972B21(value.M8B970B7((Type)typeValue.AEAF2E86()));
        short index = this.J0309DA9.J996109C();
        O89AD2BA local = this.I71DEC18.DE9D2F3D(index);
        O89AD2BA copy = local.D99D589A();
        int left = this.I71DEC18.H3163D01().MA985E96();
        int right = copy.MA985E96();
        this.I71DEC18.HC972B21(new I9849D3C(left + right));
        index = this.J0309DA9.J996109C();
        local = this.I71DEC18.DE9D2F3D(index);
        this.I71DEC18.HC972B21(local.D99D589A());
    }

    private void L6296C3B()
    {
        O89AD2BA local = this.I71DEC18.DE9D2F3D(4);
        O89AD2BA copy = local.D99D589A();
        short index = this.J0309DA9.O53A24A7();
        this.I71DEC18.J618BC10(index, copy);
    }

    private void BE9D9B1E()
    {
        long Hb893DF5 = this.J0309DA9.K80D91A3();
        this.I71DEC18.HC972B21(new F0B73A30(Hb893DF5));
    }

    private void H0389289()
    {
        O89AD2BA top = this.I71DEC18.H3163D01();
        // The == test here compares object references, not values, so two equal boxed values can
        // still take the else path.
        object left = this.I71DEC18.H3163D01().AEAF2E86();
        object right = top.AEAF2E86();
        int result;
        if (left == right)
        {
            result = -651607920;
        }
        else if (left != null)
        {
            result = 0;
        }
        else
        {
            result = -1138740896;
        }
        this.I71DEC18.HC972B21(new I9849D3C(result));
    }

    private void D6B98517()
    {
        int token = this.J0309DA9.EB3172B3();
        O89AD2BA typeValue = new LDA47AAB(BC3BBC04(token));
        this.I71DEC18.HC972B21(typeValue.KBA61129());
        token = this.J0309DA9.EB3172B3();
        this.I71DEC18.HC972B21(new LDA47AAB(BC3BBC04(token)));
    }
}
