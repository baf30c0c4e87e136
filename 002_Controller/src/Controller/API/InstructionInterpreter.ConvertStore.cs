using System;

namespace Controller.API
{
    public partial class InstructionInterpreter
    {
        private void D5A02A1A()
        {
            short index = operands.ReadInt16F();
            H3093623 value = frame.Pop();
            frame.SetSlot(index, value);
            frame.Pop();
            index = operands.ReadInt16F();
            value = frame.GetSlot(index);
            frame.Push(value.J0AC49B1());
            int token = operands.ReadInt32H();
            frame.Push(new O409CD26(ResolveToken(token)));
        }

        private void F43032B9()
        {
            frame.Pop();
            byte flag = 0;
            frame.Push(new NA34A51B(flag));
            int operand = operands.ReadInt32I();
            new OB903235(operand);
        }

        private void N9163C29()
        {
            H3093623 top = frame.Pop();
            // The value taken first is the right operand. ~a & ~b equals ~(a | b): with a = 12
            // (1100) and b = 10 (1010), the low bits give ~1110.
            int left = ~frame.Pop().I71CC295();
            int right = ~top.I71CC295();
            frame.Push(new OB903235(left & right));
            short index = operands.ReadInt16B();
            H3093623 copy = frame.GetSlot(index).J0AC49B1();
            // ~a | ~b equals ~(a & b): with a = 12 and b = 10, the low bits give ~1000.
            left = ~frame.Pop().I71CC295();
            right = ~copy.I71CC295();
            frame.Push(new OB903235(left | right));
        }

        private void MC965907()
        {
            // The first value taken supplies the target type. The cast throws InvalidCastException
            // if that value is not a Type.
            H3093623 typeSource = frame.Pop();
            H3093623 value = frame.Pop();
            H3093623 converted = value.E9A416A3((Type)typeSource.LA903506());
            frame.SetSlot(7, converted);
            int token = operands.ReadInt32C();
            H3093623 constant = new O409CD26(ResolveToken(token));
            short index = operands.ReadInt16A();
            frame.SetSlot(index, constant);
            byte flag = operands.ReadByteG();
            frame.Push(new NA34A51B(flag));
        }

        private void A5A7AF80()
        {
            H3093623 source = frame.Pop();
            H3093623 target = source.B01D1E04();
            int token = operands.ReadInt32H();
            H3093623 constant = new O409CD26(ResolveToken(token));
            H3093623 converted = target.E9A416A3((Type)constant.LA903506());
            frame.SetSlot(1, converted);
            frame.Pop();
        }

        private void D530DFAB()
        {
            short index = operands.ReadInt16J();
            H3093623 copy = frame.GetSlot(index).J0AC49B1();
            index = operands.ReadInt16J();
            frame.SetSlot(index, copy);
            int token = operands.ReadInt32G();
            H3093623 constant = new O409CD26(ResolveToken(token));
            H3093623 value = frame.Pop();
            frame.Push(value.E9A416A3((Type)constant.LA903506()));
            index = operands.ReadInt16J();
            frame.Push(frame.GetSlot(index).J0AC49B1());
        }

        private void M78622A5()
        {
            H3093623 top = frame.Pop();
            // The same ~(a | b) combination, with the value taken first as the right operand.
            int left = ~frame.Pop().I71CC295();
            int right = ~top.I71CC295();
            frame.Push(new OB903235(left & right));
            short index = operands.ReadInt16E();
            frame.Push(frame.GetSlot(index).J0AC49B1());
            index = operands.ReadInt16E();
            frame.Push(frame.GetSlot(index).J0AC49B1());
        }

        private void F1AAE7AF()
        {
            byte amount = operands.ReadByteC();
            H3093623 shift = new NA34A51B(amount);
            int value = frame.Pop().I71CC295();
            int count = shift.I71CC295();
            // Only the low five bits of the count are used, so a count of 33 shifts by 1 and 32
            // shifts by 0.
            frame.Push(new OB903235(value << (count & 31)));
        }

        private void N806CF91()
        {
            H3093623 typeSource = frame.Pop();
            H3093623 value = frame.Pop();
            frame.Push(value.E9A416A3((Type)typeSource.LA903506()));
            // A fixed slot index rather than an operand read from the instruction.
            short index = -2;
            frame.Push(frame.GetSlot(index).J0AC49B1());
        }

        /// <summary>
        /// Compares references only, so two equal boxed numbers that are separate objects take the
        /// last branch. Both null counts as equal and takes the first branch, so the order of tests
        /// matters.
        /// </summary>
        private void OF9D0F33()
        {
            H3093623 top = frame.Pop();
            object below = frame.Pop().LA903506();
            object above = top.LA903506();
            int result;
            if (below == above)
                result = -535551864;
            else if (below == null)
                result = 1427161368;
            else
                result = 0;
            frame.Push(new OB903235(result));
        }
    }
}
