    public partial class OpcodeInterpreter
    {
        private void NA0AE580()
        {
            // The first value taken is the right operand and the second is the left, so swapping
            // these two reads reverses non-commutative operations.
            E5349B3B right = _frame.Pop();
            E5349B3B left = _frame.Pop();
            E5349B3B combined = OFA1DCBE.FF261A03(left, right);
            E5349B3B target = _frame.Pop();
            E5349B3B result = new JFA787A8(target.K510751F(), combined.F82BF415());
            _frame.Push(result.J2834D8A());
            int index = _reader.ReadInt8();
            _frame.Push(new C71F71A5(ResolveToken(index)));
        }

        private void LB98069D()
        {
            short slot = _reader.ReadShort4();
            E5349B3B value = _frame.Pop();
            _frame.SetLocal(slot, value);
            // The value just stored is read again here, and its result is discarded.
            _frame.Pop();
            byte constant = _reader.ReadByte8();
            _frame.Push(new H49D813E(constant));
            int index = _reader.ReadInt8();
            new OFA1DCBE(index);
        }

        private void KC27E420()
        {
            short value = _reader.ReadShort3();
            _frame.Push(new H7920CA3((ushort)value));
        }

        private void H715468C()
        {
            E5349B3B first = _frame.Pop();
            // By De Morgan's law, ~a | ~b equals ~(a & b), so this pushes the 32-bit NAND of the
            // two values taken.
            int left = ~_frame.Pop().F82BF415();
            int right = ~first.F82BF415();
            _frame.Push(new OFA1DCBE(left | right));
            byte constant = _reader.ReadByte2();
            _frame.Push(new H49D813E(constant));
        }

        private void NDB25D1E()
        {
            byte count = _reader.ReadByte7();
            // This is a do-while, so a count of zero still runs the body once. The byte then wraps
            // to 255 after the decrement, and the loop runs 256 times in total.
            do
            {
                E5349B3B first = _frame.Pop();
                // By De Morgan's law, ~a & ~b equals ~(a | b), so each pass pushes the 64-bit NOR
                // of the two values taken.
                long left = ~_frame.Pop().P10D33B7();
                long right = ~first.P10D33B7();
                _frame.Push(new D2BD5F04(left & right));
                count--;
            }
            while (count != 0);

            short storeSlot = _reader.ReadShort3();
            E5349B3B value = _frame.Pop();
            _frame.SetLocal(storeSlot, value);
            short loadSlot = _reader.ReadShort3();
            E5349B3B loaded = _frame.GetLocal(loadSlot);
            _frame.Push(loaded.IC8A9FAE());
        }

        private void J53D712A()
        {
            byte constant = _reader.ReadByte1();
            E5349B3B operand = new H49D813E(constant);
            int left = _frame.Pop().F82BF415();
            int right = operand.F82BF415();
            // In an unchecked context, int addition wraps on overflow, so int.MaxValue plus 1
            // gives int.MinValue.
            _frame.Push(new OFA1DCBE(left + right));
            short loadSlot = _reader.ReadShort8();
            E5349B3B loaded = _frame.GetLocal(loadSlot);
            _frame.Push(loaded.IC8A9FAE());
            int value = _reader.ReadInt4();
            _frame.Push(new OFA1DCBE(value));
        }

        private void H6881F31()
        {
            E5349B3B right = _frame.Pop();
            E5349B3B left = _frame.Pop();
            _frame.Push(D2BD5F04.NB1A419C(left, right));
        }

        private void BF3D08BB()
        {
            short slot = _reader.ReadShort7();
            E5349B3B first = _frame.GetLocal(slot).IC8A9FAE();
            // ~a & ~b equals ~(a | b), which gives the 32-bit NOR of the stack value and the slot
            // value.
            int left = ~_frame.Pop().F82BF415();
            int right = ~first.F82BF415();
            _frame.Push(new OFA1DCBE(left & right));

            slot = _reader.ReadShort7();
            E5349B3B second = _frame.GetLocal(slot).IC8A9FAE();
            int constant = _reader.ReadInt7();
            E5349B3B operand = new OFA1DCBE(constant);
            int augend = second.F82BF415();
            int addend = operand.F82BF415();
            _frame.Push(new OFA1DCBE(augend + addend));
        }

        private void O597ADB1()
        {
            E5349B3B first = _frame.Pop();
            long left = _frame.Pop().P10D33B7();
            long right = first.P10D33B7();
            // The long sum wraps in the same way on overflow.
            _frame.Push(new D2BD5F04(left + right));

            // -1 has every bit set, which is 0xFF as an sbyte.
            sbyte allBits = -1;
            _frame.Push(new OC9FB726(allBits));

            int index = _reader.ReadInt2();
            E5349B3B firstField = new C71F71A5(ResolveToken(index));
            index = _reader.ReadInt2();
            E5349B3B secondField = new C71F71A5(ResolveToken(index));
            // The second index read supplies the first constructor argument.
            _frame.Push(new J1BCD621(secondField.K510751F(), firstField));
        }

        private void N7968825()
        {
            E5349B3B right = _frame.Pop();
            E5349B3B left = _frame.Pop();
            _frame.Push(PE161CBE.F29ACD3C(left, right));
        }
    }
