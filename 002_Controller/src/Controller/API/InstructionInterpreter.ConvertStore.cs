using System;

namespace Controller.API
{
    public partial class InstructionInterpreter
    {
        private void D5A02A1A()
        {
            short index = M192F589.GD043329();
            H3093623 value = G9B1699A.O1A3C883();
            G9B1699A.JEB90837(index, value);
            G9B1699A.O1A3C883();
            index = M192F589.GD043329();
            value = G9B1699A.C60C15B0(index);
            G9B1699A.MC1E5C17(value.J0AC49B1());
            int token = M192F589.N9866407();
            G9B1699A.MC1E5C17(new O409CD26(JBABBCA9(token)));
        }

        private void F43032B9()
        {
            G9B1699A.O1A3C883();
            byte flag = 0;
            G9B1699A.MC1E5C17(new NA34A51B(flag));
            int operand = M192F589.O91E263D();
            new OB903235(operand);
        }

        private void N9163C29()
        {
            H3093623 top = G9B1699A.O1A3C883();
            // The value taken first is the right operand. ~a & ~b equals ~(a | b): with a = 12
            // (1100) and b = 10 (1010), the low bits give ~1110.
            int left = ~G9B1699A.O1A3C883().I71CC295();
            int right = ~top.I71CC295();
            G9B1699A.MC1E5C17(new OB903235(left & right));
            short index = M192F589.CF0F8FB7();
            H3093623 copy = G9B1699A.C60C15B0(index).J0AC49B1();
            // ~a | ~b equals ~(a & b): with a = 12 and b = 10, the low bits give ~1000.
            left = ~G9B1699A.O1A3C883().I71CC295();
            right = ~copy.I71CC295();
            G9B1699A.MC1E5C17(new OB903235(left | right));
        }

        private void MC965907()
        {
            // The first value taken supplies the target type. The cast throws InvalidCastException
            // if that value is not a Type.
            H3093623 typeSource = G9B1699A.O1A3C883();
            H3093623 value = G9B1699A.O1A3C883();
            H3093623 converted = value.E9A416A3((Type)typeSource.LA903506());
            G9B1699A.JEB90837(7, converted);
            int token = M192F589.G6ABF619();
            H3093623 constant = new O409CD26(JBABBCA9(token));
            short index = M192F589.A03ADB8E();
            G9B1699A.JEB90837(index, constant);
            byte flag = M192F589.IE3FD51E();
            G9B1699A.MC1E5C17(new NA34A51B(flag));
        }

        private void A5A7AF80()
        {
            H3093623 source = G9B1699A.O1A3C883();
            H3093623 target = source.B01D1E04();
            int token = M192F589.N9866407();
            H3093623 constant = new O409CD26(JBABBCA9(token));
            H3093623 converted = target.E9A416A3((Type)constant.LA903506());
            G9B1699A.JEB90837(1, converted);
            G9B1699A.O1A3C883();
        }

        private void D530DFAB()
        {
            short index = M192F589.M41A0E9A();
            H3093623 copy = G9B1699A.C60C15B0(index).J0AC49B1();
            index = M192F589.M41A0E9A();
            G9B1699A.JEB90837(index, copy);
            int token = M192F589.N308688F();
            H3093623 constant = new O409CD26(JBABBCA9(token));
            H3093623 value = G9B1699A.O1A3C883();
            G9B1699A.MC1E5C17(value.E9A416A3((Type)constant.LA903506()));
            index = M192F589.M41A0E9A();
            G9B1699A.MC1E5C17(G9B1699A.C60C15B0(index).J0AC49B1());
        }

        private void M78622A5()
        {
            H3093623 top = G9B1699A.O1A3C883();
            // The same ~(a | b) combination, with the value taken first as the right operand.
            int left = ~G9B1699A.O1A3C883().I71CC295();
            int right = ~top.I71CC295();
            G9B1699A.MC1E5C17(new OB903235(left & right));
            short index = M192F589.G93A760D();
            G9B1699A.MC1E5C17(G9B1699A.C60C15B0(index).J0AC49B1());
            index = M192F589.G93A760D();
            G9B1699A.MC1E5C17(G9B1699A.C60C15B0(index).J0AC49B1());
        }

        private void F1AAE7AF()
        {
            byte amount = M192F589.DDB9D115();
            H3093623 shift = new NA34A51B(amount);
            int value = G9B1699A.O1A3C883().I71CC295();
            int count = shift.I71CC295();
            // Only the low five bits of the count are used, so a count of 33 shifts by 1 and 32
            // shifts by 0.
            G9B1699A.MC1E5C17(new OB903235(value << (count & 31)));
        }

        private void N806CF91()
        {
            H3093623 typeSource = G9B1699A.O1A3C883();
            H3093623 value = G9B1699A.O1A3C883();
            G9B1699A.MC1E5C17(value.E9A416A3((Type)typeSource.LA903506()));
            // A fixed slot index rather than an operand read from the instruction.
            short index = -2;
            G9B1699A.MC1E5C17(G9B1699A.C60C15B0(index).J0AC49B1());
        }

        /// <summary>
        /// Compares references only, so two equal boxed numbers that are separate objects take the
        /// last branch. Both null counts as equal and takes the first branch, so the order of tests
        /// matters.
        /// </summary>
        private void OF9D0F33()
        {
            H3093623 top = G9B1699A.O1A3C883();
            object below = G9B1699A.O1A3C883().LA903506();
            object above = top.LA903506();
            int result;
            if (below == above)
                result = -535551864;
            else if (below == null)
                result = 1427161368;
            else
                result = 0;
            G9B1699A.MC1E5C17(new OB903235(result));
        }
    }
}
