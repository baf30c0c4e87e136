public partial class CodeInterpreter {

	private void CompareNativeIntA()
	{
		// Operands are popped in reverse: the right one was pushed last, so it comes off the stack
		// first.
		CodeInterpreter.Operand right = stack.Pop();
		CodeInterpreter.Operand left = stack.Pop();
		// When CodeInterpreter.Operand.PointerSize is 4 both sides are read through AsInt32, otherwise through AsInt64; both
		// operands always use the same reader.
		long leftValue = CodeInterpreter.Operand.PointerSize == 4 ? left.AsInt32() : left.AsInt64();
		long rightValue = CodeInterpreter.Operand.PointerSize == 4 ? right.AsInt32() : right.AsInt64();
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
		stack.Push(new CodeInterpreter.Int32Operand(flags));
	}

	private void CompareDouble()
	{
		CodeInterpreter.Operand right = stack.Pop();
		// The left operand is popped inline after right, so the pop order still matches the push
		// order.
		double leftValue = stack.Pop().AsDouble();
		double rightValue = right.AsDouble();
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
		stack.Push(new CodeInterpreter.Int32Operand(flags));
	}

	private void ConvertAndBox()
	{
		CodeInterpreter.Operand typeHolder = stack.Pop();
		CodeInterpreter.Operand value = stack.Pop();
		stack.Push(new CodeInterpreter.ReferenceOperand(value.ConvertTo((System.Type)typeHolder.AsObject()).AsObject()));
	}

	private void NorRepeatedThenStoreLocalPopAndLoadToken()
	{
		byte count = reader.ReadByteB();
		// This is a do-while, so the body runs at least once, and a count of zero wraps the byte
		// to 255 iterations.
		do
		{
			CodeInterpreter.Operand right = stack.Pop();
			// Complementing both inputs before the AND gives NOR: ~a & ~b equals ~(a | b).
			uint left = ~stack.Pop().AsUInt32();
			uint inverted = ~right.AsUInt32();
			stack.Push(new CodeInterpreter.Int32Operand((int)(left & inverted)));
			count--;
		}
		while (count != 0);
		short index = reader.ReadInt16J();
		CodeInterpreter.Operand value = stack.Pop();
		stack.SetLocal(index, value);
		stack.Pop();
		int argument = reader.ReadInt32H();
		stack.Push(new CodeInterpreter.ReferenceOperand(ResolveToken(argument)));
	}

	private void NandAddThenNorLocal()
	{
		CodeInterpreter.Operand right = stack.Pop();
		uint left = ~stack.Pop().AsUInt32();
		uint inverted = ~right.AsUInt32();
		// ~a | ~b equals ~(a & b), so this holds the NAND of the two popped values.
		CodeInterpreter.Operand notAnd = new CodeInterpreter.Int32Operand((int)(left | inverted));
		uint addend = stack.Pop().AsUInt32();
		uint augend = notAnd.AsUInt32();
		// The uint sum wraps modulo 2^32 with no overflow check, for example 0xFFFFFFFF + 2 gives
		// 1.
		stack.Push(new CodeInterpreter.Int32Operand((int)(addend + augend)));
		short index = reader.ReadInt16F();
		CodeInterpreter.Operand local = stack.GetLocal(index);
		CodeInterpreter.Operand localValue = local.Copy();
		uint popped = ~stack.Pop().AsUInt32();
		uint loaded = ~localValue.AsUInt32();
		stack.Push(new CodeInterpreter.Int32Operand((int)(popped & loaded)));
	}

	private void PopThenPushUInt16Max()
	{
		stack.Pop();
		stack.Push(new CodeInterpreter.UInt16Operand(ushort.MaxValue));
	}

	private void PushByte()
	{
		byte value = reader.ReadByteD();
		stack.Push(new CodeInterpreter.ByteOperand(value));
	}

	private void StoreLocalsRepeatedThenLoadLocals()
	{
		byte count = reader.ReadByteD();
		do
		{
			short index = reader.ReadInt16C();
			CodeInterpreter.Operand value = stack.Pop();
			stack.SetLocal(index, value);
			count--;
		}
		while (count != 0);
		short specialIndex = -2;
		CodeInterpreter.Operand local = stack.GetLocal(specialIndex);
		stack.Push(local.Copy());
		short nextIndex = reader.ReadInt16C();
		local = stack.GetLocal(nextIndex);
		stack.Push(local.Copy());
	}

	private void PushSByteC()
	{
		byte value = reader.ReadByteJ();
		stack.Push(new CodeInterpreter.SByteOperand((sbyte)value));
	}

	private void CompareNativeIntB()
	{
		CodeInterpreter.Operand right = stack.Pop();
		CodeInterpreter.Operand left = stack.Pop();
		long leftValue = CodeInterpreter.Operand.PointerSize == 4 ? left.AsInt32() : left.AsInt64();
		long rightValue = CodeInterpreter.Operand.PointerSize == 4 ? right.AsInt32() : right.AsInt64();
		int flags = 0;
		if (leftValue == rightValue)
		{
			flags = -617548222;
		}
		else if (leftValue < rightValue)
		{
			flags = 92843538;
		}
		stack.Push(new CodeInterpreter.Int32Operand(flags));
	}

	private void LoadLocal7AndLocalReferenceThenLoadToken()
	{
		short firstIndex = 7;
		CodeInterpreter.Operand local = stack.GetLocal(firstIndex);
		stack.Push(local.Copy());
		short index = reader.ReadInt16F();
		local = stack.GetLocal(index);
		stack.Push(new CodeInterpreter.ForwardingOperand(local));
		int argument = reader.ReadInt32A();
		stack.Push(new CodeInterpreter.ReferenceOperand(ResolveToken(argument)));
	}

	private void StoreStaticFieldFromStack()
	{
		CodeInterpreter.Operand source = stack.Pop();
		CodeInterpreter.Operand target = new CodeInterpreter.StaticFieldOperand(source.AsObject(), this);
		CodeInterpreter.Operand value = stack.Pop();
		target.Assign(value);
	}

}
