public partial class da
    {
        private unsafe void efp()
        {
            long bits;
            short seed = 15489;
            if ((uint)~((int)((uint)seed >> -1807948576 - (seed & seed))) >= (byte)(seed >> 24))
            {
                do
                {
                    bits = C6B59C2F.fql();
                } while ((-2147105500 & (-1213510306 - seed > seed - seed ? 1 : 0)) != 0);
                // The 64-bit operand's raw bits are reinterpreted as a double, not numerically
                // converted, before being pushed.
                doh.fuu(new da.ef(*(double*)(&bits)));
            }
        }
        private void efq()
        {
            da.er value;
            // The local index operand is read from the stream before the stack is popped.
            short index = C6B59C2F.frd();
            value = doh.B725188A();
            doh.fus(index, value);
        }
    }
