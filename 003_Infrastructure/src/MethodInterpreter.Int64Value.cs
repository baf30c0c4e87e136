/*
 * Represents a 64-bit integer value on the interpreter's evaluation stack and supplies the
 * arithmetic helpers that work on it. Each static helper reads its two StackValue operands through
 * ToInt64 or ToUInt64 and returns a new value. Division and remainder use the C# operators
 * directly. Every multiply variant reads both operands, creates a WideProduct, calls
 * MultiplySigned or MultiplyUnsigned, and wraps calculator.Low in an Int64Value inside an
 * OverflowCheckedValue, paired with an integer status chosen from calculator.High. In most
 * variants a local state value steers a switch loop, whose steps must read the operands and create
 * the calculator before the multiply call. The instance overrides convert the stored number to
 * other primitive types, Copy duplicates it, and Assign replaces it.
 */
using System;

public partial class MethodInterpreter
{
    private sealed partial class Int64Value : NumericValue
    {
        /// <summary>
        /// Overflow-checked signed operation. It loads both operands as long, runs
        /// WideProduct.MultiplySigned on them, and returns a OverflowCheckedValue pairing the Low result with a
        /// status integer chosen from High. The switch on state only sequences these steps, so
        /// the left operand, the right operand and the calculator must all be set before MultiplySigned
        /// runs.
        /// </summary>
        public static StackValue MultiplyChecked7(StackValue left, StackValue right)
        {
            long rightValue = default, leftValue = default;
            sbyte seed = default;
            WideProduct calculator = default;
            // With 18, the first pass through the switch takes case 0, because 18 mod 3 is 0, and
            // falls out of the switch into the left-operand read.
            ushort state = 18;
            if ((1782325918 + 764819872 / (state / state)) / (state * state / state) != (1595473832u % ((uint)(((state < 615706808u) ? 1 : 0) * state)) >> 1))
            {
                while (true)
                {
                    switch (state % 3u)
                    {
                        case 0:
                            break;
                        case 1:
                            goto loadRight;
                        case 2:
                            goto finish;
                    }
                    // Case 0 is the only path that sets leftValue, so it must run before compute
                    // uses the operand.
                    leftValue = left.ToInt64();
                    if (state == 0)
                    {
                        goto compute;
                    }
                    state = (ushort)((-((uint)(-state) < state ? 1 : 0) | (state | 1208993341) / (state % 129082413) + -1583142107) - -1516005005);
                    continue;
                loadRight:
                    state = (ushort)(1670981934 + (11479446 ^ state - 1664512664));
                    // The right read and the new calculator come right before the compute label,
                    // so falling through guarantees MultiplySigned sees a fresh calculator and
                    // both operands.
                    rightValue = right.ToInt64();
                    calculator = new WideProduct();
                compute:
                    calculator.MultiplySigned(leftValue, rightValue);
                    seed = (sbyte)(-935948004 % ~(2073964423u < (uint)(state - -298167529) ? 1 : 0));
                    state = (ushort)(2573u + ((uint)((329079192 < -1869483754 / state >> 22) ? 1 : 0) * (256516u / ((uint)seed / state - state))));
                }
            // Reached only through case 2; the state computed here takes part in the status
            // expression below.
            finish:
                state = (ushort)(18u + (uint)(seed << -1019351375 * seed) / (uint)~((int)((uint)seed / state) | (84875319 << seed) % ~(seed | seed)));
            }
            // High is compared with one of two values, and a threshold test on Low picks which
            // one. A mismatch selects the first status expression and a match selects the second;
            // seed and state feed both.
            return new OverflowCheckedValue(new Int64Value((long)calculator.Low), ((long)calculator.High != (((long)calculator.Low < -1016585519 + ((int)(2753400748u % (uint)~(seed) ^ 2559201923u) ^ seed % state)) ? (-seed - 1) : (((state ^ 360740031 ^ state & seed) & state / (int)(state % 51915942u)) - 1))) ? (99253738 + (-1499281875 | 991986688 ^ state | seed)) : (-18 + -(-(112219359 & state))));
        }
        /// <summary>
        /// Signed division truncates toward zero: left -7 and right 2 give -3. A zero right operand
        /// makes the / operator throw DivideByZeroException.
        /// </summary>
        public static StackValue Divide(StackValue left, StackValue right)
        {
            long rightValue;
            long leftValue = left.ToInt64();
            rightValue = right.ToInt64();
            return new Int64Value(leftValue / rightValue);
        }
        /// <summary>
        /// Unsigned overflow-checked operation. Both operands are read through ToUInt64, so a
        /// negative held value is treated as its two's-complement ulong, and the calculator runs
        /// MultiplyUnsigned instead of MultiplySigned.
        /// </summary>
        public static StackValue MultiplyCheckedUnsigned4(StackValue left, StackValue right)
        {
            ulong leftValue = default, rightValue = default;
            WideProduct calculator = default;
            // The digits of 737395803 sum to 45, so state mod 3 is 0 and the first pass falls
            // through the switch to the left read.
            uint state = 737395803u;
            while (true)
            {
                switch (state % 3u)
                {
                    case 0:
                        break;
                    case 1:
                        goto compute;
                    case 2:
                        goto finish;
                }
                // On this fall-through path the left read, the right read and the calculator
                // creation happen in that order, before compute can run.
                leftValue = left.ToUInt64();
            loadRight:
                rightValue = right.ToUInt64();
                calculator = new WideProduct();
                if (45568u + state == 0u)
                {
                    // Jumping to complete skips finish, so state keeps the value set in this step
                    // when the status is computed.
                    goto complete;
                }
                state = 3822981661u ^ (2058327230u + state) * 775787925u;
                continue;
            // Compute multiplies with whatever operands and calculator the earlier path left. If
            // the test after it is zero, control returns to loadRight, which rereads the right
            // operand and creates a new calculator before the next pass.
            compute:
                state = 737395803u ^ (uint)(((state << (int)(state % 2399579437u)) == 3433618441u) ? 1 : 0);
                calculator.MultiplyUnsigned(leftValue, rightValue);
                if ((3142603885u & state) << (int)state == 0u)
                {
                    goto loadRight;
                }
                state = (uint)(-(sbyte)((int)state % (int)state) - -386831498);
            }
        // Finish is reached only from case 2 and then falls into complete; complete can also be
        // reached directly, without this state update.
        finish:
            state = 2807763136u ^ 2359874715u % (3374295210u | state % 1043029302u) * (uint)((65296 < (int)(3482671645u + state >> 11)) ? 1 : 0);
        complete:
            return new OverflowCheckedValue(new Int64Value((long)calculator.Low), calculator.High != 0ul ? ((int)(state | (uint)((int)state >> 28) % (uint)(state < 2165933837u ? 1 : 0)) >>> (int)(state + state / 1814965695u)) - -1593836721 : ((int)((uint)((-686156891 << (int)state) + 1419613092) / state) >> (int)(state ^ 934883256u) / (1015953565 >> ((int)state >> 31))) - 2);
        }
        /// <summary>
        /// Keeps only the low 8 bits when not in a checked context: 300 becomes 44 and -1 becomes
        /// 255.
        /// </summary>
        public override byte ToByte()
        {
            return (byte)this.number;
        }
        /// <summary>
        /// Keeps the low 16 bits: -1 becomes 65535 and 70000 becomes 4464.
        /// </summary>
        public override ushort ToUInt16()
        {
            return (ushort)this.number;
        }
        /// <summary>
        /// The result takes the sign of the dividend: -7 % 2 is -1 and 7 % -2 is 1. A zero divisor
        /// throws DivideByZeroException.
        /// </summary>
        public static StackValue Remainder(StackValue left, StackValue right)
        {
            long leftValue = left.ToInt64();
            long rightValue = right.ToInt64();
            return new Int64Value(leftValue % rightValue);
        }
        /// <summary>
        /// Signed overflow-checked variant with the same inputs and calculator call as MultiplyChecked7.
        /// Only the status expression differs.
        /// </summary>
        public static StackValue MultiplyChecked1(StackValue left, StackValue right)
        {
            WideProduct calculator = default;
            long rightValue, leftValue;
            short state;
            // Both operands are read once before the loop, so every later MultiplySigned call uses
            // these same values.
            leftValue = left.ToInt64();
            rightValue = right.ToInt64();
            state = -28332;
            // Trace: -28332 >>> 29 is 7, ~state + state is -1, which masks to a shift of 31, so 7
            // >>> 31 is 0. Adding 20016 gives 20016, which is divisible by 3, so the first pass
            // takes case 0.
            state = (short)((state >>> 29 >>> ~state + state) - -20016);
            while (true)
            {
                switch ((uint)state % 3u)
                {
                    case 0u:
                        break;
                    case 1u:
                        goto compute;
                    case 2u:
                        goto finish;
                }
                state = (short)(8347 ^ ~state);
                // The do-while creates the calculator at least once; whenever the condition holds,
                // another fresh WideProduct replaces it.
                do
                {
                    calculator = new WideProduct();
                }
                while (1117070993 - (state >>> (state & 2060666134)) == (-995034179 >>> state & (546286641 % (-1624799698 % state) | -1402676908)));
                continue;
            compute:
                do
                {
                    // MultiplySigned runs at least once on each pass through compute, on the
                    // calculator from the case 0 step.
                    calculator.MultiplySigned(leftValue, rightValue);
                }
                while (-((int)(1183113740u / (uint)(state % 1275898031)) & (state >> 10 ^ state)) != (int)((uint)state % (uint)state) % -95216281);
                state = (short)(23594 ^ ((-26328 == (((uint)((state < -1608780909) ? 1 : 0) < 4032243691u) ? 1 : 0)) ? 1 : 0));
            }
        finish:
            state = (short)(-22052 + state - 29874);
            // The status follows the same pattern as MultiplyChecked7: High is checked against a
            // value chosen by comparing Low with a threshold, and the result picks between two
            // expressions.
            return new OverflowCheckedValue(new Int64Value((long)calculator.Low), ((long)calculator.High != (((long)calculator.Low < (int)((uint)(~state) % (uint)(~(((1344143360 < (-1944968049 - state) * state) ? 1 : 0))) - 28331u)) ? (28331 ^ state - 0) : (long)(1806247839 ^ 1806247839 + state / ~state / state))) ? (2132575716 ^ -state) : ((state >> (state * -1699088384 & state << 28)) - -28332));
        }
        public static StackValue MultiplyChecked9(StackValue left, StackValue right)
        {
            WideProduct calculator = default;
            long leftValue = default;
            // Starting at 0 sends the first pass to case 0, the only place leftValue is read.
            uint state = 0u;
            while (true)
            {
                switch (state % 3u)
                {
                    case 0:
                        break;
                    case 1:
                        goto compute;
                    case 2:
                        goto finish;
                }
                leftValue = left.ToInt64();
                state = ((2608162007u & (state & state) % 345458187u)) - (uint)(sbyte)((int)(596858167u - state) % (int)~state);
                if ((int)state % ~(ushort)state != 0)
                {
                    // A nonzero test skips finish and returns at once, with state as computed just
                    // above.
                    goto complete;
                }
                state = (uint)(-2094385474 * (1 % (int)~state)) + ((ushort)(state << (int)state) | state / ~state) - 4292256834u;
                continue;
            // This step alone reads the right operand, creates the calculator and multiplies, so
            // it depends only on leftValue having been set by the case 0 step.
            compute:
                state = (uint)((-1 + ((state > (2482384215u & state) ? 1 : 0) >> ((int)state / 1193980992 & (int)state * ((int)state << (int)state)))));
                long rightValue = right.ToInt64();
                calculator = new WideProduct();
                calculator.MultiplySigned(leftValue, rightValue);
                state = (uint)((-2009622783 % (int)(state + 4272365110u) | -1406699637) >> ((int)(1604388019u % ~state) % (int)~(563132423u * state) ^ -1105190854));
                state = (uint)((((int)state > (int)(state - state) ? 1 : 0) % 1768639721 | 68785700) + -1676203126);
            }
        finish:
            state = (uint)((short)(917621001u + (state * state >> 9)) + 21261);
        complete:
            return new OverflowCheckedValue(new Int64Value((long)calculator.Low), ((long)calculator.High != (((long)calculator.Low < (int)(311164932u ^ 311164931u - state)) ? (int)(((4026872846u | state / state / state) >> ((state == ~state ? 1 : 0) >> (int)(state / (state ^ 4113802513u)))) - 4026872847u) : ((long)(-65535 + ((ushort)state >> 0))))) ? ((((int)state % (int)state >> ((84914832 << (((int)(state / state) ^ ((int)state ^ 227067804))))))) - 2138359774) : (0 << (int)state) / -1);
        }
        public static StackValue MultiplyCheckedUnsigned5(StackValue left, StackValue right)
        {
            WideProduct calculator;
            byte seed;
            // Both operands are read once, and the single calculator is created before the loop.
            ulong leftValue = left.ToUInt64();
            ulong rightValue = right.ToUInt64();
            calculator = new WideProduct();
            // The do-while runs MultiplyUnsigned at least once. seed is set to 14 inside the body,
            // so the return always sees 14.
            do
            {
                calculator.MultiplyUnsigned(leftValue, rightValue);
                seed = 14;
            }
            while ((60047072 | -((seed | seed) & -1711137509)) >= (int)(seed / ~(seed / 1796919095u) >> 10));
            // With seed 14, a nonzero High gives 113158 - 14 - 676555352 = -676442208. Otherwise
            // -14 | 14 is -2, 14 / -2 is -7, and adding 7 gives a status of 0.
            return new OverflowCheckedValue(new Int64Value((long)calculator.Low), calculator.High != 0ul ? (113158 - seed - 676555352) : (seed / (-seed | seed) + 7));
        }
        /// <summary>
        /// Reinterprets the bits: -1 becomes 18446744073709551615.
        /// </summary>
        public override ulong ToUInt64()
        {
            return (ulong)this.number;
        }

