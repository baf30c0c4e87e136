    public partial class G7985C09
    {
        private void K3A4933B()
        {
            int token = J0309DA9.PE919CAD();
            // The token is read before any pop, so this operand comes first in the instruction
            // stream.
            O89AD2BA resolved = new LDA47AAB(BC3BBC04(token));
            object actual = I71DEC18.H3163D01().AEAF2E86();
            object expected = resolved.AEAF2E86();
            int seed;
            // object operands, so == compares references, not values; two equal boxed numbers in
            // separate boxes take the null or zero branch.
            if (actual == expected)
                seed = 1871785480;
            else if (actual == null)
                seed = -912459727;
            else
                seed = 0;
            O89AD2BA number = new I9849D3C(seed);
            byte count = J0309DA9.L80C661A();
            O89AD2BA countValue = new JB1A5A37(count);
            // Read as unsigned, so >> is a logical shift that fills with zeros rather than copying
            // the sign bit.
            uint bits = number.P485E430();
            int shift = countValue.MA985E96();
            // Masking with 31 keeps the shift count within 0..31 for the 32-bit value. For
            // example, a count of 33 shifts by 1.
            I71DEC18.HC972B21(new I9849D3C((int)(bits >> (shift & 31))));
            I71DEC18.HC972B21(new JB1A5A37((byte)1));
        }

        private void N4AFBABF()
        {
            O89AD2BA top = I71DEC18.H3163D01();
            // ~a & ~b is the NOR of the two popped values. For example, 0b1010 NOR 0b0110 gives
            // the low bits 0b0001.
            int left = ~I71DEC18.H3163D01().MA985E96();
            int right = ~top.MA985E96();
            I71DEC18.HC972B21(new I9849D3C(left & right));
            byte count = J0309DA9.HA01CA26();
            // A do-while runs at least once. A count byte of 0 wraps to 255 after the first pass,
            // so 256 slots are pushed.
            do
            {
                short index = J0309DA9.O53A24A7();
                O89AD2BA slot = I71DEC18.DE9D2F3D(index);
                I71DEC18.HC972B21(slot.D99D589A());
                count--;
            }
            while (count != 0);
            top = I71DEC18.H3163D01();
            left = ~I71DEC18.H3163D01().MA985E96();
            right = ~top.MA985E96();
            // This pops three values. The top two are NORed first, then NORed again with the
            // third.
            O89AD2BA combined = new I9849D3C(left & right);
            left = ~I71DEC18.H3163D01().MA985E96();
            right = ~combined.MA985E96();
            I71DEC18.HC972B21(new I9849D3C(left & right));
        }

        private void D221C49F()
        {
            int token = J0309DA9.PE919CAD();
            O89AD2BA resolved = new LDA47AAB(BC3BBC04(token));
            O89AD2BA target = I71DEC18.H3163D01();
            O89AD2BA reference = new F43B1A92(resolved.AEAF2E86(), target);
            O89AD2BA copy = reference.KBA61129();
            short index = J0309DA9.FA13E128();
            I71DEC18.J618BC10(index, copy);
            int value = J0309DA9.PE919CAD();
            I71DEC18.HC972B21(new I9849D3C(value));
        }

        private void K18F482F()
        {
            O89AD2BA top = I71DEC18.H3163D01();
            int left = ~I71DEC18.H3163D01().MA985E96();
            int right = ~top.MA985E96();
            O89AD2BA masked = new I9849D3C(left & right);
            byte raw = J0309DA9.JBA5BFAC();
            // The cast to sbyte sign-extends the operand, so the raw byte 0xFF adds -1, not 255.
            O89AD2BA small = new M0A4F1A8((sbyte)raw);
            left = masked.MA985E96();
            right = small.MA985E96();
            I71DEC18.HC972B21(new I9849D3C(left + right));
            short index = J0309DA9.A3211539();
            O89AD2BA slot = I71DEC18.DE9D2F3D(index);
            I71DEC18.HC972B21(slot.D99D589A());
        }

        private void AC9F9C94()
        {
            long value = J0309DA9.C1A2262D();
            I71DEC18.HC972B21(new F0B73A30(value));
        }

        private void K3233023()
        {
            O89AD2BA top = I71DEC18.H3163D01();
            object left = I71DEC18.H3163D01().AEAF2E86();
            object right = top.AEAF2E86();
            int result;
            if (left == right)
                result = -264541010;
            else if (left != null)
                result = 0;
            else
                result = 1276219282;
            I71DEC18.HC972B21(new I9849D3C(result));
        }

        private void J41F0883()
        {
            short index = J0309DA9.N5310727();
            O89AD2BA value = I71DEC18.H3163D01();
            I71DEC18.J618BC10(index, value);
            int number = J0309DA9.EB3172B3();
            new I9849D3C(number);
        }

        private void B58AD70B()
        {
            O89AD2BA top = I71DEC18.H3163D01();
            int left = I71DEC18.H3163D01().MA985E96();
            int right = top.MA985E96();
            O89AD2BA sum = new I9849D3C(left + right);
            short index = J0309DA9.N2A20481();
            I71DEC18.J618BC10(index, sum);
        }

        private void CF0A1E28()
        {
            // The first pop is the right operand. The value pushed earlier is the left one.
            O89AD2BA top = I71DEC18.H3163D01();
            O89AD2BA below = I71DEC18.H3163D01();
            ulong left;
            ulong right;
            // A width of 4 selects a 32-bit unsigned compare; any other width compares 64 bits.
            if (O89AD2BA.FB90AB9B == 4)
            {
                left = below.P485E430();
                right = top.P485E430();
            }
            else
            {
                left = below.M80ADF0D();
                right = top.M80ADF0D();
            }
            int result = 0;
            if (left == right)
                result = -1423986645;
            else if (left < right)
                result = 2022790672;
            I71DEC18.HC972B21(new I9849D3C(result));
        }

        private void FC8D130F()
        {
            O89AD2BA original = I71DEC18.H3163D01();
            O89AD2BA copy = original.KBA61129();
            // Only the second-level copy is pushed. The popped original and the first copy stay
            // off the stack.
            I71DEC18.HC972B21(copy.KBA61129());
            int token = J0309DA9.LBA607BD();
            I71DEC18.HC972B21(new LDA47AAB(BC3BBC04(token)));
        }
    }
