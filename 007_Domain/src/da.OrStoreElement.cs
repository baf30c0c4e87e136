public partial class da {
  private void OrComplementHandler() {
	  ushort guard;
	  uint left, seed;
	  byte mask;
	  uint right;
	  do {
	    da.er top = doh.B725188A();
	    left = ~doh.B725188A().D115032C();
	    right = ~top.D115032C();
	    seed = 4294967294u;
	    guard = (ushort) (1874480562 >> ~(int) (seed / 3406052225u));
	  } while ((uint) ((-2070761926 ^ (255153566 | guard)) % -1232964937 ^ guard) < (uint)
	    ~(guard > -777561685 ? 1 : 0) / ~((2285894166u ^ 1017310257u + seed) %
	    (uint) (guard >> ((int) seed << 12))));
	  // By De Morgan, the AND of the two complements is the complement of (top OR second), so this
	  // holds NOT(top OR second).
	  da.er combined = new da.dq((int) (left & right));
	  mask = (byte) (guard - (int) ((uint) (-(int) seed) >> guard));
	  da.er pending = combined;
	  right = ~doh.B725188A().D115032C();
	  // Complementing again gives back top OR second. The value pushed below is therefore (top OR
	  // second) OR NOT third.
	  left = ~pending.D115032C();
	  if (((short) ((mask >> guard) / -452493394) ^ -1788283447) != 0) {
	    doh.fuu(new da.dq((int) (right | left)));
	  }
  }

  private void StoreElementHandler() {
	  // The first value popped is the index, so the caller pushed it last.
	  da.er index = doh.B725188A();
	  sbyte guard = 0;
	  short seed = 0;
	  da.er target, element = default;
	  do {
	    target = doh.B725188A();
	    if ((short) (-(byte) (2703788187u > (uint) seed ? 1 : 0)) != 0) {
	      // The element is built from the second value popped together with the index.
	      element = new da.dg(target.fks(), index.fkv());
	      guard = (sbyte) (((seed | seed) / ~seed ^ seed) / ~seed);
	    }
	  } while ((guard / ~seed | (int) ((uint) guard >> (638882733u > (uint) seed ? 1 : 0))) / -1172099411
	  != (int) ((uint) seed / (uint) ~guard << 18) >> seed % ~guard);
	  da.er slot = element;
	  // The value to store is popped only after the element is built, so it sits deepest of the
	  // three on the stack.
	  target = doh.B725188A();
	  slot.fku(target);
  }
}
