public partial class CodeInterpreter
{
    private sealed partial class Int64Operand : PrimitiveOperand
    {
        /// <summary>
        /// Holds the 64-bit integer; unsigned operations reinterpret its bits instead of
        /// range-checking them.
        /// </summary>
        private long number;


        public override ulong AsUInt64()
        {
            return (ulong)number;
        }
        public override ushort AsUInt16()
        {
            return (ushort)number;
        }
        /// <summary>
        /// The unsigned view is nonzero whenever the value is nonzero, so negative values also
        /// count as true.
        /// </summary>
        public override bool AsBoolean()
        {
            return (ulong)number > 0;
        }
        public override uint AsUInt32()
        {
            return (uint)number;
        }
        public override byte AsByte()
        {
            return (byte)number;
        }
        public override Operand Copy()
        {
            return new Int64Operand(number);
        }
        public override long AsInt64()
        {
            return number;
        }

        /// <summary>
        /// Unsigned form: both operands are reread as ulong, and a nonzero high word from the Int128Product
        /// step marks overflow. The result always carries the low 64 bits, with the status code
        /// next to it.
        /// </summary>
        public static Operand MultiplyUnsignedCheckedA(Operand left, Operand right)
        {
            ulong leftValue = left.AsUInt64(),
                rightValue = right.AsUInt64();
            Int128Product result = new Int128Product();
            result.MultiplyUnsigned(leftValue, rightValue);
            return new CheckedResultOperand(
                new Int64Operand((long)result.Low),
                result.High != 0 ? 891119041 : 0);
        }

        /// <summary>
        /// Signed form: the product fits only when the high word is the sign extension of the low
        /// word. For example, a low word of -1 needs a high word of -1, and a low word of 5 needs a
        /// high word of 0. Any other high word sets the status code.
        /// </summary>
        public static Operand MultiplySignedCheckedA(Operand left, Operand right)
        {
            long leftValue = left.AsInt64();
            long rightValue = right.AsInt64();
            Int128Product result = new Int128Product();
            result.MultiplySigned(leftValue, rightValue);
            return new CheckedResultOperand(
                new Int64Operand((long)result.Low),
                (long)result.High != ((long)result.Low < 0 ? -1L : 0L) ? 2072618001 : 0);
        }

        public static Operand MultiplyUnsignedCheckedB(Operand left, Operand right)
        {
            ulong leftValue, rightValue;
            leftValue = left.AsUInt64();
            rightValue = right.AsUInt64();
            Int128Product result = new Int128Product();
            result.MultiplyUnsigned(
                leftValue,
                rightValue);
            return new CheckedResultOperand(
                new Int64Operand((long)result.Low),
                result.High != 0 ? -1475144791 : 0);
        }

        public static Operand MultiplyUnsignedCheckedC(Operand left, Operand right)
        {
            ulong leftValue, rightValue;
            leftValue = left.AsUInt64();
            rightValue = right.AsUInt64();
            Int128Product result = new Int128Product();
            result.MultiplyUnsigned(
                leftValue,
                rightValue);
            return new CheckedResultOperand(
                new Int64Operand((long)result.Low),
                result.High != 0 ? 464929560 : 0);
        }

