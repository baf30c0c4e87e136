public partial class OD95A718
{
    private void LoadLongConstant()
    {
        long value = this.EBBE0C39.O3AD3B87();
        this.KA26D994.L996C304(new OD95A718.NABDC5AE(value));
    }
    private void StoreLocalAndLoadInt()
    {
        // Operands are read in stream order: the slot index first, then the constant, so
        // reordering these reads would misparse the instruction.
        short index = this.EBBE0C39.AAB42505();
        OD95A718.G80B888A value = this.KA26D994.PD29141B();
        // The popped value goes into the slot before the constant is pushed.
        this.KA26D994.KC35F019(index, value);
        int constant = this.EBBE0C39.E0079428();
        this.KA26D994.L996C304(new OD95A718.O4265C12(constant));
    }
    private void ShiftLeft()
    {
        int value, shift;
        uint seed = 86969126u;
        if ((uint)((int)seed / (int)((1890429351u - seed) % seed) | 1765273491 >> 1363786058 / (int)seed) >= (uint)(0 / (int)seed > (int)((uint)(((int)seed % (int)seed) / seed)) ? 1 : 0) / (seed * 389564698u))
        {
            // The top of the stack is the shift count and the value beneath it is shifted, so the
            // pops must stay in this order.
            OD95A718.G80B888A top = this.KA26D994.PD29141B();
            value = this.KA26D994.PD29141B().P93319A6();
            shift = top.P93319A6();
            if (((-1615397880 >>> (-(int)seed <= (int)seed ? 1 : 0)) & (int)(3440643504u | seed)) < (int)(4294927169u * seed))
            {
                this.KA26D994.L996C304(new OD95A718.O4265C12(value << (shift & (int)seed * -1627158731 - (int)(seed % (uint)(873745333 >>> (int)seed)) + 1664928595)));
            }
        }
    }
    private void LoadByteConstant()
    {
        sbyte marker = 1;
        byte value = this.EBBE0C39.B735BABB();
        if (((ushort)marker - (4288830728u > (uint)marker ? 1 : 0) < 385879453 ? 1 : 0) << 2 != 0)
        {
            this.KA26D994.L996C304(new OD95A718.OE84CEA1(value));
        }
    }
    private void LoadUInt16Constant()
    {
        short value = this.EBBE0C39.I2A4781E();
        // The operand is read as signed and reinterpreted, so -1 is pushed as 65535.
        this.KA26D994.L996C304(new OD95A718.MF87D420((ushort)value));
    }
}
