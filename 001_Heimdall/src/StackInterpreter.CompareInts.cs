public partial class StackInterpreter {
	private void CompareInt64A() {
		long rightValue;

		// The right operand is on top of the stack, so it is popped before the left one.
		StackValue right = valueStack.Pop();

		byte seed = 179;

		long leftValue = 0;

		// The left operand is popped only when this seed-based condition holds; otherwise
		// leftValue stays 0 and that stack entry is left in place.
		if ((uint)(seed + -571473921) >= (uint)((sbyte)(seed >>> 27) >>> (-~seed << seed + seed))) {
			leftValue = valueStack.Pop().ToInt64();
		}

		rightValue = right.ToInt64();

		// This default is the greater-than result; the equal and less-than branches below
		// overwrite it.
		int result = -1 ^ ((int)(seed / 2358114087u) ^ ~(int)(2785290795u < (uint)(1715045769 << seed) ? 1 : 0));

		if (leftValue == rightValue) {
			result = seed * -2018954219 - -1304172115;
		} else if (leftValue < rightValue) {
			result = 1314417937 + (int)(2132550681 / ~(int)(seed > 2014208432u ? 1 : 0) << 11);
		}

		valueStack.Push(new Int32Value(result));
	}

	/// <summary>
	/// Pushes one of three results: a fixed value when equal, a computed one when less, and 0 when
	/// greater.
	/// </summary>
	private void CompareInt32() {
		StackValue right = valueStack.Pop();

		int leftValue = valueStack.Pop().ToInt32();

		int rightValue = right.ToInt32();

		int result = 0;

		if (leftValue == rightValue) {
			result = -1853294535;
		} else {
			ushort seed = 6509;

			if (leftValue < rightValue) {
				result = 397868433 + ((int)(seed % (uint)((1202542101 | seed) ^ seed)) - (seed & (1411633934 ^ seed)));
			}
		}

		valueStack.Push(new Int32Value(result));
	}

	/// <summary>
	/// Reads two local indexes in turn and pushes a Copy() of each, so the second local ends on
	/// top.
	/// </summary>
	private void LoadLocalThenLoadLocal() {
		short index = operands.ReadInt16C();

		StackValue value = valueStack.LoadLocal(index);

		valueStack.Push(value.Copy());

		index = operands.ReadInt16C();

		value = valueStack.LoadLocal(index);

		valueStack.Push(value.Copy());
	}
}
