namespace Controller.API;
public partial class InstructionInterpreter
{
	private void F823F419()
	{
		byte count = this.operands.ReadByteF();
		// The loop runs at least once. A count of 0 wraps to 255 on the first decrement, so it
		// runs 256 times.
		do
		{
			InstructionInterpreter.H3093623 right = this.frame.Pop();
			int left = ~this.frame.Pop().I71CC295();
			int inverted = ~right.I71CC295();
			// ~a & ~b is ~(a | b). For example, 5 and 3 give ~7 = -8.
			this.frame.Push(new InstructionInterpreter.OB903235(left & inverted));
			count--;
		}
		while (count != 0);
		short index = this.operands.ReadInt16F();
		InstructionInterpreter.H3093623 local = this.frame.GetSlot(index);
		this.frame.Push(local.J0AC49B1());
		index = -3;
		local = this.frame.GetSlot(index);
		this.frame.Push(local.J0AC49B1());
	}

	private void A219E733()
	{
		this.frame.Pop();
		int value = this.operands.ReadInt32D();
		this.frame.Push(new InstructionInterpreter.OB903235(value));
		value = this.operands.ReadInt32D();
		this.frame.Push(new InstructionInterpreter.O409CD26(this.ResolveToken(value)));
	}

	private void J28072B2()
	{
		InstructionInterpreter.H3093623 right = this.frame.Pop();
		int left = this.frame.Pop().I71CC295();
		int rightValue = right.I71CC295();
		InstructionInterpreter.H3093623 sum = new InstructionInterpreter.OB903235(left + rightValue);
		short index = -1;
		this.frame.SetSlot(index, sum);
		int token = this.operands.ReadInt32G();
		InstructionInterpreter.H3093623 resolved = new InstructionInterpreter.O409CD26(this.ResolveToken(token));
		this.frame.Push(new InstructionInterpreter.F902CDB5(resolved.LA903506(), this));
	}

	private void E9BEB33D()
	{
		InstructionInterpreter.H3093623 right = this.frame.Pop();
		float left = this.frame.Pop().I782EB27();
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
		this.frame.Push(new InstructionInterpreter.OB903235(result));
	}

	private void IB99391C()
	{
		InstructionInterpreter.H3093623 right = this.frame.Pop();
		int left = this.frame.Pop().I71CC295();
		int rightValue = right.I71CC295();
		this.frame.Push(new InstructionInterpreter.OB903235(left + rightValue));
		short index = this.operands.ReadInt16F();
		InstructionInterpreter.H3093623 local = this.frame.GetSlot(index);
		InstructionInterpreter.H3093623 copy = local.J0AC49B1();
		int top = ~this.frame.Pop().I71CC295();
		int inverted = ~copy.I71CC295();
		// ~x | ~y is ~(x & y).
		this.frame.Push(new InstructionInterpreter.OB903235(top | inverted));
	}

	private void L835ECA6()
	{
		InstructionInterpreter.H3093623 right = this.frame.Pop();
		int left = ~this.frame.Pop().I71CC295();
		int inverted = ~right.I71CC295();
		InstructionInterpreter.H3093623 combined = new InstructionInterpreter.OB903235(left | inverted);
		left = ~this.frame.Pop().I71CC295();
		inverted = ~combined.I71CC295();
		// combined is ~(a & b), so this yields ~c & a & b.
		InstructionInterpreter.H3093623 result = new InstructionInterpreter.OB903235(left & inverted);
		short index = -1;
		this.frame.SetSlot(index, result);
		int value = this.operands.ReadInt32E();
		this.frame.Push(new InstructionInterpreter.OB903235(value));
		index = this.operands.ReadInt16B();
		InstructionInterpreter.H3093623 local = this.frame.GetSlot(index);
		this.frame.Push(local.J0AC49B1());
	}

	private void KA13CB9B()
	{
		InstructionInterpreter.H3093623 right = this.frame.Pop();
		int left = ~this.frame.Pop().I71CC295();
		int inverted = ~right.I71CC295();
		this.frame.Push(new InstructionInterpreter.OB903235(left & inverted));
		short index = this.operands.ReadInt16E();
		InstructionInterpreter.H3093623 local = this.frame.GetSlot(index);
		this.frame.Push(local.J0AC49B1());
	}

	private void J90E5B10()
	{
		InstructionInterpreter.H3093623 right = this.frame.Pop();
		int left = this.frame.Pop().I71CC295();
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
		this.frame.Push(new InstructionInterpreter.OB903235(result));
	}

	private void B02F4326()
	{
		byte value = this.operands.ReadByteD();
		InstructionInterpreter.H3093623 item = new InstructionInterpreter.NA34A51B(value);
		short index = this.operands.ReadInt16G();
		this.frame.SetSlot(index, item);
		int token = this.operands.ReadInt32B();
		item = new InstructionInterpreter.O409CD26(this.ResolveToken(token));
		this.frame.Push(new InstructionInterpreter.F902CDB5(item.LA903506(), this));
	}

	private void A1A060B0()
	{
		double value = this.frame.Pop().G6A59CB5();
		long converted = (long)value;
		// The range is [-2^63, 2^63): the lower bound is the next double below long.MinValue, so
		// -2^63 itself passes. NaN fails both tests and is flagged. Out of range, the cast's
		// result is unspecified.
		int overflow = !(value > -9.223372036854778E+18) || !(value < 9.223372036854776E+18) ? -1693708284 : 0;
		this.frame.Push(new InstructionInterpreter.B6B11414(new InstructionInterpreter.M6A18202(converted), overflow));
	}

	private void J6954019()
	{
		InstructionInterpreter.H3093623 right = this.frame.Pop();
		uint value = this.frame.Pop().P51CE184();
		int shift = right.I71CC295();
		// The shift is logical because the value is unsigned, so -8 >> 1 gives 0x7FFFFFFC. C# uses
		// only the low five bits of the count, so 33 shifts by 1.
		this.frame.Push(new InstructionInterpreter.OB903235((int)(value >> shift)));
		short index = this.operands.ReadInt16J();
		InstructionInterpreter.H3093623 local = this.frame.GetSlot(index);
		this.frame.Push(local.J0AC49B1());
	}
}
