public partial class da {

	private void fgz()
	{
		// Operands are popped in reverse: the right one was pushed last, so it comes off the stack
		// first.
		da.er right = doh.B725188A();
		da.er left = doh.B725188A();
		// When da.er.frt is 4 both sides are read through fkv, otherwise through fkt; both
		// operands always use the same reader.
		long leftValue = da.er.frt == 4 ? left.fkv() : left.fkt();
		long rightValue = da.er.frt == 4 ? right.fkv() : right.fkt();
		int flags = 0;
		// Equal and less-than each map to their own encoded flag, and any other outcome leaves
		// flags at zero.
		if (leftValue == rightValue)
		{
			flags = -1273494507;
		}
		else if (leftValue < rightValue)
		{
			flags = -727501277;
		}
		doh.fuu(new da.dq(flags));
	}

	private void E984E0B9()
	{
		da.er right = doh.B725188A();
		// The left operand is popped inline after right, so the pop order still matches the push
		// order.
		double leftValue = doh.B725188A().fli();
		double rightValue = right.fli();
		int flags = 0;
		// If either value is NaN, both == and < are false, so flags stays zero.
		if (leftValue == rightValue)
		{
			flags = -1809309784;
		}
		else if (leftValue < rightValue)
		{
			flags = 589875843;
		}
		doh.fuu(new da.dq(flags));
	}

	private void DB3BC7B9()
	{
		da.er typeHolder = doh.B725188A();
		da.er value = doh.B725188A();
		doh.fuu(new da.dl(value.fmb((System.Type)typeHolder.fks()).fks()));
	}

	private void BE20CF23()
	{
		byte count = C6B59C2F.F883F5AF();
		// This is a do-while, so the body runs at least once, and a count of zero wraps the byte
		// to 255 iterations.
		do
		{
			da.er right = doh.B725188A();
			// Complementing both inputs before the AND gives NOR: ~a & ~b equals ~(a | b).
			uint left = ~doh.B725188A().D115032C();
			uint inverted = ~right.D115032C();
			doh.fuu(new da.dq((int)(left & inverted)));
			count--;
		}
		while (count != 0);
		short index = C6B59C2F.frk();
		da.er value = doh.B725188A();
		doh.fus(index, value);
		doh.B725188A();
		int argument = C6B59C2F.fqs();
		doh.fuu(new da.dl(evh(argument)));
	}

	private void fha()
	{
		da.er right = doh.B725188A();
		uint left = ~doh.B725188A().D115032C();
		uint inverted = ~right.D115032C();
		// ~a | ~b equals ~(a & b), so this holds the NAND of the two popped values.
		da.er notAnd = new da.dq((int)(left | inverted));
		uint addend = doh.B725188A().D115032C();
		uint augend = notAnd.D115032C();
		// The uint sum wraps modulo 2^32 with no overflow check, for example 0xFFFFFFFF + 2 gives
		// 1.
		doh.fuu(new da.dq((int)(addend + augend)));
		short index = C6B59C2F.fqh();
		da.er local = doh.BE9367A9(index);
		da.er localValue = local.A516953F();
		uint popped = ~doh.B725188A().D115032C();
		uint loaded = ~localValue.D115032C();
		doh.fuu(new da.dq((int)(popped & loaded)));
	}

	private void fhb()
	{
		doh.B725188A();
		doh.fuu(new da.db(ushort.MaxValue));
	}

	private void fhc()
	{
		byte value = C6B59C2F.fqt();
		doh.fuu(new da.B4ADE732(value));
	}

	private void fhd()
	{
		byte count = C6B59C2F.fqt();
		do
		{
			short index = C6B59C2F.F7B1BFB1();
			da.er value = doh.B725188A();
			doh.fus(index, value);
			count--;
		}
		while (count != 0);
		short specialIndex = -2;
		da.er local = doh.BE9367A9(specialIndex);
		doh.fuu(local.A516953F());
		short nextIndex = C6B59C2F.F7B1BFB1();
		local = doh.BE9367A9(nextIndex);
		doh.fuu(local.A516953F());
	}

	private void fhe()
	{
		byte value = C6B59C2F.C53278A2();
		doh.fuu(new da.dh((sbyte)value));
	}

	private void fhf()
	{
		da.er right = doh.B725188A();
		da.er left = doh.B725188A();
		long leftValue = da.er.frt == 4 ? left.fkv() : left.fkt();
		long rightValue = da.er.frt == 4 ? right.fkv() : right.fkt();
		int flags = 0;
		if (leftValue == rightValue)
		{
			flags = -617548222;
		}
		else if (leftValue < rightValue)
		{
			flags = 92843538;
		}
		doh.fuu(new da.dq(flags));
	}

	private void fhg()
	{
		short firstIndex = 7;
		da.er local = doh.BE9367A9(firstIndex);
		doh.fuu(local.A516953F());
		short index = C6B59C2F.fqh();
		local = doh.BE9367A9(index);
		doh.fuu(new da.dm(local));
		int argument = C6B59C2F.BB002A9A();
		doh.fuu(new da.dl(evh(argument)));
	}

	private void fhh()
	{
		da.er source = doh.B725188A();
		da.er target = new da.C52D8209(source.fks(), this);
		da.er value = doh.B725188A();
		target.fku(value);
	}

}
