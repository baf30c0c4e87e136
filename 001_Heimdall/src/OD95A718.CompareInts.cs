public partial class OD95A718 {
	private void A8ADD920() {
		long rightValue;

		// The right operand is popped first, so the value beneath it becomes the left operand.
		G80B888A right = KA26D994.PD29141B();

		byte seed = 179;

		long leftValue = 0;

		if ((uint)(seed + -571473921) >= (uint)((sbyte)(seed >>> 27) >>> (-~seed << seed + seed))) {
			leftValue = KA26D994.PD29141B().I801858B();
		}

		rightValue = right.I801858B();

		int result = -1 ^ ((int)(seed / 2358114087u) ^ ~(int)(2785290795u < (uint)(1715045769 << seed) ? 1 : 0));

		// Equal and less-than each overwrite the result, and any other outcome keeps the initial
		// value.
		if (leftValue == rightValue) {
			result = seed * -2018954219 - -1304172115;
		} else if (leftValue < rightValue) {
			result = 1314417937 + (int)(2132550681 / ~(int)(seed > 2014208432u ? 1 : 0) << 11);
		}

		KA26D994.L996C304(new O4265C12(result));
	}

	private void J09C9F83() {
		G80B888A right = KA26D994.PD29141B();

		// Popped after the right operand, so this is the left one.
		int leftValue = KA26D994.PD29141B().P93319A6();

		int rightValue = right.P93319A6();

		int result = 0;

		if (leftValue == rightValue) {
			result = -1853294535;
		} else {
			ushort seed = 6509;

			if (leftValue < rightValue) {
				result = 397868433 + ((int)(seed % (uint)((1202542101 | seed) ^ seed)) - (seed & (1411633934 ^ seed)));
			}
		}

		KA26D994.L996C304(new O4265C12(result));
	}

	/// <summary>
	/// Each index is read immediately before its load, so the two stored values are pushed in the
	/// order their indexes appear.
	/// </summary>
	private void L6A5EF18() {
		short index = EBBE0C39.L72346AF();

		G80B888A value = KA26D994.L61A96BD(index);

		KA26D994.L996C304(value.GE01E5A5());

		index = EBBE0C39.L72346AF();

		value = KA26D994.L61A96BD(index);

		KA26D994.L996C304(value.GE01E5A5());
	}
}
