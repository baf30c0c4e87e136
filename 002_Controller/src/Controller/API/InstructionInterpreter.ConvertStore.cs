using System;

namespace Controller.API
{
    public partial class InstructionInterpreter
    {
        private void StoreLocalPopLoadLocalPushToken()
        {
            short index = operands.ReadInt16F();
            StackValue value = frame.Pop();
            frame.SetSlot(index, value);
            frame.Pop();
            index = operands.ReadInt16F();
            value = frame.GetSlot(index);
            frame.Push(value.Copy());
            int token = operands.ReadInt32H();
            frame.Push(new ObjectValue(ResolveToken(token)));
        }

        private void PopPushZeroByteSkipInt32()
        {
            frame.Pop();
            byte flag = 0;
            frame.Push(new ByteValue(flag));
            int operand = operands.ReadInt32I();
            new Int32Value(operand);
        }

        private void NorNandLocalB()
        {
            StackValue top = frame.Pop();
            // The value taken first is the right operand. ~a & ~b equals ~(a | b): with a = 12
            // (1100) and b = 10 (1010), the low bits give ~1110.
            int left = ~frame.Pop().ToInt32();
            int right = ~top.ToInt32();
            frame.Push(new Int32Value(left & right));
            short index = operands.ReadInt16B();
            StackValue copy = frame.GetSlot(index).Copy();
            // ~a | ~b equals ~(a & b): with a = 12 and b = 10, the low bits give ~1000.
            left = ~frame.Pop().ToInt32();
            right = ~copy.ToInt32();
            frame.Push(new Int32Value(left | right));
        }

        private void ConvertToSlot7StoreTokenPushByte()
        {
            // The first value taken supplies the target type. The cast throws InvalidCastException
            // if that value is not a Type.
            StackValue typeSource = frame.Pop();
            StackValue value = frame.Pop();
            StackValue converted = value.ConvertTo((Type)typeSource.ToObject());
            frame.SetSlot(7, converted);
            int token = operands.ReadInt32C();
            StackValue constant = new ObjectValue(ResolveToken(token));
            short index = operands.ReadInt16A();
            frame.SetSlot(index, constant);
            byte flag = operands.ReadByteG();
            frame.Push(new ByteValue(flag));
        }

        private void DereferenceConvertToSlot1Pop()
        {
            StackValue source = frame.Pop();
            StackValue target = source.Dereference();
            int token = operands.ReadInt32H();
            StackValue constant = new ObjectValue(ResolveToken(token));
            StackValue converted = target.ConvertTo((Type)constant.ToObject());
            frame.SetSlot(1, converted);
            frame.Pop();
        }

        private void CopyLocalConvertToTokenLoadLocal()
        {
            short index = operands.ReadInt16J();
            StackValue copy = frame.GetSlot(index).Copy();
            index = operands.ReadInt16J();
            frame.SetSlot(index, copy);
            int token = operands.ReadInt32G();
            StackValue constant = new ObjectValue(ResolveToken(token));
            StackValue value = frame.Pop();
            frame.Push(value.ConvertTo((Type)constant.ToObject()));
            index = operands.ReadInt16J();
            frame.Push(frame.GetSlot(index).Copy());
        }

        private void NorLoadTwoLocals()
        {
            StackValue top = frame.Pop();
            // The same ~(a | b) combination, with the value taken first as the right operand.
            int left = ~frame.Pop().ToInt32();
            int right = ~top.ToInt32();
            frame.Push(new Int32Value(left & right));
            short index = operands.ReadInt16E();
            frame.Push(frame.GetSlot(index).Copy());
            index = operands.ReadInt16E();
            frame.Push(frame.GetSlot(index).Copy());
        }

        private void ShiftLeftByByte()
        {
            byte amount = operands.ReadByteC();
            StackValue shift = new ByteValue(amount);
            int value = frame.Pop().ToInt32();
            int count = shift.ToInt32();
            // Only the low five bits of the count are used, so a count of 33 shifts by 1 and 32
            // shifts by 0.
            frame.Push(new Int32Value(value << (count & 31)));
        }

        private void ConvertLoadSlotMinus2()
        {
            StackValue typeSource = frame.Pop();
            StackValue value = frame.Pop();
            frame.Push(value.ConvertTo((Type)typeSource.ToObject()));
            // A fixed slot index rather than an operand read from the instruction.
            short index = -2;
            frame.Push(frame.GetSlot(index).Copy());
        }

        /// <summary>
        /// Compares references only, so two equal boxed numbers that are separate objects take the
        /// last branch. Both null counts as equal and takes the first branch, so the order of tests
        /// matters.
        /// </summary>
        private void CompareReferences()
        {
            StackValue top = frame.Pop();
            object below = frame.Pop().ToObject();
            object above = top.ToObject();
            int result;
            if (below == above)
                result = -535551864;
            else if (below == null)
                result = 1427161368;
            else
                result = 0;
            frame.Push(new Int32Value(result));
        }
    }
}
