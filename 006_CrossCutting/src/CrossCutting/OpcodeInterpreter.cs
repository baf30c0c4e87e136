    public partial class OpcodeInterpreter
    {
        private void NA0AE580()
        {
            // The first value taken is the right operand and the second is the left, so swapping
            // these two reads reverses non-commutative operations.
            E5349B3B right = M0BBCEBC.O18C4A84();
            E5349B3B left = M0BBCEBC.O18C4A84();
            E5349B3B combined = OFA1DCBE.FF261A03(left, right);
            E5349B3B target = M0BBCEBC.O18C4A84();
            E5349B3B result = new JFA787A8(target.K510751F(), combined.F82BF415());
            M0BBCEBC.JF88D9AC(result.J2834D8A());
            int index = N2385DA9.N41D4095();
            M0BBCEBC.JF88D9AC(new C71F71A5(FB0205AE(index)));
        }

        private void LB98069D()
        {
            short slot = N2385DA9.K52DF70F();
            E5349B3B value = M0BBCEBC.O18C4A84();
            M0BBCEBC.J6218C35(slot, value);
            // The value just stored is read again here, and its result is discarded.
            M0BBCEBC.O18C4A84();
            byte constant = N2385DA9.M735B1A1();
            M0BBCEBC.JF88D9AC(new H49D813E(constant));
            int index = N2385DA9.N41D4095();
            new OFA1DCBE(index);
        }

        private void KC27E420()
        {
            short value = N2385DA9.F50CED1F();
            M0BBCEBC.JF88D9AC(new H7920CA3((ushort)value));
        }

        private void H715468C()
        {
            E5349B3B first = M0BBCEBC.O18C4A84();
            // By De Morgan's law, ~a | ~b equals ~(a & b), so this pushes the 32-bit NAND of the
            // two values taken.
            int left = ~M0BBCEBC.O18C4A84().F82BF415();
            int right = ~first.F82BF415();
            M0BBCEBC.JF88D9AC(new OFA1DCBE(left | right));
            byte constant = N2385DA9.F131F68E();
            M0BBCEBC.JF88D9AC(new H49D813E(constant));
        }

        private void NDB25D1E()
        {
            byte count = N2385DA9.LD138609();
            // This is a do-while, so a count of zero still runs the body once. The byte then wraps
            // to 255 after the decrement, and the loop runs 256 times in total.
            do
            {
                E5349B3B first = M0BBCEBC.O18C4A84();
                // By De Morgan's law, ~a & ~b equals ~(a | b), so each pass pushes the 64-bit NOR
                // of the two values taken.
                long left = ~M0BBCEBC.O18C4A84().P10D33B7();
                long right = ~first.P10D33B7();
                M0BBCEBC.JF88D9AC(new D2BD5F04(left & right));
                count--;
            }
            while (count != 0);

            short storeSlot = N2385DA9.F50CED1F();
            E5349B3B value = M0BBCEBC.O18C4A84();
            M0BBCEBC.J6218C35(storeSlot, value);
            short loadSlot = N2385DA9.F50CED1F();
            E5349B3B loaded = M0BBCEBC.NF84C5A4(loadSlot);
            M0BBCEBC.JF88D9AC(loaded.IC8A9FAE());
        }

        private void J53D712A()
        {
            byte constant = N2385DA9.C9099CB8();
            E5349B3B operand = new H49D813E(constant);
            int left = M0BBCEBC.O18C4A84().F82BF415();
            int right = operand.F82BF415();
            // In an unchecked context, int addition wraps on overflow, so int.MaxValue plus 1
            // gives int.MinValue.
            M0BBCEBC.JF88D9AC(new OFA1DCBE(left + right));
            short loadSlot = N2385DA9.O016E88A();
            E5349B3B loaded = M0BBCEBC.NF84C5A4(loadSlot);
            M0BBCEBC.JF88D9AC(loaded.IC8A9FAE());
            int value = N2385DA9.I70B8C8B();
            M0BBCEBC.JF88D9AC(new OFA1DCBE(value));
        }

        private void H6881F31()
        {
            E5349B3B right = M0BBCEBC.O18C4A84();
            E5349B3B left = M0BBCEBC.O18C4A84();
            M0BBCEBC.JF88D9AC(D2BD5F04.NB1A419C(left, right));
        }

        private void BF3D08BB()
        {
            short slot = N2385DA9.L8BC8239();
            E5349B3B first = M0BBCEBC.NF84C5A4(slot).IC8A9FAE();
            // ~a & ~b equals ~(a | b), which gives the 32-bit NOR of the stack value and the slot
            // value.
            int left = ~M0BBCEBC.O18C4A84().F82BF415();
            int right = ~first.F82BF415();
            M0BBCEBC.JF88D9AC(new OFA1DCBE(left & right));

            slot = N2385DA9.L8BC8239();
            E5349B3B second = M0BBCEBC.NF84C5A4(slot).IC8A9FAE();
            int constant = N2385DA9.L8258F01();
            E5349B3B operand = new OFA1DCBE(constant);
            int augend = second.F82BF415();
            int addend = operand.F82BF415();
            M0BBCEBC.JF88D9AC(new OFA1DCBE(augend + addend));
        }

        private void O597ADB1()
        {
            E5349B3B first = M0BBCEBC.O18C4A84();
            long left = M0BBCEBC.O18C4A84().P10D33B7();
            long right = first.P10D33B7();
            // The long sum wraps in the same way on overflow.
            M0BBCEBC.JF88D9AC(new D2BD5F04(left + right));

            // -1 has every bit set, which is 0xFF as an sbyte.
            sbyte allBits = -1;
            M0BBCEBC.JF88D9AC(new OC9FB726(allBits));

            int index = N2385DA9.G839E7BB();
            E5349B3B firstField = new C71F71A5(FB0205AE(index));
            index = N2385DA9.G839E7BB();
            E5349B3B secondField = new C71F71A5(FB0205AE(index));
            // The second index read supplies the first constructor argument.
            M0BBCEBC.JF88D9AC(new J1BCD621(secondField.K510751F(), firstField));
        }

        private void N7968825()
        {
            E5349B3B right = M0BBCEBC.O18C4A84();
            E5349B3B left = M0BBCEBC.O18C4A84();
            M0BBCEBC.JF88D9AC(PE161CBE.F29ACD3C(left, right));
        }
    }
