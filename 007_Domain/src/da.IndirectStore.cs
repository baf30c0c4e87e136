public partial class da {
	private void dsb() {
		var s = C6B59C2F.C1AFEEA5();
		new da.dq(s);
	}

	private void dsc() {
		da.er target = doh.B725188A();
		da.er value = doh.B725188A();
		target.fku(value);
		short index = -1;
		// Index -1 is passed to BE9367A9 after the two pops, so the value it returns is distinct
		// from the popped target and value.
		value = doh.BE9367A9(index);
		doh.fuu(value.A516953F());
		byte operand = C6B59C2F.fqk();
		doh.fuu(new da.B4ADE732(operand));
	}

	private void dsd() {
		short operand = C6B59C2F.fqh();
		doh.fuu(new da.D7861704(operand));
	}

	private void dsf() {
		da.er target = doh.B725188A();
		da.er value = doh.B725188A();
		target.fku(value);
		// The byte operand precedes the int token in the stream, so these two reads must keep this
		// order.
		byte operand = C6B59C2F.fqo();
		doh.fuu(new da.B4ADE732(operand));
		int token = C6B59C2F.BB002A9A();
		doh.fuu(new da.dl(evh(token)));
	}
}
