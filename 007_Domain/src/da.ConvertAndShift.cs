#pragma warning disable 1591
using System;

public partial class da {
	private void fhp() {
		int token = C6B59C2F.fqs();
		er type = new dl(evh(token));
		er value = doh.B725188A();
		doh.fuu(value.fmb((Type)type.fks()));
	}

	private void A59052A9() {
		// The right operand is popped first because it sits on top of the stack.
		er right = doh.B725188A();
		object leftValue = doh.B725188A().fks();
		object rightValue = right.fks();
		int result = 0;
		// This compares boxed objects by reference, so two equal numbers in separate boxes take
		// neither branch.
		if (leftValue == rightValue) {
			result = -1474701295;
		} else if (leftValue == null) {
			result = 1546826380;
		}
		doh.fuu(new dq(result));
	}

	private void fhq() {
		byte index = C6B59C2F.F809DD27();
		doh.fuu(new B4ADE732(index));
		int token = C6B59C2F.EF207F91();
		doh.fuu(new dl(evh(token)));
	}

	private void fhr() {
		er shiftOperand = doh.B725188A();
		uint value = doh.B725188A().D115032C();
		int shift = shiftOperand.fkv();
		// Masking keeps the shift in 0..31, so a shift of 33 acts as 1. The unsigned value means
		// the right shift fills with zeros, not the sign bit.
		er shifted = new dq((int)(value >> (shift & 31)));
		uint first = ~doh.B725188A().D115032C();
		uint second = ~shifted.D115032C();
		// ~a & ~b equals ~(a | b): with a = 0b1100 and b = 0b1010, only bits clear in both
		// survive.
		doh.fuu(new dq((int)(first & second)));
		short token = C6B59C2F.fqx();
		er handler = doh.BE9367A9(token);
		er result = handler.A516953F();
		first = ~doh.B725188A().D115032C();
		second = ~result.D115032C();
		doh.fuu(new dq((int)(first & second)));
	}

	private void A92EE9AE() {
		byte index = C6B59C2F.fqk();
		er local = new B4ADE732(index);
		int token = C6B59C2F.D2BCBF04();
		er type = new dl(evh(token));
		doh.fuu(local.fmb((Type)type.fks()));
	}

	private void fhs() {
		byte index = C6B59C2F.frf();
		er local = new B4ADE732(index);
		int value = doh.B725188A().fkv();
		int shift = local.fkv();
		doh.fuu(new dq(value << (shift & 31)));
	}

	private void fht() {
		er right = doh.B725188A();
		uint left = doh.B725188A().D115032C();
		uint rightValue = right.D115032C();
		// Unsigned addition wraps on overflow, so 0xFFFFFFFF + 1 gives 0 before the cast back to
		// int.
		er sum = new dq((int)(left + rightValue));
		byte index = C6B59C2F.fqo();
		er local = new B4ADE732(index);
		uint first = ~sum.D115032C();
		uint second = ~local.D115032C();
		// ~a | ~b equals ~(a & b), so only bits set in both values end up cleared.
		doh.fuu(new dq((int)(first | second)));
		short token = C6B59C2F.fqh();
		er handler = doh.BE9367A9(token);
		doh.fuu(handler.A516953F());
	}

	private void ED0AF48D() {
		short value = C6B59C2F.fqh();
		doh.fuu(new db((ushort)value));
	}

	private void fhu() {
		er right = doh.B725188A();
		er left = doh.B725188A();
		doh.fuu(ew.EEB42D81(left, right));
	}

	private void fhw() {
		byte index = C6B59C2F.frf();
		er local = new B4ADE732(index);
		uint top = doh.B725188A().D115032C();
		uint localValue = local.D115032C();
		er sum = new dq((int)(top + localValue));
		uint next = doh.B725188A().D115032C();
		uint sumValue = sum.D115032C();
		doh.fuu(new dq((int)(next + sumValue)));
	}

	private void fhx() {
		er right = doh.B725188A();
		er left = doh.B725188A();
		doh.fuu(new dg(left.fks(), right.fkv()));
		short token = C6B59C2F.F7B1BFB1();
		er handler = doh.BE9367A9(token);
		er value = handler.A516953F();
		int typeToken = C6B59C2F.B687A724();
		er type = new dl(evh(typeToken));
		doh.fuu(value.fmb((Type)type.fks()));
	}

	private void fhy() {
		er second = doh.B725188A();
		uint first = ~doh.B725188A().D115032C();
		uint other = ~second.D115032C();
		doh.fuu(new dq((int)(first | other)));
		byte count = C6B59C2F.fqt();
		// The loop body runs at least once. A count of 0 wraps to 255 on the first decrement, so
		// the handler is called 256 times.
		do {
			short token = C6B59C2F.F7B1BFB1();
			er handler = doh.BE9367A9(token);
			doh.fuu(handler.A516953F());
			count--;
		} while (count != 0);
		er top = doh.B725188A();
		uint left = ~doh.B725188A().D115032C();
		uint right = ~top.D115032C();
		er combined = new dq((int)(left | right));
		left = ~doh.B725188A().D115032C();
		right = ~combined.D115032C();
		doh.fuu(new dq((int)(left & right)));
	}
}
