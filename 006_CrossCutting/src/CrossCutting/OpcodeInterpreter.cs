    public partial class OpcodeInterpreter
    {
        private void ExecuteDivideUnsignedLoadElementPushMember()
        {
            // The first value taken is the right operand and the second is the left, so swapping
            // these two reads reverses non-commutative operations.
            ValueHolder right = _frame.Pop();
            ValueHolder left = _frame.Pop();
            ValueHolder combined = Int32Holder.DivideUnsigned(left, right);
            ValueHolder target = _frame.Pop();
            ValueHolder result = new ArrayElementHolder(target.GetValue(), combined.ToInt32());
            _frame.Push(result.Dereference());
            int index = _reader.ReadInt8();
            _frame.Push(new ObjectHolder(ResolveToken(index)));
        }

        private void ExecuteStoreLocalPopPushByte()
        {
            short slot = _reader.ReadShort4();
            ValueHolder value = _frame.Pop();
            _frame.SetLocal(slot, value);
            // The value just stored is read again here, and its result is discarded.
            _frame.Pop();
            byte constant = _reader.ReadByte8();
            _frame.Push(new ByteHolder(constant));
            int index = _reader.ReadInt8();
            new Int32Holder(index);
        }

        private void ExecutePushUInt16()
        {
            short value = _reader.ReadShort3();
            _frame.Push(new UInt16Holder((ushort)value));
        }

        private void ExecuteNandInt32PushByte()
        {
            ValueHolder first = _frame.Pop();
            // By De Morgan's law, ~a | ~b equals ~(a & b), so this pushes the 32-bit NAND of the
            // two values taken.
            int left = ~_frame.Pop().ToInt32();
            int right = ~first.ToInt32();
            _frame.Push(new Int32Holder(left | right));
            byte constant = _reader.ReadByte2();
            _frame.Push(new ByteHolder(constant));
        }

        private void ExecuteRepeatNorInt64StoreLoadLocal()
        {
            byte count = _reader.ReadByte7();
            // This is a do-while, so a count of zero still runs the body once. The byte then wraps
            // to 255 after the decrement, and the loop runs 256 times in total.
            do
            {
                ValueHolder first = _frame.Pop();
                // By De Morgan's law, ~a & ~b equals ~(a | b), so each pass pushes the 64-bit NOR
                // of the two values taken.
                long left = ~_frame.Pop().ToInt64();
                long right = ~first.ToInt64();
                _frame.Push(new Int64Holder(left & right));
                count--;
            }
            while (count != 0);

            short storeSlot = _reader.ReadShort3();
            ValueHolder value = _frame.Pop();
            _frame.SetLocal(storeSlot, value);
            short loadSlot = _reader.ReadShort3();
            ValueHolder loaded = _frame.GetLocal(loadSlot);
            _frame.Push(loaded.Copy());
        }

        private void ExecuteAddByteLoadLocalPushInt32()
        {
            byte constant = _reader.ReadByte1();
            ValueHolder operand = new ByteHolder(constant);
            int left = _frame.Pop().ToInt32();
            int right = operand.ToInt32();
            // In an unchecked context, int addition wraps on overflow, so int.MaxValue plus 1
            // gives int.MinValue.
            _frame.Push(new Int32Holder(left + right));
            short loadSlot = _reader.ReadShort8();
            ValueHolder loaded = _frame.GetLocal(loadSlot);
            _frame.Push(loaded.Copy());
            int value = _reader.ReadInt4();
            _frame.Push(new Int32Holder(value));
        }

        private void ExecuteDivideInt64()
        {
            ValueHolder right = _frame.Pop();
            ValueHolder left = _frame.Pop();
            _frame.Push(Int64Holder.Divide(left, right));
        }

        private void ExecuteNorLocalAddLocalInt32()
        {
            short slot = _reader.ReadShort7();
            ValueHolder first = _frame.GetLocal(slot).Copy();
            // ~a & ~b equals ~(a | b), which gives the 32-bit NOR of the stack value and the slot
            // value.
            int left = ~_frame.Pop().ToInt32();
            int right = ~first.ToInt32();
            _frame.Push(new Int32Holder(left & right));

            slot = _reader.ReadShort7();
            ValueHolder second = _frame.GetLocal(slot).Copy();
            int constant = _reader.ReadInt7();
            ValueHolder operand = new Int32Holder(constant);
            int augend = second.ToInt32();
            int addend = operand.ToInt32();
            _frame.Push(new Int32Holder(augend + addend));
        }

        private void ExecuteAddInt64PushSByteLoadField()
        {
            ValueHolder first = _frame.Pop();
            long left = _frame.Pop().ToInt64();
            long right = first.ToInt64();
            // The long sum wraps in the same way on overflow.
            _frame.Push(new Int64Holder(left + right));

            // -1 has every bit set, which is 0xFF as an sbyte.
            sbyte allBits = -1;
            _frame.Push(new SByteHolder(allBits));

            int index = _reader.ReadInt2();
            ValueHolder firstField = new ObjectHolder(ResolveToken(index));
            index = _reader.ReadInt2();
            ValueHolder secondField = new ObjectHolder(ResolveToken(index));
            // The second index read supplies the first constructor argument.
            _frame.Push(new InstanceFieldHolder(secondField.GetValue(), firstField));
        }

        private void ExecuteSubtractNativeInt()
        {
            ValueHolder right = _frame.Pop();
            ValueHolder left = _frame.Pop();
            _frame.Push(NativeIntHolder.Subtract(left, right));
        }
    }
