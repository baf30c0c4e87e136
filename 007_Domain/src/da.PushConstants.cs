public partial class da
{
	private void CEBB5E8C()
	{
		int value = C6B59C2F.frq();
		doh.fuu(new da.dl(evh(value)));
		byte operand = C6B59C2F.frg();
		doh.fuu(new da.B4ADE732(operand));
	}
	private void dzk()
	{
		short index = C6B59C2F.fqf();
		// The value is popped before the store, so the constant pushed next never lands in the
		// slot.
		da.er value = doh.B725188A();
		doh.fus(index, value);
		int constant = C6B59C2F.fre();
		doh.fuu(new da.dq(constant));
	}
	private void dzn()
	{
		int value = C6B59C2F.frj();
		doh.fuu(new da.dq(value));
	}
	private void A096D8B1()
	{
		byte value = C6B59C2F.F809DD27();
		// The raw byte is reinterpreted as signed, so values 128 to 255 become -128 to -1 before
		// being pushed.
		doh.fuu(new da.dh((sbyte)value));
	}
}