        public static Operand MultiplySignedCheckedB(Operand left, Operand right)
        {
            long leftValue = left.AsInt64(),
                rightValue = right.AsInt64();
            Int128Product result = new Int128Product();
            result.MultiplySigned(leftValue, rightValue);
            return new CheckedResultOperand(
                new Int64Operand((long)result.Low),
                (long)result.High != ((long)result.Low < 0 ? -1L : 0L) ? 92465939 : 0);
        }
        public static Operand MultiplySignedCheckedC(Operand left, Operand right)
        {
            long leftValue = left.AsInt64();
            long rightValue = right.AsInt64();
            Int128Product result = new Int128Product();
            result.MultiplySigned(leftValue, rightValue);
            return new CheckedResultOperand(
                new Int64Operand((long)result.Low),
                (long)result.High != ((long)result.Low < 0 ? -1L : 0L) ? -71559422 : 0);
        }
        public override float AsSingle()
        {
            return number;
        }
        /// <summary>
        /// Divides the unsigned views, so -1 counts as 2^64-1. No status code is produced, and a
        /// zero divisor throws DivideByZeroException.
        /// </summary>
        public static Operand DivideUnsigned(Operand left, Operand right)
        {
            ulong dividend, divisor;
            dividend = left.AsUInt64();
            divisor = right.AsUInt64();
            return new Int64Operand((long)(dividend / divisor));
        }
        public static Operand MultiplyUnsignedCheckedD(Operand left, Operand right)
        {
            ulong leftValue, rightValue;
            leftValue = left.AsUInt64();
            rightValue = right.AsUInt64();
            Int128Product result = new Int128Product();
            result.MultiplyUnsigned(leftValue, rightValue);
            return new CheckedResultOperand(
                new Int64Operand((long)result.Low),
                result.High != 0 ? 1496132497 : 0);
        }
        public static Operand MultiplySignedCheckedD(Operand left, Operand right)
        {
            long leftValue = left.AsInt64();
            long rightValue = right.AsInt64();
            Int128Product result = new Int128Product();
            result.MultiplySigned(
                leftValue,
                rightValue);
            return new CheckedResultOperand(
                new Int64Operand((long)result.Low),
                (long)result.High != ((long)result.Low < 0 ? -1L : 0L) ? -1717111419 : 0);
        }
        #region Simples
        /// <summary>
        /// Same sign-extension test as the other signed forms; only the status code returned on
        /// overflow differs.
        /// </summary>
        public static Operand MultiplySignedCheckedE(Operand left, Operand right)
        {
            long leftValue, rightValue;
            leftValue = left.AsInt64();
            rightValue = right.AsInt64();
            Int128Product result = new Int128Product();
            result.MultiplySigned(
                leftValue,
                rightValue);
            return new CheckedResultOperand(
                new Int64Operand((long)result.Low),
                (long)result.High != ((long)result.Low < 0 ? -1L : 0L) ? 2075230243 : 0);
        }
        /// <summary>
        /// Same unsigned high-word test as the other unsigned forms; a status of zero always means
        /// the low word is the whole result.
        /// </summary>
        public static Operand MultiplyUnsignedCheckedE(Operand left, Operand right)
        {
            ulong leftValue, rightValue;
            leftValue = left.AsUInt64();
            rightValue = right.AsUInt64();
            Int128Product result = new Int128Product();
            result.MultiplyUnsigned(leftValue, rightValue);
            return new CheckedResultOperand(
                new Int64Operand((long)result.Low),
                result.High != 0 ? -1165444587 : 0);
        }
        public static Operand MultiplyUnsignedCheckedF(Operand left, Operand right)
        {
            ulong leftValue = left.AsUInt64();
            ulong rightValue = right.AsUInt64();
            Int128Product result = new Int128Product();
            result.MultiplyUnsigned(leftValue, rightValue);
            return new CheckedResultOperand(
                new Int64Operand((long)result.Low),
                result.High != 0 ? -1909152766 : 0
            );
        }
        public static Operand MultiplyUnsignedCheckedG(Operand left, Operand right)
        {
            ulong leftValue, rightValue;
            leftValue = left.AsUInt64();
            rightValue = right.AsUInt64();
            Int128Product result = new Int128Product();
            result.MultiplyUnsigned(leftValue, rightValue);
            return new CheckedResultOperand(
                new Int64Operand((long)result.Low),
                result.High != 0 ? 909161236 : 0);
        }
        public static Operand MultiplyUnsignedCheckedH(Operand left, Operand right)
        {
            ulong leftValue = left.AsUInt64(),
                rightValue = right.AsUInt64();
            Int128Product result = new Int128Product();
            result.MultiplyUnsigned(leftValue, rightValue);
            return new CheckedResultOperand(
                new Int64Operand((long)result.Low),
                result.High != 0 ? -997467127 : 0);
        }
        public static Operand MultiplyUnsignedCheckedI(Operand left, Operand right)
        {
            ulong leftValue;
            Int128Product result;
            ulong rightValue;

            leftValue = left.AsUInt64();
            rightValue = right.AsUInt64();
            result = new Int128Product();
            result.MultiplyUnsigned(leftValue, rightValue);
            return new CheckedResultOperand(new Int64Operand((long)result.Low),
                result.High != 0 ? 272385457 : 0);
        }
        #endregion Simples
    }
}
