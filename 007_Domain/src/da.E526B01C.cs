public partial class da
{
    private sealed partial class E526B01C : eh
    {
        /// <summary>
        /// Holds the 64-bit integer; unsigned operations reinterpret its bits instead of
        /// range-checking them.
        /// </summary>
        private long ftj;


        public override ulong F335E5B9()
        {
            return (ulong)ftj;
        }
        public override ushort EB8460BF()
        {
            return (ushort)ftj;
        }
        /// <summary>
        /// The unsigned view is nonzero whenever the value is nonzero, so negative values also
        /// count as true.
        /// </summary>
        public override bool CC99F50D()
        {
            return (ulong)ftj > 0;
        }
        public override uint D115032C()
        {
            return (uint)ftj;
        }
        public override byte CD3EC824()
        {
            return (byte)ftj;
        }
        public override er A516953F()
        {
            return new E526B01C(ftj);
        }
        public override long fkt()
        {
            return ftj;
        }

        /// <summary>
        /// Unsigned form: both operands are reread as ulong, and a nonzero high word from the ec
        /// step marks overflow. The result always carries the low 64 bits, with the status code
        /// next to it.
        /// </summary>
        public static er DCA01DA8(er left, er right)
        {
            ulong leftValue = left.F335E5B9(),
                rightValue = right.F335E5B9();
            ec result = new ec();
            result.fpk(leftValue, rightValue);
            return new EC1C53AD(
                new E526B01C((long)result.fph),
                result.fpg != 0 ? 891119041 : 0);
        }

        /// <summary>
        /// Signed form: the product fits only when the high word is the sign extension of the low
        /// word. For example, a low word of -1 needs a high word of -1, and a low word of 5 needs a
        /// high word of 0. Any other high word sets the status code.
        /// </summary>
        public static er C2A88F13(er left, er right)
        {
            long leftValue = left.fkt();
            long rightValue = right.fkt();
            ec result = new ec();
            result.fpj(leftValue, rightValue);
            return new EC1C53AD(
                new E526B01C((long)result.fph),
                (long)result.fpg != ((long)result.fph < 0 ? -1L : 0L) ? 2072618001 : 0);
        }

        public static er E586912B(er left, er right)
        {
            ulong leftValue, rightValue;
            leftValue = left.F335E5B9();
            rightValue = right.F335E5B9();
            ec result = new ec();
            result.fpk(
                leftValue,
                rightValue);
            return new EC1C53AD(
                new E526B01C((long)result.fph),
                result.fpg != 0 ? -1475144791 : 0);
        }

        public static er E4A82108(er left, er right)
        {
            ulong leftValue, rightValue;
            leftValue = left.F335E5B9();
            rightValue = right.F335E5B9();
            ec result = new ec();
            result.fpk(
                leftValue,
                rightValue);
            return new EC1C53AD(
                new E526B01C((long)result.fph),
                result.fpg != 0 ? 464929560 : 0);
        }

        public static er E414BD0C(er left, er right)
        {
            long leftValue = left.fkt(),
                rightValue = right.fkt();
            ec result = new ec();
            result.fpj(leftValue, rightValue);
            return new EC1C53AD(
                new E526B01C((long)result.fph),
                (long)result.fpg != ((long)result.fph < 0 ? -1L : 0L) ? 92465939 : 0);
        }
        public static er A034AC86(er left, er right)
        {
            long leftValue = left.fkt();
            long rightValue = right.fkt();
            ec result = new ec();
            result.fpj(leftValue, rightValue);
            return new EC1C53AD(
                new E526B01C((long)result.fph),
                (long)result.fpg != ((long)result.fph < 0 ? -1L : 0L) ? -71559422 : 0);
        }
        public override float flh()
        {
            return ftj;
        }
        /// <summary>
        /// Divides the unsigned views, so -1 counts as 2^64-1. No status code is produced, and a
        /// zero divisor throws DivideByZeroException.
        /// </summary>
        public static er EE8D68AB(er left, er right)
        {
            ulong dividend, divisor;
            dividend = left.F335E5B9();
            divisor = right.F335E5B9();
            return new E526B01C((long)(dividend / divisor));
        }
        public static er D93EB51F(er left, er right)
        {
            ulong leftValue, rightValue;
            leftValue = left.F335E5B9();
            rightValue = right.F335E5B9();
            ec result = new ec();
            result.fpk(leftValue, rightValue);
            return new EC1C53AD(
                new E526B01C((long)result.fph),
                result.fpg != 0 ? 1496132497 : 0);
        }
        public static er ftk(er left, er right)
        {
            long leftValue = left.fkt();
            long rightValue = right.fkt();
            ec result = new ec();
            result.fpj(
                leftValue,
                rightValue);
            return new EC1C53AD(
                new E526B01C((long)result.fph),
                (long)result.fpg != ((long)result.fph < 0 ? -1L : 0L) ? -1717111419 : 0);
        }
        #region Simples
        /// <summary>
        /// Same sign-extension test as the other signed forms; only the status code returned on
        /// overflow differs.
        /// </summary>
        public static er ftl(er left, er right)
        {
            long leftValue, rightValue;
            leftValue = left.fkt();
            rightValue = right.fkt();
            ec result = new ec();
            result.fpj(
                leftValue,
                rightValue);
            return new EC1C53AD(
                new E526B01C((long)result.fph),
                (long)result.fpg != ((long)result.fph < 0 ? -1L : 0L) ? 2075230243 : 0);
        }
        /// <summary>
        /// Same unsigned high-word test as the other unsigned forms; a status of zero always means
        /// the low word is the whole result.
        /// </summary>
        public static er ftm(er left, er right)
        {
            ulong leftValue, rightValue;
            leftValue = left.F335E5B9();
            rightValue = right.F335E5B9();
            ec result = new ec();
            result.fpk(leftValue, rightValue);
            return new EC1C53AD(
                new E526B01C((long)result.fph),
                result.fpg != 0 ? -1165444587 : 0);
        }
        public static er ftn(er left, er right)
        {
            ulong leftValue = left.F335E5B9();
            ulong rightValue = right.F335E5B9();
            ec result = new ec();
            result.fpk(leftValue, rightValue);
            return new EC1C53AD(
                new E526B01C((long)result.fph),
                result.fpg != 0 ? -1909152766 : 0
            );
        }
        public static er fto(er left, er right)
        {
            ulong leftValue, rightValue;
            leftValue = left.F335E5B9();
            rightValue = right.F335E5B9();
            ec result = new ec();
            result.fpk(leftValue, rightValue);
            return new EC1C53AD(
                new E526B01C((long)result.fph),
                result.fpg != 0 ? 909161236 : 0);
        }
        public static er ftp(er left, er right)
        {
            ulong leftValue = left.F335E5B9(),
                rightValue = right.F335E5B9();
            ec result = new ec();
            result.fpk(leftValue, rightValue);
            return new EC1C53AD(
                new E526B01C((long)result.fph),
                result.fpg != 0 ? -997467127 : 0);
        }
        public static er BFAA5939(er left, er right)
        {
            ulong leftValue;
            ec result;
            ulong rightValue;

            leftValue = left.F335E5B9();
            rightValue = right.F335E5B9();
            result = new ec();
            result.fpk(leftValue, rightValue);
            return new EC1C53AD(new E526B01C((long)result.fph),
                result.fpg != 0 ? 272385457 : 0);
        }
        #endregion Simples
    }
}