        public static StackValue MultiplyChecked6(StackValue left, StackValue right)
        {
            byte seed;
            long leftValue = left.ToInt64();
            long rightValue;
            WideProduct calculator;
            uint state;
            // Each pass rereads the right operand, sets seed to 219, builds a new calculator and
            // multiplies with the left value read above, so a repeat only redoes the same work.
            do
            {
                rightValue = right.ToInt64();
                seed = 219;
                calculator = new WideProduct();
                calculator.MultiplySigned(leftValue, rightValue);
                state = (uint)((seed + 1859499858) % seed);
            }
            while ((uint)(-(int)~state / -189709948 << (int)state / 858765457 + ((int)state ^ 1495231266) + -1918933210) >= (uint)(((int)(seed + state) * (-2102352744 << (int)state) % ((int)state | 1435334042 % seed))));
            // The status uses seed 219 and the state derived from it, in the same
            // High-versus-threshold pattern as the other signed variants.
            return new OverflowCheckedValue(new Int64Value((long)calculator.Low), ((long)calculator.High != (((long)calculator.Low < ((int)(3004689937u ^ ((uint)seed / (uint)seed ^ 3650641074u)) ^ (-1936225228 + seed) / -1473510141 + 1663502905) + -162052248) ? (long)(-1 ^ (int)(state << 9) / seed >>> seed) : ((long)(int)(1u + (seed | ~((state | seed) / seed)))))) ? (((seed | -936468846) - seed > 11265977) ? 1 : 0) + (int)(((uint)((int)(state / state) / seed) % 1126022400u)) ^ 1361522334 : (-790070279 ^ ((((seed << seed) - 1688272257) * ((-998235133 >>> (seed & seed)))) | (ushort)(state + 2929347237u))));
        }
        /// <summary>
        /// Keeps the low 32 bits: -1 becomes 4294967295 and 4294967296 becomes 0.
        /// </summary>
        public override uint ToUInt32()
        {
            return (uint)this.number;
        }
        public static StackValue MultiplyChecked2(StackValue left, StackValue right)
        {
            long leftValue;
            uint state;
            short seed = 0;
            leftValue = left.ToInt64();
            long rightValue = right.ToInt64();
            WideProduct calculator = new WideProduct();
            // With seed 0 the inner expression is 0, ~0 cast to uint is 4294967295, and 4294962661
            // / 4294967295 truncates to 0, so state is 0 here.
            state = 4294962661u / (uint)~(-seed * -1766184132 / 1043849137);
            // No loop: the operands and calculator are ready in straight-line order before the
            // single MultiplySigned call.
            calculator.MultiplySigned(leftValue, rightValue);
            // The status follows the signed pattern, evaluated with seed 0 and state 0.
            return new OverflowCheckedValue(new Int64Value((long)calculator.Low), ((long)calculator.High != (((long)calculator.Low < (short)(((-1380110930 + seed & -2071122678) < (int)state) ? 1 : 0) + -1) ? ((long)(int)(676265571u + (uint)(seed - -1752804550 >> ~(seed) | -676265572 >>> seed) % ~state)) : ((long)(int)((21281u / (uint)~(seed * 92786734) >> 13) / ~state)))) ? ((-(int)state - 462641692 - seed) ^ -1184598684) : (-1 ^ ~(seed >> 1317449601 - (int)state)));
        }
        /// <summary>
        /// Unsigned overflow-checked variant with separate steps for the left read, the right read
        /// and calculator creation. The status is picked by whether High is nonzero.
        /// </summary>
        public static StackValue MultiplyCheckedUnsigned6(StackValue left, StackValue right)
        {
            ulong leftValue = default, rightValue = default;
            WideProduct calculator = default;
            byte state = 247;
            // 247 / 1537293861 truncates to 0, the shifts keep 0, and subtracting -152 gives 152.
            // Since 152 mod 4 is 0, the first pass takes the left-read step.
            state = (byte)(((state / 1537293861 % -1 >> 30 >> 4) - -152));
            while (true)
            {
                // Four targets: case 0 reads left, case 1 reads right, case 2 creates the
                // calculator and case 3 leaves through finish.
                switch (state % 4u)
                {
                    case 0:
                        break;
                    case 1:
                        goto loadRight;
                    case 2:
                        goto create;
                    case 3:
                        goto finish;
                }
                state = (byte)(33727486 + (1018496168 | ((1931107619 >>> (1712562206 >>> state)) + ~(state | 545263618))));
                leftValue = left.ToUInt64();
                state = (byte)(-980009107 >> state);
                if (((int)(state % (uint)~(state >> state % -2027795662)) & (sbyte)state) == (int)~((uint)(state / 573016478) / 3347066502u / (uint)(88 ^ state)))
                {
                    // A true test leaves the loop straight to compute, which uses rightValue and
                    // calculator as they stand.
                    goto compute;
                }
                state = (byte)((state - -1962916844 ^ 1962917098));
                continue;
            // If the test after the right read is zero, control jumps to complete and returns
            // without running MultiplyUnsigned on this path.
            loadRight:
                state = (byte)(-1215842194 ^ (-1215841918 + ~state | -1390187244 + ~state >>> state));
                rightValue = right.ToUInt64();
                if (-state << 31 == 0)
                {
                    goto complete;
                }
                state = (byte)(54u ^ (uint)(state >>> state) % state);
                continue;
            // The calculator is created here; the following test can also jump straight to
            // complete.
            create:
                state = (byte)((((ushort)(177832727 + state)) ^ 33734));
                calculator = new WideProduct();
                state = (byte)(state * 1579057571);
                if (-2129655903 * ~(-290455619 ^ state >>> 8) == 0)
                {
                    goto complete;
                }
                state = (byte)(179u + (uint)(state + state ^ ((state < state) ? 1 : 0)) / (uint)~(state - state));
            }
        // Finish falls through into compute, so leaving the loop by case 3 always multiplies
        // before returning.
        finish:
            state = (byte)(50 ^ state);
        compute:
            calculator.MultiplyUnsigned(leftValue, rightValue);
        complete:
            return new OverflowCheckedValue(new Int64Value((long)calculator.Low), (int)(calculator.High != 0ul ? ((uint)((state < state) ? 1 : 0) >> state + -(state | -973025248)) - 4268108757u : 346472757u / (uint)(758573241 >> state)));
        }
        /// <summary>
        /// Exact only up to 2^53 in magnitude: 9007199254740993 becomes 9007199254740992.
        /// </summary>
        public override double ToDouble()
        {
            return (double)this.number;
        }
        public static StackValue MultiplyCheckedUnsigned7(StackValue left, StackValue right)
        {
            WideProduct calculator;
            ulong leftValue = left.ToUInt64();
            short shift;
            byte seed;
            ulong rightValue = right.ToUInt64();
            seed = 250;
            calculator = new WideProduct();
            calculator.MultiplyUnsigned(leftValue, rightValue);
            // 250 >>> 250 shifts by 250 & 31 = 26, giving 0. ~0 is -1 and 0 % -1 is 0, so shift is
            // 0.
            shift = (short)((seed > seed ? 1 : 0) % ~(seed >>> seed));
            // With shift 0 and seed 250, seed ^ seed is 0 and 0 % 250 is 0, so a nonzero High
            // yields status 487225869. The other branch is a fixed expression with no input from
            // the product.
            return new OverflowCheckedValue(new Int64Value((long)calculator.Low), calculator.High != 0ul ? 487225869 ^ (int)((uint)(seed ^ seed) % (uint)(seed << shift * (-1308501980 << seed))) : (-21957 << shift) * 439857309 ^ 1434514991);
        }
        public static StackValue MultiplyChecked5(StackValue left, StackValue right)
        {
            WideProduct calculator = default;
            int mirror = default, mix = default;
            long rightValue = default;
            long leftValue = left.ToInt64();
            int state = 42;
            // 42 / 42 is 1, 1 / 1377359274 is 0, ~-0 is -1, and subtracting 1682985979 gives
            // -1682985980. Read as uint that is 2611981316, which is divisible by 4, so the first
            // pass takes case 0.
            state = ~-((int)((uint)(state) / (uint)(state)) / 1377359274) - 1682985979;
            while (true)
            {
                switch ((uint)state % 4u)
                {
                    case 0:
                        break;
                    case 1:
                        goto create;
                    case 2:
                        goto compute;
                    case 3:
                        goto finish;
                }
                state = ((state << (((-state > -163991040)) ? 1 : 0))) - -1574089462 - -1791882540;
            loadRight:
                rightValue = right.ToInt64();
                // mirror keeps the state seen at the right read, and the create step restores
                // state from it.
                mirror = state;
                // mirror has just been set equal to state, so this remainder is 0 for any nonzero
                // state and control continues to the state update below.
                if ((uint)(mirror | mirror) % (uint)state != 0u)
                {
                    goto compute;
                }
                state = 1594914490 + (int)(3708792438u % (uint)(-state >>> 8));
                continue;
            // Creating the calculator here also sets mix, which is read again after compute and in
            // the status expression.
            create:
                state = mirror;
                calculator = new WideProduct();
                mix = state % ~(mirror % state) & (57 | (int)(1554626085u % (uint)state)) + (state >> 22);
                continue;
            // If the product test below is zero, control returns to loadRight, which rereads the
            // right operand and resets mirror before another multiply.
            compute:
                calculator.MultiplySigned(leftValue, rightValue);
                mix = ~(-821900540 * (int)((uint)(mirror) / 3582879915u));
                if (2085556802 * (1913643285 + (-628848344 ^ mirror)) == 0)
                {
                    goto loadRight;
                }
                state = 119177512 + (mix - (((state == 479905687) ? 1 : 0)) >>> (int)((uint)(mirror) / (uint)(mirror)));
            }
        finish:
            state = ((((mirror >> state | (mirror | state)) ^ -1432409340 << state) - -930151675));
            // The status uses mirror, mix and state as the loop left them, in the same
            // High-versus-threshold pattern as the other signed variants.
            return new OverflowCheckedValue(new Int64Value((long)calculator.Low), (long)calculator.High != ((long)calculator.Low < ((ushort)(329 ^ ~(mirror % -727312731)) ^ 65180) ? (long)(int)(uint.MaxValue + (uint)((-432770685 * state | -1936565220) >>> mix * -1573865201) / (uint)(state + 1496523814 * mirror)) : (long)((-1825466479 >>> mix) + -1)) ? ((mix ^ state / -1794985203) >>> ((state / 246375590 > 1528385062 ? 1 : 0) ^ 389527552 >> mirror & state)) - -902422217 : (mirror % 1438066721 == state / state ? 1 : 0) + state - 42);
        }
        /// <summary>
        /// Signed overflow-checked variant. The calculator is created in the state-0 step, which
        /// runs before the compute step calls MultiplySigned.
        /// </summary>
        public static StackValue MultiplyChecked3(StackValue left, StackValue right)
        {
            WideProduct calculator = default;
            byte state;
            long rightValue;
            long leftValue = left.ToInt64();
            rightValue = right.ToInt64();
            state = 1;
            // state 1 becomes (byte)(-1 + 49) = 48, and 48 mod 3 is 0, so the first pass takes the
            // creation step.
            state = (byte)(-state - -49);
            while (true)
            {
                switch (state % 3u)
                {
                    case 0:
                        break;
                    case 1:
                        goto compute;
                    case 2:
                        goto finish;
                }
                state = (byte)((59661492 & (1906661931 | state)) * -25 ^ -636263599);
                calculator = new WideProduct();
                state = (byte)((uint)(-1876295887 << (-635853174 | state)) % (state / 1u));
                state = (byte)(~(state << state) - -173);
                continue;
            compute:
                state = (byte)(-48363 + ((~state ^ state | state) ^ -198095218 >> state));
                calculator.MultiplySigned(leftValue, rightValue);
                state = (byte)(-state);
                state = (byte)(((int)(state % (uint)~(state << 28 & (int)(state / 2394187141u))) ^ -39747649 * state) - -20);
            }
        finish:
            state = (byte)(state / (uint)(-state));
            // The status uses the byte state left by finish, in the signed High-versus-threshold
            // pattern.
            return new OverflowCheckedValue(new Int64Value((long)calculator.Low), ((long)calculator.High != (((long)calculator.Low < ~(~state == (state ^ state) ? 1 : 0) + 1) ? (long)(state - 51071 + 51070) : ((long)((state ^ state) / -4892752)))) ? (state + 1060027280) : (-276738263 + (276738263 | state)));
        }
        /// <summary>
        /// Operands are read as ulong, so left -1 becomes 18446744073709551615, and % 10 gives 5. A
        /// zero divisor throws DivideByZeroException.
        /// </summary>
        public static StackValue RemainderUnsigned(StackValue left, StackValue right)
        {
            ulong leftValue = left.ToUInt64();
            ulong rightValue = right.ToUInt64();
            return new Int64Value((long)(leftValue % rightValue));
        }
        public static StackValue MultiplyCheckedUnsigned1(StackValue left, StackValue right)
        {
            ulong leftValue = default, rightValue = default;
            WideProduct calculator = default;
            sbyte seed = default;
            ushort state = 41289;
            if ((uint)(-220843141 * state) <= (((uint)(state * 1375792304 & state) < 3208408368u) ? 1 : 0))
            {
                goto compute;
            }
        // The loop is built from labels: every path except finish jumps back here, and the switch
        // picks the next step from state mod 3.
        dispatch:
            switch (state % 3u)
            {
                case 0:
                    break;
                case 1:
                    goto loadRight;
                case 2:
                    goto finish;
            }
            // The left read also derives seed, which decides the state after each compute and
            // shapes the status.
            leftValue = left.ToUInt64();
            seed = (sbyte)((int)((uint)state % (uint)state >> 30) % 1083032724 * state);
            state = (ushort)(state * -65419288 + -437421817);
            goto dispatch;
        // loadRight falls straight into compute, so reading the right operand and creating the
        // calculator always come right before MultiplyUnsigned.
        loadRight:
            state = (ushort)(50022 ^ state);
            rightValue = right.ToUInt64();
            calculator = new WideProduct();
        compute:
            calculator.MultiplyUnsigned(leftValue, rightValue);
            state = (ushort)(-(state * -1195910737) - seed);
            // The next case is decided by 20024 + seed, so seed from the left-read step steers
            // where dispatch goes.
            state = (ushort)(20024 + seed);
            goto dispatch;
        finish:
            state = (ushort)((-6445 | state) - -61214);
            // A nonzero High selects the first expression and zero High selects the second; both
            // mix in seed and state.
            return new OverflowCheckedValue(new Int64Value((long)calculator.Low), calculator.High != 0ul ? 1686809348 ^ (int)((uint)seed / (uint)(-state | -256940276)) & 0 : (byte)(seed + ((-1465420644 & state) + 1614950206)) - 86);
        }
        public static StackValue MultiplyCheckedUnsigned8(StackValue left, StackValue right)
        {
            WideProduct calculator = default;
            ulong leftValue = left.ToUInt64(), rightValue = default;
            // The left operand is read at declaration; 72 mod 3 is 0, so the first pass reads the
            // right operand.
            byte state = 72;
            while (true)
            {
                switch (state % 3u)
                {
                    case 0:
                        break;
                    case 1:
                        goto compute;
                    case 2:
                        goto finish;
                }
                rightValue = right.ToUInt64();
                state = (byte)(state % ~(ushort)(state / (uint)~(state & 613594241)));
                state = (byte)(1 ^ (state << (state >>> state ^ -1715936997 + state)) / ~(state / 1158615729 / -1));
                continue;
            // The calculator is created just before MultiplyUnsigned, so each pass through compute
            // starts from a new WideProduct.
            compute:
                state = (byte)(13772501u > state / 3101038277u ? 0 : -1);
                calculator = new WideProduct();
                calculator.MultiplyUnsigned(leftValue, rightValue);
                state = (byte)((-state));
                state += 182;
            }
        finish:
            state = (byte)(2 + -state % 1183993268 * 1402299671 % state);
            // A nonzero High picks the first expression, built from the byte state left by finish.
            return new OverflowCheckedValue(new Int64Value((long)calculator.Low), calculator.High != 0ul ? ~((1840796722 & -state) << 15) ^ 1433004703 : (int)((uint)(state & state) / (uint)~state) / 1731680043);
        }
        public static StackValue MultiplyChecked10(StackValue left, StackValue right)
        {
            sbyte seed;
            WideProduct calculator;
            long rightValue;
            long leftValue = left.ToInt64();
            rightValue = right.ToInt64();
            // 111 / -23933 truncates to 0, and 0 stays 0 on any repeat, so seed is 0 once the loop
            // exits.
            seed = 111;
            do
            {
                calculator = new WideProduct();
                calculator.MultiplySigned(leftValue, rightValue);
                seed = (sbyte)(seed / -23933);
            }
            while (-303157215 << (seed >> seed) < ((int)((uint)(seed) / (uint)(~(seed))) ^ seed | -709525111) >>> seed);
            // With seed 0 the threshold works out to 0 and the two values to -1 and 0, so High is
            // compared with -1 when Low is negative and with 0 otherwise. A mismatch yields
            // -14685274 and a match yields 0.
            return new OverflowCheckedValue(new Int64Value((long)calculator.Low), ((long)calculator.High != (((long)calculator.Low < ((int)((uint)((uint)(seed >>> 9) % 1485325227u % (uint)((((int)((uint)(seed) / 2158068878u) | seed << seed) + -349548129)))))) ? (long)((seed >> (int)(809525965u % (uint)(~(seed)))) - 1) : ((long)((byte)(-4751 % ~(-1096302402 % ~(seed))))))) ? (sbyte)((-6 ^ 1702951688 / ~seed) % ~seed) ^ -14685274 : ((-1229511659 + seed + 1229511659)));
        }
        /// <summary>
        /// Keeps the low 32 bits: 4294967297 becomes 1 and 2147483648 becomes -2147483648.
        /// </summary>
        public override int ToInt32()
        {
            return (int)this.number;
        }

