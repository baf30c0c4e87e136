using System;

public partial class G7985C09
{
    /// <summary>
    /// A wrapper that reads and writes through a G7985C09.A335F707 target, not through a value of
    /// its own.
    /// </summary>
    private class HDA366AC : G7985C09.O89AD2BA
    {
        private G7985C09.A335F707 target;

        public override void PDA1EA38(object value)
        {
            // Wrappers are unwrapped first so that the referenced slot stores the plain object and
            // not another wrapper.
            G7985C09.O89AD2BA wrapped = value as G7985C09.O89AD2BA;
            if (wrapped != null)
            {
                value = wrapped.AEAF2E86();
            }
            target.G3833EA2(value);
        }

        /// <summary>
        /// The type argument is ignored here, and the write is left entirely to the target.
        /// </summary>
        public override unsafe void K2105E22(void* destination, System.Type type)
        {
            target.AC3AE22C(destination);
        }

        public HDA366AC(G7985C09.A335F707 reference)
        {
            target = reference;
        }

        public override G7985C09.O89AD2BA D99D589A()
        {
            // The copy wraps the result of M305B2A7 from the target, not the target itself.
            return new G7985C09.HDA366AC(target.M305B2A7());
        }

        public override object AEAF2E86()
        {
            return target.FB9B2F03();
        }
    }

    /// <summary>
    /// A wrapper for a char. Its integer readings zero-extend when widened and truncate when
    /// narrowed.
    /// </summary>
    private sealed class L498BC29 : G7985C09.B72F308E
    {
        private char value;

        public override ushort C9024D15()
        {
            return value;
        }

        public override void PDA1EA38(object newValue)
        {
            G7985C09.O89AD2BA wrapped = newValue as G7985C09.O89AD2BA;
            if (wrapped != null)
            {
                // A wrapped operand supplies its char reading, so no boxing or Convert call is
                // needed on this path.
                value = wrapped.A7239586();
                return;
            }
            // Convert.ToChar throws on null, on types it cannot convert, and on numbers outside 0
            // to 65535.
            value = System.Convert.ToChar(newValue);
        }

        public override object AEAF2E86()
        {
            return value;
        }

        public override G7985C09.O89AD2BA D99D589A()
        {
            return new G7985C09.I9849D3C(value);
        }

        public override int MA985E96()
        {
            return value;
        }

        public override short C2B91018()
        {
            // The cast is unchecked, so chars above 0x7FFF come out negative; for example, 0xFFFF
            // becomes -1.
            return (short)value;
        }

        public override sbyte G8B96324()
        {
            // Only the low 8 bits survive, so 0x0141 becomes 0x41. Values 0x80 through 0xFF come
            // out negative.
            return (sbyte)value;
        }

        public override byte J6A1040D()
        {
            return (byte)value;
        }

        public override uint P485E430()
        {
            return value;
        }

        public L498BC29(char initialValue)
        {
            value = initialValue;
        }
    }

    private sealed partial class NC26A32D : G7985C09.B72F308E
    {
        private System.IntPtr ADAD0DAA;

        public static G7985C09.O89AD2BA KCA8FE14(G7985C09.O89AD2BA left, G7985C09.O89AD2BA right)
        {
            // A value other than 4 sends the operation to the F0B73A30 routine and 4 sends it to
            // I9849D3C, so each operator here follows the process pointer size. The same test is
            // repeated in every static operator below.
            if (G7985C09.O89AD2BA.FB90AB9B != 4)
            {
                return G7985C09.F0B73A30.ND3CDE9F(left, right);
            }
            return G7985C09.I9849D3C.A707BA1D(left, right);
        }

        public static G7985C09.O89AD2BA FA8234BE(G7985C09.O89AD2BA left, G7985C09.O89AD2BA right)
        {
            if (G7985C09.O89AD2BA.FB90AB9B != 4)
            {
                return G7985C09.F0B73A30.A5929E3E(left, right);
            }
            return G7985C09.I9849D3C.L9B5B630(left, right);
        }

        public override uint P485E430()
        {
            // On a 64-bit process ToInt32 throws OverflowException when the pointer does not fit
            // in an int, rather than truncating it.
            return (uint)ADAD0DAA.ToInt32();
        }

        public static G7985C09.O89AD2BA K4184629(G7985C09.O89AD2BA left, G7985C09.O89AD2BA right)
        {
            if (G7985C09.O89AD2BA.FB90AB9B != 4)
            {
                return G7985C09.F0B73A30.B88C249F(left, right);
            }
            return G7985C09.I9849D3C.BD931FBF(left, right);
        }

        public override G7985C09.O89AD2BA D99D589A()
        {
            return new G7985C09.NC26A32D(ADAD0DAA);
        }

        public static G7985C09.O89AD2BA PF998039(G7985C09.O89AD2BA left, G7985C09.O89AD2BA right)
        {
            if (G7985C09.O89AD2BA.FB90AB9B != 4)
            {
                return G7985C09.F0B73A30.K395FCA5(left, right);
            }
            return G7985C09.I9849D3C.PE821423(left, right);
        }

