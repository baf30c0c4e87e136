public partial class OD95A718
{
    private void OB06BD92()
    {
        // Operands come off in reverse: the first pop is the right-hand value, the second pop is
        // the left-hand one.
        var right = KA26D994.PD29141B();
        var left = KA26D994.PD29141B().I801858B();
        var rightValue = right.I801858B();
        var result = 0;
        // Equal values give 631953961, left below right gives 607708033, and left above right
        // leaves 0.
        if (left == rightValue)
        {
            result = 631953961;
        }
        else if (left < rightValue)
        {
            result = 607708033;
        }
        KA26D994.L996C304(new OD95A718.O4265C12(result));
    }

    private void C91C3EA0()
    {
        var index = EBBE0C39.I2A4781E();
        var value = KA26D994.PD29141B();
        KA26D994.KC35F019(index, value);
    }

    private void E4185599()
    {
        var top = KA26D994.PD29141B();
        var first = KA26D994.PD29141B().P93319A6();
        var second = top.P93319A6();
        OD95A718.G80B888A sum = new OD95A718.O4265C12(first + second);
        // ~a & ~b is NOR, so this pops a third value and keeps only the bits clear in both it and
        // the sum.
        var notPopped = ~KA26D994.PD29141B().P93319A6();
        var notSum = ~sum.P93319A6();
        OD95A718.G80B888A masked = new OD95A718.O4265C12(notPopped & notSum);
        var shiftOperand = EBBE0C39.MFAFCF3D();
        OD95A718.G80B888A shiftValue = new OD95A718.OE84CEA1(shiftOperand);
        var maskedValue = masked.B9073CAC();
        var shift = shiftValue.P93319A6();
        // Only the low five bits of the shift count are used, so a count of 33 shifts by 1.
        OD95A718.G80B888A result = new OD95A718.O4265C12((int)(maskedValue >> (shift & 31)));
        var index = EBBE0C39.OE019E11();
        KA26D994.KC35F019(index, result);
    }

    private void OC9A7329()
    {
        var token = EBBE0C39.E810A48C();
        KA26D994.L996C304(new OD95A718.P4AE3F9C(A00E2594(token)));
        // A zero byte is pushed between the two resolved tokens, so this handler leaves three
        // values on the stack.
        byte zero = 0;
        KA26D994.L996C304(new OD95A718.OE84CEA1(zero));
        token = EBBE0C39.E810A48C();
        OD95A718.G80B888A resolved = new OD95A718.P4AE3F9C(A00E2594(token));
        KA26D994.L996C304(new OD95A718.GA984723(resolved.F49EC70F(), this));
    }

    private void FE0586AB()
    {
        var index = EBBE0C39.BE876712();
        var value = KA26D994.PD29141B();
        KA26D994.KC35F019(index, value);
    }

    private void F8ABBFA1()
    {
        var index = EBBE0C39.EDA03F87();
        var value = KA26D994.PD29141B();
        KA26D994.KC35F019(index, value);
    }

    private void ED16ECA3()
    {
        var top = KA26D994.PD29141B();
        // Both popped operands are combined as NOR before the third pop is added, so three values
        // leave the stack here.
        var notFirst = ~KA26D994.PD29141B().P93319A6();
        var notSecond = ~top.P93319A6();
        OD95A718.G80B888A masked = new OD95A718.O4265C12(notFirst & notSecond);
        var addend = KA26D994.PD29141B().P93319A6();
        KA26D994.L996C304(new OD95A718.O4265C12(addend + masked.P93319A6()));
        var index = EBBE0C39.I7909207();
        var local = KA26D994.L61A96BD(index);
        var copy = local.GE01E5A5();
        var notPopped = ~KA26D994.PD29141B().P93319A6();
        var notCopy = ~copy.P93319A6();
        KA26D994.L996C304(new OD95A718.O4265C12(notPopped & notCopy));
        index = EBBE0C39.I7909207();
        local = KA26D994.L61A96BD(index);
        KA26D994.L996C304(local.GE01E5A5());
    }

    private void H5062F37()
    {
        var constant = EBBE0C39.E810A48C();
        KA26D994.L996C304(new OD95A718.O4265C12(constant));
        var token = EBBE0C39.E810A48C();
        OD95A718.G80B888A resolved = new OD95A718.P4AE3F9C(A00E2594(token));
        KA26D994.L996C304(new OD95A718.GA984723(resolved.F49EC70F(), this));
    }

    private void C99FF7B3()
    {
        // The top value is popped and dropped before the local is read.
        KA26D994.PD29141B();
        var index = EBBE0C39.BE876712();
        var local = KA26D994.L61A96BD(index);
        var copy = local.GE01E5A5();
        var notPopped = ~KA26D994.PD29141B().P93319A6();
        var notCopy = ~copy.P93319A6();
        // ~a | ~b is NAND of the popped value and the local's copy.
        KA26D994.L996C304(new OD95A718.O4265C12(notPopped | notCopy));
        index = EBBE0C39.BE876712();
        local = KA26D994.L61A96BD(index);
        KA26D994.L996C304(local.GE01E5A5());
    }

    private void GB2E40AE()
    {
        var target = KA26D994.PD29141B();
        OD95A718.G80B888A reference = new OD95A718.GA984723(target.F49EC70F(), this);
        // The wrapper target is popped first and the value to store is popped after it.
        var value = KA26D994.PD29141B();
        reference.JC2B63A2(value);
    }

    private void D10B35A8()
    {
        var constant = EBBE0C39.B123E3AA();
        KA26D994.L996C304(new OD95A718.O4265C12(constant));
        var index = EBBE0C39.I2A4781E();
        var local = KA26D994.L61A96BD(index);
        KA26D994.L996C304(local.GE01E5A5());
        // The fixed index -1 is passed to the local lookup in place of an operand read from the
        // stream.
        index = -1;
        local = KA26D994.L61A96BD(index);
        var copy = local.GE01E5A5();
        var notPopped = ~KA26D994.PD29141B().P93319A6();
        var notCopy = ~copy.P93319A6();
        KA26D994.L996C304(new OD95A718.O4265C12(notPopped & notCopy));
    }
}
