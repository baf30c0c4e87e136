public partial class da {
	private void elt() {
		short index = C6B59C2F.FA8AF790();
		da.er value = doh.B725188A();
		// Stores the value popped before this line at the index read from the instruction stream.
		doh.fus(index, value);
		doh.B725188A();
	}
	private void C01ADA07() {
		da.er target = doh.B725188A();
		da.er argument = doh.B725188A();
		target.fku(argument);
		doh.B725188A();
	}
	private void ED2DAA31() {
		// The right operand is popped first because it was pushed last.
		da.er right = doh.B725188A();
		da.er left = doh.B725188A();
		doh.fuu(da.E526B01C.ftq(left, right));
	}
}
