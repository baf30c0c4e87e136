namespace Controller.API;
public partial class InstructionInterpreter
{
	private void F823F419()
	{
		byte count = this.M192F589.I01EE03F();
		// The loop runs at least once. A count of 0 wraps to 255 on the first decrement, so it
		// runs 256 times.
		do
		{
			InstructionInterpreter.H3093623 right = this.G9B1699A.O1A3C883();
			int left = ~this.G9B1699A.O1A3C883().I71CC295();
			int inverted = ~right.I71CC295();
			// ~a & ~b is ~(a | b). For example, 5 and 3 give ~7 = -8.
			this.G9B1699A.MC1E5C17(new InstructionInterpreter.OB903235(left & inverted));
			count--;
		}
		while (count != 0);
		short index = this.M192F589.GD043329();
		InstructionInterpreter.H3093623 local = this.G9B1699A.C60C15B0(index);
		this.G9B1699A.MC1E5C17(local.J0AC49B1());
		index = -3;
		local = this.G9B1699A.C60C15B0(index);
		this.G9B1699A.MC1E5C17(local.J0AC49B1());
	}

	private void A219E733()
	{
		this.G9B1699A.O1A3C883();
		int value = this.M192F589.HF2A7B09();
		this.G9B1699A.MC1E5C17(new InstructionInterpreter.OB903235(value));
		value = this.M192F589.HF2A7B09();
		this.G9B1699A.MC1E5C17(new InstructionInterpreter.O409CD26(this.JBABBCA9(value)));
	}

	private void J28072B2()
	{
		InstructionInterpreter.H3093623 right = this.G9B1699A.O1A3C883();
		int left = this.G9B1699A.O1A3C883().I71CC295();
		int rightValue = right.I71CC295();
		InstructionInterpreter.H3093623 sum = new InstructionInterpreter.OB903235(left + rightValue);
		short index = -1;
		this.G9B1699A.JEB90837(index, sum);
		int token = this.M192F589.N308688F();
		InstructionInterpreter.H3093623 resolved = new InstructionInterpreter.O409CD26(this.JBABBCA9(token));
		this.G9B1699A.MC1E5C17(new InstructionInterpreter.F902CDB5(resolved.LA903506(), this));
	}

	private void E9BEB33D()
	{
		InstructionInterpreter.H3093623 right = this.G9B1699A.O1A3C883();
		float left = this.G9B1699A.O1A3C883().I782EB27();
		float rightValue = right.I782EB27();
		int result = 0;
		// A NaN on either side is neither equal nor less, so it yields the same 0 as a greater
		// left value.
		if (left == rightValue)
		{
			result = 614948172;
		}
		else if (left < rightValue)
		{
			result = -2095717735;
		}
		this.G9B1699A.MC1E5C17(new InstructionInterpreter.OB903235(result));
	}

	private void IB99391C()
	{
		InstructionInterpreter.H3093623 right = this.G9B1699A.O1A3C883();
		int left = this.G9B1699A.O1A3C883().I71CC295();
		int rightValue = right.I71CC295();
		this.G9B1699A.MC1E5C17(new InstructionInterpreter.OB903235(left + rightValue));
		short index = this.M192F589.GD043329();
		InstructionInterpreter.H3093623 local = this.G9B1699A.C60C15B0(index);
		InstructionInterpreter.H3093623 copy = local.J0AC49B1();
		int top = ~this.G9B1699A.O1A3C883().I71CC295();
		int inverted = ~copy.I71CC295();
		// ~x | ~y is ~(x & y).
		this.G9B1699A.MC1E5C17(new InstructionInterpreter.OB903235(top | inverted));
	}

	private void L835ECA6()
	{
		InstructionInterpreter.H3093623 right = this.G9B1699A.O1A3C883();
		int left = ~this.G9B1699A.O1A3C883().I71CC295();
		int inverted = ~right.I71CC295();
		InstructionInterpreter.H3093623 combined = new InstructionInterpreter.OB903235(left | inverted);
		left = ~this.G9B1699A.O1A3C883().I71CC295();
		inverted = ~combined.I71CC295();
		// combined is ~(a & b), so this yields ~c & a & b.
		InstructionInterpreter.H3093623 result = new InstructionInterpreter.OB903235(left & inverted);
		short index = -1;
		this.G9B1699A.JEB90837(index, result);
		int value = this.M192F589.I4A38189();
		this.G9B1699A.MC1E5C17(new InstructionInterpreter.OB903235(value));
		index = this.M192F589.CF0F8FB7();
		InstructionInterpreter.H3093623 local = this.G9B1699A.C60C15B0(index);
		this.G9B1699A.MC1E5C17(local.J0AC49B1());
	}

	private void KA13CB9B()
	{
		InstructionInterpreter.H3093623 right = this.G9B1699A.O1A3C883();
		int left = ~this.G9B1699A.O1A3C883().I71CC295();
		int inverted = ~right.I71CC295();
		this.G9B1699A.MC1E5C17(new InstructionInterpreter.OB903235(left & inverted));
		short index = this.M192F589.G93A760D();
		InstructionInterpreter.H3093623 local = this.G9B1699A.C60C15B0(index);
		this.G9B1699A.MC1E5C17(local.J0AC49B1());
	}

	private void J90E5B10()
	{
		InstructionInterpreter.H3093623 right = this.G9B1699A.O1A3C883();
		int left = this.G9B1699A.O1A3C883().I71CC295();
		int rightValue = right.I71CC295();
		int result = 0;
		if (left == rightValue)
		{
			result = 447099285;
		}
		else if (left < rightValue)
		{
			result = -1959995384;
		}
		this.G9B1699A.MC1E5C17(new InstructionInterpreter.OB903235(result));
	}

	private void B02F4326()
	{
		byte value = this.M192F589.E7A176A3();
		InstructionInterpreter.H3093623 item = new InstructionInterpreter.NA34A51B(value);
		short index = this.M192F589.I5AC782E();
		this.G9B1699A.JEB90837(index, item);
		int token = this.M192F589.F71D90B8();
		item = new InstructionInterpreter.O409CD26(this.JBABBCA9(token));
		this.G9B1699A.MC1E5C17(new InstructionInterpreter.F902CDB5(item.LA903506(), this));
	}

	private void A1A060B0()
	{
		double value = this.G9B1699A.O1A3C883().G6A59CB5();
		long converted = (long)value;
		// The range is [-2^63, 2^63): the lower bound is the next double below long.MinValue, so
		// -2^63 itself passes. NaN fails both tests and is flagged. Out of range, the cast's
		// result is unspecified.
		int overflow = !(value > -9.223372036854778E+18) || !(value < 9.223372036854776E+18) ? -1693708284 : 0;
		this.G9B1699A.MC1E5C17(new InstructionInterpreter.B6B11414(new InstructionInterpreter.M6A18202(converted), overflow));
	}

	private void J6954019()
	{
		InstructionInterpreter.H3093623 right = this.G9B1699A.O1A3C883();
		uint value = this.G9B1699A.O1A3C883().P51CE184();
		int shift = right.I71CC295();
		// The shift is logical because the value is unsigned, so -8 >> 1 gives 0x7FFFFFFC. C# uses
		// only the low five bits of the count, so 33 shifts by 1.
		this.G9B1699A.MC1E5C17(new InstructionInterpreter.OB903235((int)(value >> shift)));
		short index = this.M192F589.M41A0E9A();
		InstructionInterpreter.H3093623 local = this.G9B1699A.C60C15B0(index);
		this.G9B1699A.MC1E5C17(local.J0AC49B1());
	}
}
