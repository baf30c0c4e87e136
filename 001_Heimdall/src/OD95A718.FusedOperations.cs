public partial class OD95A718
{
    private void StoreByteInFieldAndLoadByte()
    {
        byte value = EBBE0C39.E899262B();
        G80B888A constant = new OE84CEA1(value);
        int fieldToken = EBBE0C39.G232AD00();
        G80B888A field = new P4AE3F9C(A00E2594(fieldToken));
        G80B888A target = new GA984723(field.F49EC70F(), this);
        target.JC2B63A2(constant);
        value = EBBE0C39.E899262B();
        KA26D994.L996C304(new OE84CEA1(value));
    }

    private void LoadLocalNandThenLoadLocal()
    {
        // Fused NAND then load: NAND is written as ~a | ~b, which equals ~(a & b) by De Morgan.
        short index = EBBE0C39.L72346AF();
        G80B888A local = KA26D994.L61A96BD(index);
        G80B888A copy = local.GE01E5A5();
        // The stack top is popped before the local's copy is used, so the local is the right-hand
        // operand.
        int left = ~KA26D994.PD29141B().P93319A6();
        int right = ~copy.P93319A6();
        KA26D994.L996C304(new O4265C12(left | right));
        index = EBBE0C39.L72346AF();
        local = KA26D994.L61A96BD(index);
        KA26D994.L996C304(local.GE01E5A5());
    }

    private void LoadByteShiftRightUnsignedAdd()
    {
        byte count = EBBE0C39.C5B9020E();
        G80B888A shiftCount = new OE84CEA1(count);
        // The value is read as unsigned so the right shift fills with zeros, not the sign bit.
        uint value = KA26D994.PD29141B().B9073CAC();
        int shift = shiftCount.P93319A6();
        // Masking with 31 keeps the shift within 0..31 as a 32-bit shift does; for example a count
        // of 33 shifts by 1.
        G80B888A shifted = new O4265C12((int)(value >> (shift & 31)));
        int left = KA26D994.PD29141B().P93319A6();
        int right = shifted.P93319A6();
        KA26D994.L996C304(new O4265C12(left + right));
    }

    private void LoadLocalNor()
    {
        short index = EBBE0C39.DE3F333D();
        G80B888A local = KA26D994.L61A96BD(index);
        G80B888A copy = local.GE01E5A5();
        // NOR is written as ~a & ~b, which equals ~(a | b).
        int left = ~KA26D994.PD29141B().P93319A6();
        int right = ~copy.P93319A6();
        KA26D994.L996C304(new O4265C12(left & right));
    }

    private void NorIncrementAdd()
    {
        // The first pop is the right operand; popping order fixes which value is which.
        G80B888A top = KA26D994.PD29141B();
        int left = ~KA26D994.PD29141B().P93319A6();
        int right = ~top.P93319A6();
        G80B888A combined = new O4265C12(left & right);
        G80B888A one = new OE84CEA1(1);
        // NOR plus one gives the two's-complement negation of (a | b); for example a|b = 5 gives
        // ~5 + 1 = -5.
        G80B888A incremented = new O4265C12(combined.P93319A6() + one.P93319A6());
        int value = KA26D994.PD29141B().P93319A6();
        KA26D994.L996C304(new O4265C12(value + incremented.P93319A6()));
    }

    private void StoreLocalThenStoreField()
    {
        short index = EBBE0C39.AAB42505();
        // The first pop goes to the local and the second pop is the value stored into the field.
        KA26D994.KC35F019(index, KA26D994.PD29141B());
        int fieldToken = EBBE0C39.E0079428();
        G80B888A field = new P4AE3F9C(A00E2594(fieldToken));
        G80B888A target = new GA984723(field.F49EC70F(), this);
        G80B888A value = KA26D994.PD29141B();
        target.JC2B63A2(value);
    }

    private void LoadByteThenLoadElement()
    {
        byte index = EBBE0C39.MB1D903F();
        G80B888A indexValue = new OE84CEA1(index);
        G80B888A array = KA26D994.PD29141B();
        G80B888A element = new H60E4A13(array.F49EC70F(), indexValue.P93319A6());
        KA26D994.L996C304(element.E7B65804());
    }

    private void WrapTopAsReference()
    {
        G80B888A value = KA26D994.PD29141B();
        KA26D994.L996C304(new GA984723(value.F49EC70F(), this));
    }

    private void CompareReferences()
    {
        G80B888A right = KA26D994.PD29141B();
        // The second pop is the left operand, so both pushes are compared in push order.
        object leftObject = KA26D994.PD29141B().F49EC70F();
        object rightObject = right.F49EC70F();
        int result = 0;
        // Equal references win even when both are null, so the null branch runs only for a null
        // left with a non-null right.
        if (leftObject == rightObject)
        {
            result = 437505056;
        }
        else if (leftObject == null)
        {
            result = 797141125;
        }
        KA26D994.L996C304(new O4265C12(result));
    }

    private void LoadLong()
    {
        long value = EBBE0C39.O380DA32();
        KA26D994.L996C304(new NABDC5AE(value));
    }

    private void ApplyBinaryOperation()
    {
        G80B888A right = KA26D994.PD29141B();
        // Pops come off in reverse, so the right operand is popped first.
        G80B888A left = KA26D994.PD29141B();
        KA26D994.L996C304(A8077C84.KD9B3706(left, right));
    }

    private void AddThenLoadInt()
    {
        G80B888A right = KA26D994.PD29141B();
        int left = KA26D994.PD29141B().P93319A6();
        int rightValue = right.P93319A6();
        KA26D994.L996C304(new O4265C12(left + rightValue));
        int constant = EBBE0C39.CF844583();
        KA26D994.L996C304(new O4265C12(constant));
    }
}
