    public partial class MethodInterpreter
    {
        private void CompareTokenThenShiftRightThenPushOne()
        {
            int token = instructions.ReadInt10();
            // The token is read before any pop, so this operand comes first in the instruction
            // stream.
            StackValue resolved = new ObjectValue(ResolveToken(token));
            object actual = frame.Pop().ToObject();
            object expected = resolved.ToObject();
            int seed;
            // object operands, so == compares references, not values; two equal boxed numbers in
            // separate boxes take the null or zero branch.
            if (actual == expected)
                seed = 1871785480;
            else if (actual == null)
                seed = -912459727;
            else
                seed = 0;
            StackValue number = new Int32Value(seed);
            byte count = instructions.ReadByte10();
            StackValue countValue = new ByteValue(count);
            // Read as unsigned, so >> is a logical shift that fills with zeros rather than copying
            // the sign bit.
            uint bits = number.ToUInt32();
            int shift = countValue.ToInt32();
            // Masking with 31 keeps the shift count within 0..31 for the 32-bit value. For
            // example, a count of 33 shifts by 1.
            frame.Push(new Int32Value((int)(bits >> (shift & 31))));
            frame.Push(new ByteValue((byte)1));
        }

        private void NorThenLoadLocalsThenNorTwice()
        {
            StackValue top = frame.Pop();
            // ~a & ~b is the NOR of the two popped values. For example, 0b1010 NOR 0b0110 gives
            // the low bits 0b0001.
            int left = ~frame.Pop().ToInt32();
            int right = ~top.ToInt32();
            frame.Push(new Int32Value(left & right));
            byte count = instructions.ReadByte5();
            // A do-while runs at least once. A count byte of 0 wraps to 255 after the first pass,
            // so 256 slots are pushed.
            do
            {
                short index = instructions.ReadShort10();
                StackValue slot = frame.GetLocal(index);
                frame.Push(slot.Copy());
                count--;
            }
            while (count != 0);
            top = frame.Pop();
            left = ~frame.Pop().ToInt32();
            right = ~top.ToInt32();
            // This pops three values. The top two are NORed first, then NORed again with the
            // third.
            StackValue combined = new Int32Value(left & right);
            left = ~frame.Pop().ToInt32();
            right = ~combined.ToInt32();
            frame.Push(new Int32Value(left & right));
        }

        private void StoreFieldAddressThenPushInt32()
        {
            int token = instructions.ReadInt10();
            StackValue resolved = new ObjectValue(ResolveToken(token));
            StackValue target = frame.Pop();
            StackValue reference = new InstanceFieldValue(resolved.ToObject(), target);
            StackValue copy = reference.GetAddress();
            short index = instructions.ReadShort5();
            frame.SetLocal(index, copy);
            int value = instructions.ReadInt10();
            frame.Push(new Int32Value(value));
        }

        private void NorAddSByteThenLoadLocal()
        {
            StackValue top = frame.Pop();
            int left = ~frame.Pop().ToInt32();
            int right = ~top.ToInt32();
            StackValue masked = new Int32Value(left & right);
            byte raw = instructions.ReadByte8();
            // The cast to sbyte sign-extends the operand, so the raw byte 0xFF adds -1, not 255.
            StackValue small = new SByteValue((sbyte)raw);
            left = masked.ToInt32();
            right = small.ToInt32();
            frame.Push(new Int32Value(left + right));
            short index = instructions.ReadShort1();
            StackValue slot = frame.GetLocal(index);
            frame.Push(slot.Copy());
        }

        private void PushInt64Operand2()
        {
            long value = instructions.ReadLong2();
            frame.Push(new Int64Value(value));
        }

        private void CompareReferences()
        {
            StackValue top = frame.Pop();
            object left = frame.Pop().ToObject();
            object right = top.ToObject();
            int result;
            if (left == right)
                result = -264541010;
            else if (left != null)
                result = 0;
            else
                result = 1276219282;
            frame.Push(new Int32Value(result));
        }

        private void StoreLocalThenReadInt32()
        {
            short index = instructions.ReadShort9();
            StackValue value = frame.Pop();
            frame.SetLocal(index, value);
            int number = instructions.ReadInt2();
            new Int32Value(number);
        }

        private void AddThenStoreLocal()
        {
            StackValue top = frame.Pop();
            int left = frame.Pop().ToInt32();
            int right = top.ToInt32();
            StackValue sum = new Int32Value(left + right);
            short index = instructions.ReadShort8();
            frame.SetLocal(index, sum);
        }

        private void CompareUnsignedNative()
        {
            // The first pop is the right operand. The value pushed earlier is the left one.
            StackValue top = frame.Pop();
            StackValue below = frame.Pop();
            ulong left;
            ulong right;
            // A width of 4 selects a 32-bit unsigned compare; any other width compares 64 bits.
            if (StackValue.PointerSize == 4)
            {
                left = below.ToUInt32();
                right = top.ToUInt32();
            }
            else
            {
                left = below.ToUInt64();
                right = top.ToUInt64();
            }
            int result = 0;
            if (left == right)
                result = -1423986645;
            else if (left < right)
                result = 2022790672;
            frame.Push(new Int32Value(result));
        }

        private void PushAddressOfAddressThenToken()
        {
            StackValue original = frame.Pop();
            StackValue copy = original.GetAddress();
            // Only the second-level copy is pushed. The popped original and the first copy stay
            // off the stack.
            frame.Push(copy.GetAddress());
            int token = instructions.ReadInt6();
            frame.Push(new ObjectValue(ResolveToken(token)));
        }
    }
