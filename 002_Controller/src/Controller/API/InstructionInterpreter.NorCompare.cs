/*
 * Executes fused bytecode instructions on the current frame's operand stack. Each handler pops its
 * inputs, often after reading inline operands through the differently suffixed reader methods on
 * this.operands, and pushes or stores its results. Several handlers chain steps, so a value pushed
 * by one step becomes the popped input of the next. Local slots are addressed by 16-bit indexes,
 * either read from the operand stream or fixed negative values such as -1 and -3.
 */
namespace Controller.API;
public partial class InstructionInterpreter
{
	private void RepeatNorLoadLocalLoadSlotMinus3()
	{
		byte count = this.operands.ReadByteF();
		// A do-while always runs once, so a count of 0 wraps to 255 on the first decrement and
		// gives 256 iterations. Each pass pops two values and pushes ~a & ~b, which is ~(a | b);
		// for example, 5 and 3 yield ~7.
		do
		{
			InstructionInterpreter.StackValue right = this.frame.Pop();
			int left = ~this.frame.Pop().ToInt32();
			int inverted = ~right.ToInt32();
			this.frame.Push(new InstructionInterpreter.Int32Value(left & inverted));
			count--;
		}
		while (count != 0);
		short index = this.operands.ReadInt16F();
		InstructionInterpreter.StackValue local = this.frame.GetSlot(index);
		this.frame.Push(local.Copy());
		index = -3;
		local = this.frame.GetSlot(index);
		this.frame.Push(local.Copy());
	}

	private void PopPushInt32PushToken()
	{
		// The popped value is discarded.
		this.frame.Pop();
		int value = this.operands.ReadInt32D();
		this.frame.Push(new InstructionInterpreter.Int32Value(value));
		value = this.operands.ReadInt32D();
		this.frame.Push(new InstructionInterpreter.ObjectValue(this.ResolveToken(value)));
	}

	private void AddStoreLastPushStaticField()
	{
		InstructionInterpreter.StackValue right = this.frame.Pop();
		int left = this.frame.Pop().ToInt32();
		int rightValue = right.ToInt32();
		InstructionInterpreter.StackValue sum = new InstructionInterpreter.Int32Value(left + rightValue);
		short index = -1;
		// The sum goes into slot -1 instead of onto the stack.
		this.frame.SetSlot(index, sum);
		int token = this.operands.ReadInt32G();
		InstructionInterpreter.StackValue resolved = new InstructionInterpreter.ObjectValue(this.ResolveToken(token));
		this.frame.Push(new InstructionInterpreter.StaticFieldValue(resolved.ToObject(), this));
	}

	private void CompareSingle()
	{
		InstructionInterpreter.StackValue right = this.frame.Pop();
		float left = this.frame.Pop().ToSingle();
		float rightValue = right.ToSingle();
		int result = 0;
		// If either operand is NaN, both comparisons are false and the result stays 0, the same as
		// for left greater than right.
		if (left == rightValue)
		{
			result = 614948172;
		}
		else if (left < rightValue)
		{
			result = -2095717735;
		}
		this.frame.Push(new InstructionInterpreter.Int32Value(result));
	}

	private void AddNandLocalB()
	{
		InstructionInterpreter.StackValue right = this.frame.Pop();
		int left = this.frame.Pop().ToInt32();
		int rightValue = right.ToInt32();
		this.frame.Push(new InstructionInterpreter.Int32Value(left + rightValue));
		short index = this.operands.ReadInt16F();
		InstructionInterpreter.StackValue local = this.frame.GetSlot(index);
		InstructionInterpreter.StackValue copy = local.Copy();
		// The sum pushed just above is popped again here, so the result is ~sum | ~local, which is
		// ~(sum & local).
		int top = ~this.frame.Pop().ToInt32();
		int inverted = ~copy.ToInt32();
		this.frame.Push(new InstructionInterpreter.Int32Value(top | inverted));
	}