        /// <summary>
        /// A new instance with the same number, so a later Assign on the copy leaves this value
        /// unchanged.
        /// </summary>
        public override StackValue Copy()
        {
            return new Int64Value(this.number);
        }

        public override bool ToBoolean()
        {
            ushort mask = 1;
            // (-33648920 ^ 1) is -33648919, and adding 33648919 gives 0, so any nonzero number,
            // negative ones included through the ulong cast, is true.
            return (ulong)this.number > (ulong)((((-33648920 ^ mask) - -33648919)));
        }
        /// <summary>
        /// Both operands are read as ulong: -2 becomes 18446744073709551614, / 2 gives
        /// 9223372036854775807, stored as long.MaxValue. A zero divisor throws
        /// DivideByZeroException.
        /// </summary>
        public static StackValue DivideUnsigned2(StackValue left, StackValue right)
        {
            ulong rightValue, leftValue;
            leftValue = left.ToUInt64();
            rightValue = right.ToUInt64();
            return new Int64Value((long)(leftValue / rightValue));
        }
        /// <summary>
        /// Exact only up to 2^24 in magnitude: 16777217 becomes 16777216.
        /// </summary>
        public override float ToSingle()
        {
            return (float)this.number;
        }
        /// <summary>
        /// Another StackValue is read through its signed accessor. Anything else goes through
        /// Convert.ToInt64, which returns 0 for null, parses strings, rounds floating values to
        /// even, and throws OverflowException or FormatException on values it cannot convert.
        /// </summary>
        public override void Assign(object value)
        {
            StackValue other = value as StackValue;
            if (other != null)
            {
                this.number = other.ToInt64();
                return;
            }
            this.number = System.Convert.ToInt64(value);
        }
        public static StackValue MultiplyCheckedUnsigned2(StackValue left, StackValue right)
        {
            ulong leftValue = default, rightValue = default;
            WideProduct calculator = default;
            uint state = 1133049331u;
            state = 3143147855u ^ (state + state | 4294967129u);
            while (true)
            {
                // Four targets: case 0 reads left, case 1 reads right, case 2 creates the
                // calculator and case 3 leaves through finish.
                switch (state % 4u)
                {
                    case 0:
                        break;
                    case 1:
                        goto loadRight;
                    case 2:
                        goto create;
                    case 3:
                        goto finish;
                }
                state = (uint)(7 % (int)(state - ~state ^ 356432669u & state) + 1133049324);
                // The left read sits in a do-while that repeats the read while the new state is 0,
                // so the following steps never see a zero state from here.
                do
                {
                    leftValue = left.ToUInt64();
                    state = ((ushort)((int)state >> (int)state) ^ state) + (uint)((int)(state * state) >> 2);
                }
                while (state == 0u);
                state = 3034593605u ^ (state * 822400808u & (uint)((int)~state / (int)(3308756741u + state)) | (uint)(sbyte)state);
                continue;
            loadRight:
                state = (uint)((int)~state % (int)~(state / 3114691862u) / 784026261 + 1604828844);
                rightValue = right.ToUInt64();
                // Shifts state left by one only when it is below 2628663953, otherwise by zero.
                state <<= (ushort)(((state < 2628663953u) ? 1 : 0));
                if ((uint)(-(310473912u / state < 906052267u ? 1 : 0) / (int)(state >> (((int)state < (int)state ? 1 : 0) << (int)state))) < (uint)(0 >>> (int)state >>> (int)state))
                {
                    // A true test leaves the loop straight to compute, skipping finish, with the
                    // operands and calculator as they stand.
                    goto compute;
                }
                state = (uint)(87996138 ^ (int)((uint)(state - 799287742u > state ? 1 : 0) + 202329893u) >> -(976656926 - (int)(state / state)));
                continue;
            create:
                state = 3209654599u + state % (state >> (int)state);
                calculator = new WideProduct();
                state = ~(4294944027u | state);
                state = ~state - 3571874136u;
            }
        // Finish falls through into compute, so the case-3 exit always runs MultiplyUnsigned
        // before returning.
        finish:
            state = (uint)(676 + ((int)state < 188249498 ? 1 : 0) * -1801765993 % ~(0 << (-1037022843 >>> (int)state)));
        compute:
            calculator.MultiplyUnsigned(leftValue, rightValue);
            // A nonzero High selects the first expression and zero High selects the second, both
            // built from the final state.
            return new OverflowCheckedValue(new Int64Value((long)calculator.Low), calculator.High != 0ul ? ~((int)(state / 649520294u) | (-969048040 | (int)state / 784050585)) - 1631044027 : (int)(1144282837u * state) / (int)(state % 3004806798u) - 652491);
        }
        public override long ToInt64()
        {
            return (long)this.number;
        }
        /// <summary>
        /// Signed overflow-checked variant. The loop body loads both operands and creates the
        /// calculator before MultiplySigned runs.
        /// </summary>
        public static StackValue MultiplyChecked8(StackValue left, StackValue right)
        {
            uint state;
            long rightValue, leftValue;
            WideProduct calculator;
            // The body sets state to the same constant each time, so every pass of the test sees
            // identical inputs; the operands are reread and the calculator rebuilt on each pass.
            do
            {
                leftValue = left.ToInt64();
                rightValue = right.ToInt64();
                state = 3703814218u;
                calculator = new WideProduct();
            }
            while (state >> (int)((uint)(456236568) >> ((-247695308 > (int)state) ? 1 : 0)) == 0u);
            // MultiplySigned runs once, after the loop, on the last calculator created.
            calculator.MultiplySigned(leftValue, rightValue);
            // The chosen status is cast to int after the signed High-versus-threshold comparison,
            // using the fixed state.
            return new OverflowCheckedValue(new Int64Value((long)calculator.Low), (int)((long)calculator.High != ((long)calculator.Low < (int)(~(0u / state) >> (int)state ^ 4194303u) ? (long)(873271556 / (int)((state | state) % state + (state << 24)) - 1) : (long)(-1887969050 + (1887969050 >> -2088444272 * (int)state))) ? (uint)(1678288013 ^ ((int)state % (int)state << (-459927668 < (int)state ? 1 : 0) - 1301392292 / (int)state) - (int)((uint)(1041197834u > state ? 1 : 0) & state >> (int)state) % -1634047827) : 1828171767u + ((940294445u ^ (1980242465u ^ state)) << (int)state) ^ 1854195703u));
        }
        /// <summary>
        /// Keeps the low 16 bits as a UTF-16 code unit: 65 and 65601 both become 'A'.
        /// </summary>
        public override char ToChar()
        {
            return (char)this.number;
        }
        public static StackValue MultiplyChecked4(StackValue left, StackValue right)
        {
            sbyte seed = default;
            WideProduct calculator = default;
            long leftValue = default, rightValue = default;
            byte mix = default;
            ushort state = 55843;
            state = (ushort)(((short)state * 1329075373 - -2120690830));
            while (true)
            {
                // Five targets: case 0 reads left, case 1 reads right, case 2 adjusts state and
                // then creates the calculator, case 3 multiplies and case 4 leaves through finish.
                switch (state % 5u)
                {
                    case 0:
                        break;
                    case 1:
                        goto loadRight;
                    case 2:
                        goto adjust;
                    case 3:
                        goto compute;
                    case 4:
                        goto finish;
                }
                state = (ushort)(-573521910 + (573589548 ^ state));
                leftValue = left.ToInt64();
                if (state << 24 <= (int)(((uint)(state - 161058723) % (4204773310u % (uint)(state % -576247258) ^ state))))
                {
                    // The create step can be entered here, right after the left read, as well as
                    // through case 2.
                    goto create;
                }
                state = (ushort)(49624 ^ (byte)(state + ((((state > state) ? 1 : 0)) | state)));
                continue;
            loadRight:
                state = (ushort)(((int)(state / 562802607u) >> (-1447106658 >>> state)) - -55843);
                rightValue = right.ToInt64();
                seed = (sbyte)(463063715 >>> state % (state & state));
                if ((seed & 1) <= (state ^ 0) / ~((uint)seed % state * state == 2978055692u ? 1 : 0))
                {
                    // A true test returns straight away, skipping finish and any further multiply.
                    goto complete;
                }
                state = (ushort)(56766u ^ (uint)((-1879019970 >>> state) + (int)(state % 4187851031u | 824816292u)) / 53462299u);
                continue;
            adjust:
                state = (ushort)(((-1482248562 & state) + 19865));
            // adjust falls into create, so case 2 updates state and then builds the calculator.
            // mix is derived from seed here and read again in compute and in the status.
            create:
                calculator = new WideProduct();
                mix = (byte)((-334814919 + (-1917098865 << seed)) / (seed & 100665344));
                continue;
            compute:
                calculator.MultiplySigned(leftValue, rightValue);
                seed = (sbyte)(seed + 1400955949);
                state = (ushort)(~(-(221529146 << mix) - -1565173109) - -1279041055);
            }
        // Finish falls into complete, so mix, seed and state all reach the status expression as
        // last set.
        finish:
            state = (ushort)(mix / (state ^ 1344890880) - -55843);
        complete:
            return new OverflowCheckedValue(new Int64Value((long)calculator.Low), (long)calculator.High != ((long)calculator.Low < 522116754 + ((state | state) * 1 | (seed - state == state ? 1 : 0)) * (-978173674 / ~mix) ? (long)(mix & -(int)(2929052839u | state % 522474890u) ^ -9) : (long)(((int)((uint)~state / (uint)~(1117476251 % mix / mix)) | mix % (~seed | -1908653440)) - 14)) ? (int)((uint)((state > 2418654990u ? 1 : 0) ^ (-2070731239 ^ state - seed)) / (uint)(-245825724 * (1085712185 | state))) ^ -1742204541 : state >> 25);
        }
        /// <summary>
        /// Keeps the low 8 bits as signed: 200 becomes -56.
        /// </summary>
        public override sbyte ToSByte()
        {
            return (sbyte)this.number;
        }
        /// <summary>
        /// Keeps the low 16 bits as signed: 40000 becomes -25536.
        /// </summary>
        public override short ToInt16()
        {
            return (short)this.number;
        }
    }
}
