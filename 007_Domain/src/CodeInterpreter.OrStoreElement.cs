public partial class CodeInterpreter {
  /// <summary>
  /// Pops three operands (top a, then b, then c) and pushes ~c | (a | b) as an Int32; for a=1, b=2,
  /// c=-1 the result is 0 | 3 = 3.
  /// </summary>
  private void OrComplementHandler() {
	  ushort guard;
	  uint left, seed;
	  byte mask;
	  uint right;
	  do {
	    CodeInterpreter.Operand top = stack.Pop();
	    left = ~stack.Pop().AsUInt32();
	    right = ~top.AsUInt32();
	    seed = 4294967294u;
	    guard = (ushort) (1874480562 >> ~(int) (seed / 3406052225u));
	  } while ((uint) ((-2070761926 ^ (255153566 | guard)) % -1232964937 ^ guard) < (uint)
	    ~(guard > -777561685 ? 1 : 0) / ~((2285894166u ^ 1017310257u + seed) %
	    (uint) (guard >> ((int) seed << 12))));
	  // ~b & ~a equals ~(a | b), so complementing it again below recovers a | b.
	  CodeInterpreter.Operand combined = new CodeInterpreter.Int32Operand((int) (left & right));
	  mask = (byte) (guard - (int) ((uint) (-(int) seed) >> guard));
	  CodeInterpreter.Operand pending = combined;
	  // The third operand is complemented before the final OR.
	  right = ~stack.Pop().AsUInt32();
	  left = ~pending.AsUInt32();
	  if (((short) ((mask >> guard) / -452493394) ^ -1788283447) != 0) {
	    stack.Push(new CodeInterpreter.Int32Operand((int) (right | left)));
	  }
  }

  /// <summary>
  /// Expects the value, then the array, then the index on top; builds an element reference from
  /// array and index and assigns the value through it.
  /// </summary>
  private void StoreElementHandler() {
	  CodeInterpreter.Operand index = stack.Pop();
	  sbyte guard = 0;
	  short seed = 0;
	  CodeInterpreter.Operand target, element = default;
	  do {
	    target = stack.Pop();
	    if ((short) (-(byte) (2703788187u > (uint) seed ? 1 : 0)) != 0) {
	      // With seed 0 the test above is true, so the reference is built on the loop's single
	      // pass.
	      element = new CodeInterpreter.ArrayElementOperand(target.AsObject(), index.AsInt32());
	      guard = (sbyte) (((seed | seed) / ~seed ^ seed) / ~seed);
	    }
	  } while ((guard / ~seed | (int) ((uint) guard >> (638882733u > (uint) seed ? 1 : 0))) / -1172099411
	  != (int) ((uint) seed / (uint) ~guard << 18) >> seed % ~guard);
	  CodeInterpreter.Operand slot = element;
	  // The value is popped last because it sits deepest of the three.
	  target = stack.Pop();
	  slot.Assign(target);
  }
}