	private void NandNorStoreLastPushInt32LoadLocal()
	{
		InstructionInterpreter.StackValue right = this.frame.Pop();
		int left = ~this.frame.Pop().ToInt32();
		int inverted = ~right.ToInt32();
		InstructionInterpreter.StackValue combined = new InstructionInterpreter.Int32Value(left | inverted);
		// The first step yields ~(a & b); this step combines it with a third popped value c into
		// ~c & (a & b). For example, a=6, b=3 and c=0 give 2.
		left = ~this.frame.Pop().ToInt32();
		inverted = ~combined.ToInt32();
		InstructionInterpreter.StackValue result = new InstructionInterpreter.Int32Value(left & inverted);
		short index = -1;
		this.frame.SetSlot(index, result);
		int value = this.operands.ReadInt32E();
		this.frame.Push(new InstructionInterpreter.Int32Value(value));
		index = this.operands.ReadInt16B();
		InstructionInterpreter.StackValue local = this.frame.GetSlot(index);
		this.frame.Push(local.Copy());
	}

	private void NorLoadLocal()
	{
		InstructionInterpreter.StackValue right = this.frame.Pop();
		int left = ~this.frame.Pop().ToInt32();
		int inverted = ~right.ToInt32();
		this.frame.Push(new InstructionInterpreter.Int32Value(left & inverted));
		short index = this.operands.ReadInt16E();
		InstructionInterpreter.StackValue local = this.frame.GetSlot(index);
		this.frame.Push(local.Copy());
	}

	private void CompareInt32()
	{
		InstructionInterpreter.StackValue right = this.frame.Pop();
		int left = this.frame.Pop().ToInt32();
		int rightValue = right.ToInt32();
		int result = 0;
		// There is no NaN case for integers, so 0 always means left is greater than right.
		if (left == rightValue)
		{
			result = 447099285;
		}
		else if (left < rightValue)
		{
			result = -1959995384;
		}
		this.frame.Push(new InstructionInterpreter.Int32Value(result));
	}

	private void StoreByteToLocalPushStaticField()
	{
		byte value = this.operands.ReadByteD();
		InstructionInterpreter.StackValue item = new InstructionInterpreter.ByteValue(value);
		short index = this.operands.ReadInt16G();
		// The byte is stored into a slot read from the operands and is not pushed.
		this.frame.SetSlot(index, item);
		int token = this.operands.ReadInt32B();
		item = new InstructionInterpreter.ObjectValue(this.ResolveToken(token));
		this.frame.Push(new InstructionInterpreter.StaticFieldValue(item.ToObject(), this));
	}

	private void ConvertDoubleToInt64Checked()
	{
		double value = this.frame.Pop().ToDouble();
		// The cast happens before the range check; the flag alongside it marks whether the value
		// can be trusted.
		long converted = (long)value;
		// Both bounds are exclusive, and NaN fails both comparisons, so NaN is flagged like an
		// out-of-range value.
		int overflow = !(value > -9.223372036854778E+18) || !(value < 9.223372036854776E+18) ? -1693708284 : 0;
		this.frame.Push(new InstructionInterpreter.OverflowCheckedValue(new InstructionInterpreter.Int64Value(converted), overflow));
	}

	private void ShiftRightUnsignedLoadLocal()
	{
		InstructionInterpreter.StackValue right = this.frame.Pop();
		uint value = this.frame.Pop().ToUInt32();
		int shift = right.ToInt32();
		// Because value is unsigned, zeros shift in from the left, so 0x80000000 >> 4 gives
		// 0x08000000. C# masks the shift count to its low five bits, so a shift of 33 acts as a
		// shift of 1.
		this.frame.Push(new InstructionInterpreter.Int32Value((int)(value >> shift)));
		short index = this.operands.ReadInt16J();
		InstructionInterpreter.StackValue local = this.frame.GetSlot(index);
		this.frame.Push(local.Copy());
	}
}