        public static G7985C09.O89AD2BA GA945D0D(G7985C09.O89AD2BA left, G7985C09.O89AD2BA right)
        {
            if (G7985C09.O89AD2BA.FB90AB9B != 4)
            {
                return G7985C09.F0B73A30.CDB9E18A(left, right);
            }
            return G7985C09.I9849D3C.FEB9811B(left, right);
        }

        public override bool IF844CAE()
        {
            // Any non-zero pointer counts as true.
            return ADAD0DAA != System.IntPtr.Zero;
        }

        public static G7985C09.O89AD2BA CDB6A917(G7985C09.O89AD2BA left, G7985C09.O89AD2BA right)
        {
            if (G7985C09.O89AD2BA.FB90AB9B != 4)
            {
                return G7985C09.F0B73A30.K83D1B87(left, right);
            }
            return G7985C09.I9849D3C.O890D987(left, right);
        }

        public override ulong M80ADF0D()
        {
            // Negative values wrap on the unchecked cast, so -1 becomes 0xFFFFFFFFFFFFFFFF.
            return (ulong)ADAD0DAA.ToInt64();
        }

        public override ushort C9024D15()
        {
            // The cast keeps only the low 16 bits, so 0x12345 becomes 0x2345. ToInt32 can still
            // throw on a 64-bit process first.
            return (ushort)ADAD0DAA.ToInt32();
        }

        public static G7985C09.O89AD2BA E7B47885(G7985C09.O89AD2BA left, G7985C09.O89AD2BA right)
        {
            if (G7985C09.O89AD2BA.FB90AB9B != 4)
            {
                return G7985C09.F0B73A30.A5A7B622(left, right);
            }
            return G7985C09.I9849D3C.F1103E3D(left, right);
        }

        public static G7985C09.O89AD2BA L4892229(G7985C09.O89AD2BA left, G7985C09.O89AD2BA right)
        {
            if (G7985C09.O89AD2BA.FB90AB9B != 4)
            {
                return G7985C09.F0B73A30.KE1EAE21(left, right);
            }
            return G7985C09.I9849D3C.DC24670F(left, right);
        }

        public static G7985C09.O89AD2BA G1B6AE8A(G7985C09.O89AD2BA left, G7985C09.O89AD2BA right)
        {
            if (G7985C09.O89AD2BA.FB90AB9B != 4)
            {
                return G7985C09.F0B73A30.A893A0AF(left, right);
            }
            return G7985C09.I9849D3C.L39F268C(left, right);
        }

        public static G7985C09.O89AD2BA E2AB3E31(G7985C09.O89AD2BA left, G7985C09.O89AD2BA right)
        {
            if (G7985C09.O89AD2BA.FB90AB9B != 4)
            {
                return G7985C09.F0B73A30.E809BE87(left, right);
            }
            return G7985C09.I9849D3C.N6BA2C39(left, right);
        }

        public static G7985C09.O89AD2BA K10FFF81(G7985C09.O89AD2BA left, G7985C09.O89AD2BA right)
        {
            if (G7985C09.O89AD2BA.FB90AB9B != 4)
            {
                return G7985C09.F0B73A30.OB849503(left, right);
            }
            return G7985C09.I9849D3C.B9AF0617(left, right);
        }

        public static G7985C09.O89AD2BA F3028C20(G7985C09.O89AD2BA left, G7985C09.O89AD2BA right)
        {
            if (G7985C09.O89AD2BA.FB90AB9B != 4)
            {
                return G7985C09.F0B73A30.D683758E(left, right);
            }
            return G7985C09.I9849D3C.K6157EAD(left, right);
        }

        public static G7985C09.O89AD2BA D21F7E0A(G7985C09.O89AD2BA left, G7985C09.O89AD2BA right)
        {
            if (G7985C09.O89AD2BA.FB90AB9B != 4)
            {
                return G7985C09.F0B73A30.GB9B82BE(left, right);
            }
            return G7985C09.I9849D3C.BE33243F(left, right);
        }

        public override void PDA1EA38(object newValue)
        {
            G7985C09.O89AD2BA wrapped = newValue as G7985C09.O89AD2BA;
            if (wrapped != null)
            {
                // A wrapped operand contributes its native-integer reading, not the wrapper object
                // itself.
                newValue = wrapped.I1AB839A();
            }
            // The value is unboxed directly, so anything other than a boxed IntPtr throws
            // InvalidCastException, and null throws NullReferenceException.
            ADAD0DAA = (System.IntPtr)newValue;
        }

        public override double B7AED394()
        {
            // Magnitudes above 2^53 cannot all be held exactly in a double and may be rounded.
            return ADAD0DAA.ToInt64();
        }

        public override short C2B91018()
        {
            return (short)ADAD0DAA.ToInt32();
        }
    }
}
