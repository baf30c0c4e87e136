public partial class CodeInterpreter {
    /// <summary>
    /// Works as a loop over `step`: each case does one piece of work, then either jumps to a named
    /// case or goes back to case 1, which picks the next case from `state % 11`. The data work here
    /// is popping entries, complementing pairs, reading a 16-bit slot index, storing to and loading
    /// from that slot, copying an entry, dropping an entry and pushing an OR result. Every path
    /// runs until case 17, the only `return`.
    /// </summary>
    private void esg() {
        short value = default;
        CodeInterpreter.Operand operand = default, result = default, top = default, saved = default;
        uint first = 0u, second = 0u, state = 0u;
        int step = 0;
        while (true) {
            switch (step) {
            case 0:
                // The top entry is popped first, so `top` is the right-hand operand and the next
                // `Pop()` call yields the entry beneath it.
                top = this.stack.Pop();
                // `first` holds the complement of the lower entry and `second` the complement of
                // `top`. By De Morgan, `first | second` in case 2 equals `~(lower & top)`. For
                // example, lower = 0xF0 and top = 0x3C give `lower & top` = 0x30, so the OR of the
                // complements is 0xFFFFFFCF.
                first = ~this.stack.Pop().AsUInt32();
                second = ~top.AsUInt32();
                state = 46662258u;
                // `state ^ state` is zero, so the shift amount is zero and the outer shift leaves
                // `state` unchanged. The only effect of this line is to keep the low 16 bits of
                // `state`, sign-extended back to 32 bits through the `short` cast.
                state = (uint)(short)(state >> ((int)(state ^ state) << (int)state));
                if ((389811765u | state) == 0u) {
                    step = 7;
                    continue;
                }
                state = 236202428u ^ ((uint)((int)state >> 30) & state) + (uint)((int)state / (int)~(state << 28));
                step = 1;
                continue;
            case 1:
                // This is the dispatcher for the whole loop. Remainders 1 to 10 map to the listed
                // cases. A remainder of 0 falls through, recomputes `state` and continues at case
                // 2.
                switch (state % 11u) {
                case 1:
                    step = 3;
                    continue;
                case 2:
                    step = 4;
                    continue;
                case 3:
                    step = 6;
                    continue;
                case 4:
                    step = 8;
                    continue;
                case 5:
                    step = 9;
                    continue;
                case 6:
                    step = 10;
                    continue;
                case 7:
                    step = 11;
                    continue;
                case 8:
                    step = 13;
                    continue;
                case 9:
                    step = 15;
                    continue;
                case 10:
                    step = 17;
                    continue;
                }
                state = (uint)((int)(state ^ 839320347u) % ((int)(state + state) % -1088651601 % 1309302277) + -63078725);
                step = 2;
                continue;
            case 2:
                // The NAND of the two popped values is wrapped but not pushed. It stays in
                // `result`, where case 5 can hand it to `SetLocal` through `operand`, or case 14
                // can use it as the right-hand value of a second NAND.
                result = new CodeInterpreter.Int32Operand((int)(first | second));
                // This branch and the recomputations after it depend only on `state` and
                // constants, never on the popped values. They choose whether the loop restarts at
                // case 0, which pops two more entries, or returns to the dispatcher.
                if ((uint)((int)state % (int)(state ^ 2911227281u)) < (uint)((int)state - (short)(807922871u / state) >> ~(ushort)state)) {
                    step = 0;
                    continue;
                }
                state = (uint)(-(int)(state * 1887574292u + 2986148463u) - 1725781029);
                step = 1;
                continue;
            case 3:
                // This recomputes `state` before the index read. The value it produces steers the
                // branches that follow in this case.
                state = 4026532466u ^ 800513831u * (2469802793u << (int)(1720083241u % (state >> 7)));
                // The 16-bit immediate read here becomes the slot index for `SetLocal` and `GetLocal`.
                // It must be read before case 7 or case 10 use `value`.
                value = reader.ReadInt16H();
                state = (uint)(-(int)state) - state * state;
                // The three tests that follow send control to case 2, case 14 or case 16. Each
                // test is decided from `state` alone, after `value` has been read.
                if (-2017988050 / -((int)~state >> 10) == (-868965337 == ((-(int)state & (int)state) == -508757086 ? 1 : 0) ? 1 : 0)) {
                    step = 2;
                    continue;
                }
                if (state << (int)state >> 26 == 0u) {
                    step = 14;
                    continue;
                }
                state = state * 2997011462u + ((3400745005u ^ state) - 697278756u) >> 14;
                if (((int)state & -1516056057 % (int)(state * 3434564370u)) << ((-58073042 & (int)(1823611534u % state)) >> (int)state) == 0) {
                    step = 16;
                    continue;
                }
                state = (uint)((uint)~(-643942393 > (int)state ? 1 : 0) < (state ^ 3809407536u) / 187228591u ? 1 : 0) / (uint)((int)((3064902069u ^ state) / state) % 186) - 2295610858u;
                step = 1;
                continue;
            case 4:
                state = (uint)(-1999205416 ^ (int)~state % (1191499439 >> (int)state ^ (int)state));
                step = 5;
                continue;
            case 5:
                // `SetLocal` in case 7 stores whatever `operand` holds at that point. Case 5 sets
                // it to the latest `result`, which is either the NAND entry from case 2 or the
                // copy made in case 12. Case 10 sets it to a loaded slot entry.
                operand = result;
                state |= 1238172540u;
                if (-911385591 >> ((int)state & 1158791472) == (int)state) {
                    step = 5;
                    continue;
                }
                state = (uint)(55788496 ^ (-(int)(3473264181u % state >> 27) | (int)state / (-1157415539 >> (int)state << (int)state)));
                step = 1;
                continue;
            case 6:
                state = (uint)(-(2079459538 * (-704026585 * (-753060681 / (int)state))) + 615923555);
                step = 7;
                continue;
            case 7:
                // This stores into the slot numbered `value`, so case 3 or case 9 must have read
                // an index first. Otherwise `value` is still its initial `default` of 0.
                this.stack.SetLocal(value, operand);
                state = (uint)((4038180775u & state) - 202088960u > state ? 1 : 0);
                state = ((uint)(847062131u < (1956132021u & state * 2030637580u) ? 1 : 0) | state - (uint)(state < 4155427101u ? 1 : 0) << (int)state) - 2332014409u;
                step = 1;
                continue;
            case 8:
                // This updates `state` before the pop. The test just after it uses the updated
                // value to decide the next case.
                state = 2267339542u * state + 2150501980u;
                // The popped entry is discarded. This case only shortens the stack by one.
                this.stack.Pop();
                if ((1603910925u ^ state) == 0u) {
                    step = 7;
                    continue;
                }
                state = 3035052445u ^ (uint)(-1246594046 / (int)~state + -1358675298 | 1754009405) % (uint)~((int)(state * 2828317069u & state) | 818340662 * ((int)state >> 3));
                step = 1;
                continue;
            case 9:
                state = 1295764397u ^ 54669u + state;
                // This is a second 16-bit read. It overwrites the index from case 3, so any later
                // `SetLocal` or `GetLocal` uses this newer operand, and the instruction stream
                // advances by another immediate.
                value = reader.ReadInt16H();
                state = (uint)(1713876492u > state ? 1 : 0) - 2024957197u;
                step = 1;
                continue;
            case 10:
                // This loads the entry at index `value`. Case 12 then derives `result` from it
                // through `Copy()`.
                operand = this.stack.GetLocal(value);
                state = (uint)(-((int)state >> 30));
                // `state << ... / (int)state` is computed first and then used as the divisor. The
                // `state` this produces drives the dispatcher's next choice after the slot load.
                state /= state << (int)(2133224853u * state) / (int)state;
                state = (uint)(((int)state / -2087813082 >>> (int)state) - -1253541120);
                step = 1;
                continue;
            case 11:
                state = 48408u << (1564335747 | ~(int)state);
                step = 12;
                continue;
            case 12:
                // `result` receives `operand.Copy()` rather than `operand` itself, so `SetLocal`
                // or the NAND in case 14 works on the object `Copy` returns, not on the slot's own
                // entry.
                result = operand.Copy();
                state = (uint)(((int)(state % ~state) > (int)(state / ~state) ? 1 : 0) ^ (int)state / -2119586410);
                if ((int)(1497038507u - state) % 29 * 1571535781 == 0) {
                    step = 5;
                    continue;
                }
                state = (uint)((int)state / (int)~state ^ (int)state / 396266936 & -118977087) / 1613411231u;
                state = (state << ((int)state >>> (int)state / -1718423258)) - 247893972u;
                step = 1;
                continue;
            case 13:
                state = (uint)(1823003179 > (int)(state - state) ? 1 : 0) / ((state | 539274148u) ^ 3297360038u);
                step = 14;
                continue;
            case 14:
                // `saved` keeps the current `result` as the right-hand value. Only one further
                // entry is popped here, so this NAND combines a stack entry with the copied or
                // computed `result`, not two stack entries.
                saved = result;
                // As in case 0, both values are complemented, so the OR pushed in case 16 is the
                // NAND of the popped value and `saved`.
                first = ~this.stack.Pop().AsUInt32();
                second = ~saved.AsUInt32();
                state = (uint)(966293122 / ~((int)(state & state) % -2128593646) / (int)(33652736u & 2299599132u + state));
                if ((int)((uint)(-(int)state) % (state % 3812157448u - 773597618u << 30)) == 121 >>> (int)state % 1094498951 << 6) {
                    step = 12;
                    continue;
                }
                state = (4053746358u | state) % state ^ 3324652948u;
                step = 1;
                continue;
            case 15:
                state -= 3324667546u;
                step = 16;
                continue;
            case 16:
                // This pushes `first | second`, which is the NAND of whichever pair case 0 or case
                // 14 last complemented. If neither case has run, both fields are still 0, so the
                // OR of their initial values is 0.
                this.stack.Push(new CodeInterpreter.Int32Operand((int)(first | second)));
                if ((state & state) / (uint)(37359542 >>> ((int)state & -1774300879)) / (1361906328u * state) != 0u) {
                    step = 12;
                    continue;
                }
                state = (state + state) % (uint)(1199491 << (int)(state / 3418011819u)) - 1002645980u + 1314316047u;
                step = 1;
                continue;
            case 17:
                // This is the method's only exit. The `state` assigned just before it is not read
                // again.
                state = (uint)((state << 18 < 201861122u ? 1 : 0) % ~((int)state % (int)state >>> 23) / -1 - 14744);
                return;
            }
        }
    }

    /// <summary>
    /// This method pops two entries, compares their 32-bit values as unsigned numbers and pushes
    /// the resulting `flag` as an `Int32Operand`. `state` steers the path through the cases, and it
    /// also feeds into the value that `flag` receives.
    /// </summary>
    private void CompareUInt32() {
        uint mask = 0u, left = 0u, right = 0u;
        int flag = 0;
        ushort state = 0;
        // The top entry is popped before the loop, so `entry` becomes the right-hand value
        // `right`. The entry beneath it becomes `left` in case 0.
        CodeInterpreter.Operand entry = this.stack.Pop();
        int step = 0;
        while (true) {
            switch (step) {
            case 0:
                left = this.stack.Pop().AsUInt32();
                right = entry.AsUInt32();
                // `flag` starts at 0. Only case 2 and the less-than branch of case 3 assign it, so
                // when `left` is greater than `right` the pushed flag stays 0.
                flag = 0;
                state = 16816;
                if (1159647418 * state == 0) {
                    step = 2;
                    continue;
                }
                state = (ushort)(13827u + (uint)state % (uint)state);
                step = 1;
                continue;
            case 1:
                // The dispatcher uses `state % 3`. Remainder 1 goes to case 3 and remainder 2 goes
                // to case 5. Remainder 0 recomputes `state` and then branches on equality.
                switch (state % 3u) {
                case 1:
                    step = 3;
                    continue;
                case 2:
                    step = 5;
                    continue;
                }
                state = (ushort)((-1314374133 >>> state) / 1612332684 * state - -state - -2989);
                // When the values differ, the loop goes back to the dispatcher with the recomputed
                // `state`. When they are equal, control goes to case 2, which sets the equality
                // flag.
                if (left != right) {
                    step = 1;
                    continue;
                }
                step = 2;
                continue;
            case 2:
                // For any nonzero `state`, `state / state` is 1. The rest of the expression
                // reduces `state` to a small value, which the next line turns into `flag`.
                state = (ushort)((uint)((int)((uint)state / (uint)state | state) / state) % 2526918165u);
                // The equality flag is derived from `state`, not fixed to a literal. It therefore
                // depends on the `state` value at this point in the path.
                flag = state / ~(-93726024 == (byte)state ? 1 : 0) + -625303147;
                step = 4;
                continue;
            case 3:
                state ^= 16817;
                // The comparison is unsigned because both fields are `uint`. For example, `left` =
                // 1 and `right` = 0xFFFFFFFF (−1 as a signed number) counts as less, even though 1
                // > −1 when signed.
                if (left < right) {
                    // The less-than flag is also derived from `state`, after the XOR just above.
                    // If `left` is not below `right`, `flag` keeps its current value.
                    flag = state - 1816719960;
                }
                step = 4;
                continue;
            case 4:
                // Within `332569330u << state % state`, the remainder `state % state` is 0 for
                // nonzero `state`, so the shift is by 0. `mask` feeds only the `state` update in
                // case 5, not `flag`.
                mask = (uint)(-(int)(332569330u << state % state));
                if ((1124942135 - ~state) * (int)(~(state / 3349837604u) % 1359787455u) == 0) {
                    step = 0;
                    continue;
                }
                state = (ushort)(-1288807110 / (int)(4294967229u / state << 11) + 29301);
                step = 1;
                continue;
            case 5:
                state = (ushort)(((mask & (uint)(mask == 2894849338u ? 1 : 0)) < mask >> (int)mask ? 1 : 0) / 1828680654 - -1);
                // This is the only push, and it comes straight before the method's only `return`.
                // Exactly one entry is added after two were removed.
                this.stack.Push(new CodeInterpreter.Int32Operand(flag));
                return;
            }
        }
    }

    /// <summary>
    /// This method reads a 32-bit immediate, pops one stack entry and pushes the NAND of the two,
    /// built as the OR of their complements. `state` is a 16-bit selector that chooses the order of
    /// the read, wrap, pop and push steps.
    /// </summary>
    private void NandInt32Immediate() {
        int value = 0;
        uint left = 0u, right = 0u;
        sbyte small = 0;
        CodeInterpreter.Operand item = default, pending = default;
        ushort state = 21252;
        int step = 0;
        // This may start the loop at case 3 instead of case 0. The test depends only on the
        // initial `state` of 21252.
        if (468462002 * (state + -1816613195) >> -(state + state) == 0) {
            step = 3;
        }
        while (true) {
            switch (step) {
            case 0:
                // The remainder of `state` by 3 picks case 5 (combine) or case 6 (push). Remainder
                // 0 goes to case 1, which reads the immediate.
                switch (state % 3u) {
                case 1:
                    step = 5;
                    continue;
                case 2:
                    step = 6;
                    continue;
                }
                step = 1;
                continue;
            case 1:
                // `ReadInt32E` advances the instruction stream by one 32-bit immediate. If this
                // case runs again, a further immediate is consumed and `value` is replaced.
                value = reader.ReadInt32E();
                if ((state >> 28) / 49483 != 0) {
                    step = 4;
                    continue;
                }
                // `small` is a signed byte taken from `state` and a constant. It only enters the
                // `state` arithmetic and the branch tests, never the pushed value.
                small = (sbyte)(state + -855988741);
                if ((uint)(990460457 % ~(state == small ? 1 : 0)) >= (uint)(321582983 + (596758284 ^ ((uint)(-1103834621 + small) > (uint)small ? 1 : 0)))) {
                    step = 4;
                    continue;
                }
                step = 2;
                continue;
            case 2:
                // The immediate is wrapped so it can be read back through `AsUInt32` in case 5,
                // the same way stack entries are read.
                item = new CodeInterpreter.Int32Operand(value);
                step = 3;
                continue;
            case 3:
                state = (ushort)(-state);
                if ((int)(3224549397u / state) == -22579209 - state) {
                    step = 2;
                    continue;
                }
                step = 4;
                continue;
            case 4:
                state = (ushort)((uint)~(small * -1676214226) % (uint)(state | (ushort)(small + -1985371770)));
                if ((ushort)(-1642152447 >>> small | 1940531900) == 0) {
                    step = 3;
                    continue;
                }
                state = (ushort)(556 + small / 363792392);
                step = 0;
                continue;
            case 5:
                state = (ushort)(19672 + small * 10157);
                pending = item;
                // `left` is the complement of the popped entry and `right` the complement of the
                // immediate. `item` must already be set by case 2; otherwise `pending` is
                // `default`.
                left = ~this.stack.Pop().AsUInt32();
                right = ~pending.AsUInt32();
                state = (ushort)((uint)(-811813925 % (small ^ ((uint)small < state ? 1 : 0))) % (uint)small);
                if (-1305884377 * small == 0) {
                    step = 1;
                    continue;
                }
                state = (ushort)(636017664 + ((-636015217 ^ small) << state ^ small));
                step = 0;
                continue;
            case 6:
                state = (byte)(-(state >> state));
                // This pushes `~(stack & immediate)`. For example, a stack value of 0x0F and an
                // immediate of 0xFF give 0x0F & 0xFF = 0x0F, so the pushed value is 0xFFFFFFF0.
                this.stack.Push(new CodeInterpreter.Int32Operand((int)(left | right)));
                return;
            }
        }
    }

    /// <summary>
    /// This method can pop two entries and push their sum, read a 16-bit slot index, load and copy
    /// that slot, then NAND the copy with popped entries and push the result. An 8-bit signed
    /// `state` picks which of these steps run and in what order, and case 8 ends the method after
    /// its push.
    /// </summary>
    private void CE8DCC02() {
        uint left = 0u, right = 0u;
        short index = 0;
        CodeInterpreter.Operand result = default, top = default, holder = default, pending = default;
        sbyte state = -54;
        // The initial `sbyte` state is computed once here. Its remainder in the dispatcher decides
        // the first case entered.
        state = (sbyte)(state - -83513949 - (int)((uint)state / (uint)state << (state == (state ^ state) ? 1 : 0)) ^ 83513898);
        int step = 0;
        while (true) {
            switch (step) {
            case 0:
                // Casting the `sbyte` to `uint` sign-extends negative values. For example, −1
                // becomes 0xFFFFFFFF, whose remainder by 6 is 3, which leads to case 4.
                switch ((uint)state % 6u) {
                case 1:
                    step = 1;
                    continue;
                case 2:
                    step = 2;
                    continue;
                case 3:
                    step = 4;
                    continue;
                case 4:
                    step = 6;
                    continue;
                case 5:
                    step = 7;
                    continue;
                }
                state = (sbyte)((sbyte)(state + (50374824 >> state)) - 76);
                // The top entry becomes `right` and the one beneath it becomes `left`. This
                // matters only for the NAND in case 8. The sum in case 1 is the same in either
                // order.
                top = this.stack.Pop();
                left = this.stack.Pop().AsUInt32();
                right = top.AsUInt32();
                state = (sbyte)(-(state - state));
                if ((uint)state % (uint)(268441752 - ((state & -1165900099) << 8)) != 0u) {
                    step = 5;
                    continue;
                }
                state = (sbyte)((1505465262 ^ ((uint)state > (uint)state ? 1 : 0)) - 1505465249);
                step = 0;
                continue;
            case 1:
                state = (sbyte)(-1 ^ (state ^ state & state << 23 | -1));
                // The addition is done on `uint` values and wraps on overflow. For example,
                // 0xFFFFFFFF + 2 gives 1, which is then stored as the `int` 1.
                this.stack.Push(new CodeInterpreter.Int32Operand((int)(left + right)));
                state = (sbyte)(925466521 + state);
                state = (sbyte)(57 + (state >> (state | (state | state))));
                step = 0;
                continue;
            case 2:
                state = (sbyte)((state >> state / 1523508037) + -159);
                step = 3;
                continue;
            case 3:
                // `index` has to be read before case 4 loads a slot with it. A later pass through
                // case 3 reads another 16-bit immediate and replaces it.
                index = reader.ReadInt16E();
                state *= 7;
                if (state + -32355 == 0) {
                    step = 5;
                    continue;
                }
                state = (sbyte)(((int)((uint)(-state + 36542) % (uint)(state / 372033300 ^ state)) >> state) - -3);
                step = 0;
                continue;
            case 4:
                state += 44;
                // The entry in slot `index` is copied into `result`. Case 6 then uses `result` as
                // the right-hand value of the NAND.
                holder = this.stack.GetLocal(index);
                result = holder.Copy();
                step = 5;
                continue;
            case 5:
                if ((int)(24580u / (uint)(1890809091 << state)) % (((int)((uint)state % 1065679034u) < (int)(673043771u / (uint)state) ? 1 : 0) ^ state >> (int)(2526704013u % (uint)state)) != 0) {
                    step = 3;
                    continue;
                }
                state = (sbyte)(state * 461560713);
                if (((state > state ? 1 : 0) / (state * state) & state & state % (state / 1)) != 0) {
                    step = 8;
                    continue;
                }
                state = (sbyte)((int)((uint)state % (uint)state ^ (uint)state % (uint)state) - state - -55);
                step = 0;
                continue;
            case 6:
                state = (sbyte)(4294945791u + (ushort)(1411941032 >> state) % ~(1259723532u / (uint)(1015299083 << (int)((uint)state / (uint)state))));
                // Each pass of this loop pops another entry, so the number of passes, which
                // `state` controls, decides how many entries leave the stack. Only the last popped
                // entry and `result` remain in `left` and `right`.
                do {
                    pending = result;
                    left = ~this.stack.Pop().AsUInt32();
                    right = ~pending.AsUInt32();
                    state = (sbyte)(byte)(4004168615u / (uint)state + 0u);
                } while ((int)((uint)((1326760711 / state == -2138701414 ? 1 : 0) < state / 126189060 ? 1 : 0) * (3769873677u % (uint)state)) > (ushort)(-state));
                state = (sbyte)(72u % (uint)(238850980 / (state % -1995309675) >> 31) - 49u);
                step = 0;
                continue;
            case 7:
                state = (sbyte)((-342373577 >>> (-(-617447798 >>> state) ^ state)) + -121);
                step = 8;
                continue;
            case 8:
                // This pushes `left | right`, which after case 6 is `~(popped & copied slot)`. The
                // method returns straight after, so there is exactly one push on this path.
                this.stack.Push(new CodeInterpreter.Int32Operand((int)(left | right)));
                return;
            }
        }
    }

    /// <summary>
    /// This handler reads a count and a code from the instruction stream. It builds entries with
    /// `ReferenceOperand(ResolveToken(count))`, may store one into a slot, and pushes either a `ByteOperand` built from the
    /// code or a new `ReferenceOperand` entry.
    /// </summary>
    private void esi() {
        int count = 0;
        byte low = 0;
        int value = 0;
        short index = 0;
        ushort mix = 0;
        byte code = 0;
        CodeInterpreter.Operand item = default;
        // `state` is set from two constants before the loop. Its remainder by 6 picks the first
        // case.
        uint state = 2531658983u;
        state = 4192037443u ^ (1283210197u | state);
        int step = 0;
        while (true) {
            switch (step) {
            case 0:
                switch (state % 6u) {
                case 1:
                    step = 3;
                    continue;
                case 2:
                    step = 4;
                    continue;
                case 3:
                    step = 5;
                    continue;
                case 4:
                    step = 6;
                    continue;
                case 5:
                    step = 9;
                    continue;
                }
                state = (uint)((short)((sbyte)state | -89203908) - 1763308245);
                step = 1;
                continue;
            case 1:
                // `count` is taken from the instruction stream and passed to `ResolveToken` to build the
                // `ReferenceOperand` entry.
                count = reader.ReadInt32D();
                // `value` comes from `state` and constants, not from the instruction stream. It
                // only steers `mix` and the branch tests.
                value = ~(1008063028 - (806350271 >>> (int)state));
                step = 2;
                continue;
            case 2:
                // `mix` is a 16-bit value derived from `value` and `state`. The two tests below
                // use it to jump to case 8 or case 7, and otherwise return to the dispatcher.
                mix = (ushort)(-770664074 & value * (int)(state * 4052098994u | 210575748u));
                if (18876u % (uint)~(mix + (-1917509750 + value)) == 0u) {
                    step = 8;
                    continue;
                }
                if ((842460125 * ((mix ^ 531367976) >> 20) ^ 1286053521 & value >> 21) == 0) {
                    step = 7;
                    continue;
                }
                state = (uint)((-(int)(2799599914u * state) << (int)((uint)value / state)) - -138618213);
                step = 0;
                continue;
            case 3:
                state = (2773352447u & mix) - 1763312525u;
                while (true) {
                    // Each pass of this inner loop resolves `count` again and builds a fresh
                    // `ReferenceOperand`. The `continue` below repeats the resolution rather than
                    // reusing the earlier entry.
                    item = new CodeInterpreter.ReferenceOperand(ResolveToken(count));
                    low = (byte)(((uint)value < (uint)(1941280394u > state ? 1 : 0) ? 1 : 0) % mix);
                    if (682450208u + state >= 2818945832u % (uint)~low) {
                        if ((int)((uint)(value - (int)state) / ~(low / (uint)value / (uint)~low)) >> (mix & low) != 0) {
                            continue;
                        }
                        do {
                            // `index` is computed from `mix`, `low` and `state` only, not read
                            // from the instruction stream. When the outer test fails, this block
                            // is skipped and `index` keeps its previous value, which starts at 0.
                            index = (short)((mix | (int)((uint)(2243145646u / state > (uint)(low % ~low) ? 1 : 0) / 2274500377u)) + -4207);
                        } while (-567871196 * ~mix == (byte)(~mix % ~(mix & mix << 21)));
                    }
                    break;
                }
                low = (byte)(2995377087u & state);
                state = (uint)(mix % low) & state;
                state = (3307333400u >> ((1815880602 | value) >> (-1149229292 + low == low ? 1 : 0))) + 260962067u;
                step = 0;
                continue;
            case 4:
                state = 2004648294u ^ ~(2290323248u - mix);
                // This stores `item` into slot `index`, so case 3 must have built `item` first.
                // Otherwise the stored entry is `default`.
                this.stack.SetLocal(index, item);
                if ((uint)(-1911159914 ^ value) <= (uint)(low ^ 789967875)) {
                    step = 2;
                    continue;
                }
                state = (uint)((619461589 >> ~(302117002 & value)) - 1157375810);
                step = 0;
                continue;
            case 5:
                state = (uint)((low > 1362620850u ? 1 : 0) >> 5 | (int)state) / (951571645u % (uint)(289101619 + low));
                // The byte code read here feeds the `ByteOperand` pushed in case 7.
                code = reader.ReadByteF();
                state = (323211622u | (3946240821u | state)) / (uint)(short)(value | -1154208101);
                if ((uint)(~value * (mix < (uint)value ? 1 : 0)) < (uint)((mix | mix) - -500549088 >>> (int)(state % (uint)value / (uint)(mix == mix ? 1 : 0)) * ((1352638082 >>> value) - -192929239))) {
                    step = 1;
                    continue;
                }
                state = (uint)(1619166376 + ((int)(low | (uint)(1068601395 / value < mix - 1454994710 ? 1 : 0)) >> 1060538248 / (int)(2972272660u / (uint)(mix << (int)state))));
                step = 0;
                continue;
            case 6:
                state = (uint)(-147480 ^ ~(mix / (int)(3819766931u % mix) >>> (mix - value) % mix));
                step = 7;
                continue;
            case 7:
                // This pushes the byte from case 5. If case 5 has not run, `code` is still 0 and a
                // zero byte is pushed.
                this.stack.Push(new CodeInterpreter.ByteOperand(code));
                step = 8;
                continue;
            case 8:
                // A second count is read, so the `ReferenceOperand` built in case 9 uses the later operand, not
                // the first.
                count = reader.ReadInt32D();
                // Case 8 can return here directly. In that case the second `count` is read but no
                // `ReferenceOperand` is pushed for it, and only the earlier pushes and stores
                // remain.
                if (1027244469u % ~(650286182u / (uint)value) >= (uint)(-1255133162 * value)) {
                    return;
                }
                step = 0;
                continue;
            case 9:
                // This resolves the most recently read `count` and pushes the result. This is the
                // second way out of the method.
                this.stack.Push(new CodeInterpreter.ReferenceOperand(ResolveToken(count)));
                return;
            }
        }
    }

    private void AddByteImmediate() {
        byte code = 0;
        uint left = 0u, right = 0u;
        CodeInterpreter.Operand holder = default;
        bool reload = false;
        sbyte state = 76;
        // The whole handler sits inside this test on the initial `state` of 76. When the test
        // fails, the method reads nothing and leaves the stack unchanged.
        if ((ushort)(state << (33 & state)) < (uint)(1379372690 * state)) {
            state = (sbyte)(11u + 204522934u % (uint)(state * 1426460835 % state));
            int step = 0;
            while (true) {
                switch (step) {
                case 0:
                    // The remainder of the signed `state` by 5, after a `uint` cast, picks among
                    // reading the wrap, the pop, the push and the exit.
                    switch ((uint)state % 5u) {
                    case 1:
                        step = 2;
                        continue;
                    case 2:
                        step = 3;
                        continue;
                    case 3:
                        step = 4;
                        continue;
                    case 4:
                        step = 5;
                        continue;
                    }
                    state = (sbyte)(-state ^ -85);
                    step = 1;
                    continue;
                case 1:
                    // This reads one byte from the instruction stream. The self-jump below
                    // re-enters this case, and that re-entry reads another byte.
                    code = reader.ReadByteJ();
                    if (state - 1318828729 == 0) {
                        step = 1;
                        continue;
                    }
                    step = 0;
                    continue;
                case 2:
                    holder = new CodeInterpreter.ByteOperand(code);
                    reload = false;
                    // This loop exits early with `reload` set when `state` reaches zero. Control
                    // then goes back to case 1, which replaces `code` with a new byte before
                    // `holder` is used.
                    do {
                        if (state == 0) {
                            reload = true;
                            break;
                        }
                        state = (sbyte)(1912442489 % (int)(3725393452u / (uint)state - (uint)state / (uint)state));
                    } while ((int)(3544530407u / (uint)(-988815595 & state ^ 402901555)) * (state % (ushort)state / -2079842290) != 0);
                    if (reload) {
                        step = 1;
                        continue;
                    }
                    state = (sbyte)((byte)state * ((uint)(state % ~(state ^ state)) / 1821755552u) ^ 47u);
                    step = 0;
                    continue;
                case 3:
                    state = (sbyte)((1035272448 & state) - 50);
                    // `left` is the popped entry and `right` is the byte held in `holder`.
                    // `holder` must be set by case 2 first, or the read uses `default`.
                    left = this.stack.Pop().AsUInt32();
                    right = holder.AsUInt32();
                    // XOR with itself clears `state` to 0. The next line then rebuilds it from
                    // that zero and a constant, so the dispatcher's next choice does not depend on
                    // the earlier value.
                    state ^= state;
                    state = (sbyte)((-state & state >> state - state >> state * state) + 28);
                    step = 0;
                    continue;
                case 4:
                    state = (sbyte)(1698848835 + (state | -1698848851));
                    // The sum wraps as `uint`. For example, a stack value of 0xFFFFFFFF and a byte
                    // of 1 push 0.
                    this.stack.Push(new CodeInterpreter.Int32Operand((int)(left + right)));
                    if (-((uint)(state << state >> -1979199597 + state) > 1812754972u ? 1 : 0) != 0) {
                        step = 1;
                        continue;
                    }
                    state = (sbyte)(-33950 ^ state - 33970);
                    step = 0;
                    continue;
                case 5:
                    // This is the only exit of the loop. Every completed call ends here.
                    state = (sbyte)(-489672380 + (state ^ 489672336));
                    return;
                }
            }
        }
    }

    private void NorToLocal() {
        short index = 0;
        CodeInterpreter.Operand item = default;
        // Both pops happen before the loop, so every call removes two entries whatever path
        // `state` takes. Their complements are kept for the AND below.
        CodeInterpreter.Operand top = this.stack.Pop();
        uint left = ~this.stack.Pop().AsUInt32();
        uint right = ~top.AsUInt32();
        ushort state = 41942;
        // Dividing 41942 by itself gives 1. The next line then computes 1 − ~1 = 3 and 3 ^ 14650 =
        // 14649. The remainder of 14649 by 3 is 0, so the first dispatch takes the default branch
        // and builds `item`.
        state /= state;
        state = (ushort)(state - ~state ^ 14650);
        int step = 0;
        while (true) {
            switch (step) {
            case 0:
                switch (state % 3u) {
                case 1:
                    step = 2;
                    continue;
                case 2:
                    step = 3;
                    continue;
                }
                state = (ushort)((uint)((state * state | -1223743531) & 43847443) / 3636155310u - uint.MaxValue);
                // The AND of the complements is `~(left | right)`, the NOR of the two entries. For
                // example, 0x0F and 0xF0 give ~0xFF = 0xFFFFFF00.
                item = new CodeInterpreter.Int32Operand((int)(left & right));
                step = 1;
                continue;
            case 1:
                state = (ushort)((state < 839915282u ? 1 : 0) | ~state);
                // The slot index is derived from `state` alone. No immediate is read, so which
                // slot receives the NOR result is fixed by the `state` arithmetic.
                index = (short)((-1 * state >> (state & -state)) - (state + state) ^ -163843);
                if (!(-2145572732 << (int)(state % ~((uint)state % (uint)state)) > (int)(2205790169u % (uint)(sbyte)(state - -1517008838)))) {
                    step = 1;
                    continue;
                }
                state = (ushort)((state & -939031536) - -2196);
                step = 0;
                continue;
            case 2:
                state = (ushort)((state & 2065315756 >>> state) + 32735);
                // This stores the NOR entry into slot `index`. Nothing is pushed, so the call
                // shrinks the stack by two.
                this.stack.SetLocal(index, item);
                if (1 >>> state == state * 1796604186) {
                    step = 1;
                    continue;
                }
                state = (ushort)(-1177886867 / ~(state < -1199170036 ? 1 : 0) - 1177831764);
                step = 0;
                continue;
            case 3:
                state = (ushort)(1818977531 - (state / state + 638964000 >>> 20) ^ 1818991973);
                return;
            }
        }
    }

    /// <summary>
    /// This handler reads two 32-bit immediates and builds a `InstanceFieldOperand` entry from them.
    /// </summary>
    private void PushFieldOfTokens() {
        int mix = 0;
        CodeInterpreter.Operand source = default, target = default, pending = default, item = default;
        bool again = false;
        byte state;
        // The first immediate is read before the loop. Case 1 resolves it into `item`, which case
        // 8 moves into `target`.
        int value = reader.ReadInt32E();
        uint seed = 4181470685u;
        state = (byte)seed;
        state = (byte)((uint)(-677421428 >> (-759754573 ^ state >>> 11)) / (ushort)seed ^ 365663u);
        int step = 0;
        while (true) {
            switch (step) {
            case 0:
                switch (state % 6u) {
                case 1:
                    step = 2;
                    continue;
                case 2:
                    step = 5;
                    continue;
                case 3:
                    step = 6;
                    continue;
                case 4:
                    step = 9;
                    continue;
                case 5:
                    step = 10;
                    continue;
                }
                state = (byte)((uint)(-((int)seed % state)) / (uint)(-172789112 / (int)~((uint)(state >> (int)seed) / 4094920753u)) - 4294967075u);
                step = 1;
                continue;
            case 1:
                // This resolves `value` as it stands. If case 3 has already replaced it, this
                // entry comes from the second immediate rather than the first.
                item = new CodeInterpreter.ReferenceOperand(ResolveToken(value));
                if ((int)seed > ((int)seed / (short)(state + 2133097240) > ((1849083318 >> (int)seed & -1636690935) > 630047758 ? 1 : 0) ? 1 : 0)) {
                    step = 8;
                    continue;
                }
                state = (byte)(187u ^ state % ((byte)seed % (3347265725u + (179921547u + seed))));
                step = 0;
                continue;
            case 2:
                state = (byte)(4098228434u + ((state ^ seed << 21) >> 4));
                step = 3;
                continue;
            case 3:
                // This overwrites `value` with the second immediate, which case 5 resolves into
                // `pending`.
                value = reader.ReadInt32E();
                step = 4;
                continue;
            case 4:
                mix = (state > (seed & 25526278u) ? 1 : 0) + (state * (state << (int)seed) >> 1723746600 * (int)(seed * seed));
                if (-594759721 + mix == ~mix >>> (mix << 27 & 431730619 | 540220449)) {
                    step = 8;
                    continue;
                }
                state = (byte)(0u | seed);
                if ((7139304 & state) == 0) {
                    step = 7;
                    continue;
                }
                state = (byte)(seed - 3592474558u + 3705971321u);
                step = 0;
                continue;
            case 5:
                state = (byte)((2074919321 ^ -(int)seed << (state & state) << (mix >>> state)) + -1487716540);
                // `pending` is resolved from the current `value`. Case 6 moves it into `source`,
                // the object side of the pushed `InstanceFieldOperand`.
                pending = new CodeInterpreter.ReferenceOperand(ResolveToken(value));
                again = false;
                do {
                    if ((uint)((int)(seed * 1769248475u) ^ (int)seed >> 2) <= (ushort)(-583853800 >>> (int)seed)) {
                        // This `return` leaves from inside case 5 before case 9 has run. On that
                        // path nothing is pushed for this instruction.
                        return;
                    }
                    if ((state % mix & (state ^ -1416200959)) / 1259792874 - state >= (-1138466540 * state & 440541406) * (int)(941230214u & seed)) {
                        again = true;
                        break;
                    }
                } while (-206651599 % (int)~(seed * (uint)(-829684721 == state ? 1 : 0)) != 0);
                if (again) {
                    step = 3;
                    continue;
                }
                state = (byte)(140 + (seed == seed ? 1 : 0));
                step = 0;
                continue;
            case 6:
                state = (byte)(2 - state + 360);
                // `source` receives the entry resolved from the second immediate. Case 9 needs
                // this to have happened, or `source` is still `default`.
                source = pending;
                step = 7;
                continue;
            case 7:
                state = (byte)~(state << (int)seed ^ -211447351);
                if ((~state ^ (-2123356960 | mix / (int)seed) & mix) > (int)((uint)(mix & mix) / (uint)(mix - -1238197214 ^ state - mix) >> (-1908662110 | state + mix))) {
                    step = 4;
                    continue;
                }
                step = 8;
                continue;
            case 8:
                // `target` receives the entry resolved from the first immediate. Case 9 passes it
                // as the second argument of `InstanceFieldOperand`.
                target = item;
                if (1979798329 + state < -(1611144639 / (mix * (int)(3557530511u - seed)))) {
                    step = 1;
                    continue;
                }
                state = (byte)(seed * (state & seed) - 2025034916u);
                step = 0;
                continue;
            case 9:
                state = (byte)(state - -(mix >> 26 | mix) ^ 2097302);
                // `source.AsObject()` is called on the entry built from the second immediate, and
                // `target` is the one from the first. Swapping them changes the operand order of
                // the pushed entry.
                this.stack.Push(new CodeInterpreter.InstanceFieldOperand(source.AsObject(), target));
                if (13u / (uint)~((4221307167u - seed > 1989022260u ? 1 : 0) / (int)seed) != 0u) {
                    step = 8;
                    continue;
                }
                state = (byte)((1058088516 >> (state >>> (1049551407 & (int)(seed * seed)))) + -1058088331);
                step = 0;
                continue;
            case 10:
                // This is the second `return`. It leaves after the dispatcher reaches case 10.
                state = (byte)(54u + (uint)(state / -1810814053) / 1528667271u);
                return;
            }
        }
    }

    /// <summary>
    /// This handler loads a slot, derives a value from it and pushes a `InstanceFieldOperand` built from a
    /// fresh `ReferenceOperand` entry and that derived value.
    /// </summary>
    private void esk() {
        CodeInterpreter.Operand source = default;
        int value = 0;
        CodeInterpreter.Operand target = default, item = default, next = default;
        short index = 0;
        int state = 1;
        // `state` is set from constants before the loop. Its remainder by 5 selects the first
        // case.
        state = -1102078402 ^ (83533700 | state);
        int step = 0;
        while (true) {
            switch (step) {
            case 0:
                switch ((uint)state % 5u) {
                case 1:
                    step = 2;
                    continue;
                case 2:
                    step = 4;
                    continue;
                case 3:
                    step = 6;
                    continue;
                case 4:
                    step = 8;
                    continue;
                }
                state = ~(state + state) - -1969881976;
                step = 1;
                continue;
            case 1:
                // The top entry is dropped unused. A call that reaches case 1 therefore removes
                // one entry before pushing.
                this.stack.Pop();
                state |= 1738159924;
                if (-((uint)(state % state) > 3971970226u ? 1 : 0) > (state ^ 34936817)) {
                    step = 7;
                    continue;
                }
                state = (int)((uint)(739530799 / state) / (uint)~((3028699323u < (uint)(228505256 / state) ? 1 : 0) / state)) - 742845055;
                step = 0;
                continue;
            case 2:
                state = (state == -1332620376 ? 1 : 0) - -1738159925;
                // A 16-bit slot index is read and the slot is loaded into `source`. Case 4 copies
                // it into `next`.
                index = reader.ReadInt16F();
                source = this.stack.GetLocal(index);
                step = 3;
                continue;
            case 3:
                state -= 2108549439;
                if ((uint)(short)(3726083628u - 763996606u / (uint)state) / 1385962411u == 0u) {
                    step = 7;
                    continue;
                }
                state = (state / state & (state >> state ^ state)) > -569366220 ? 1 : 0;
                state = -~state;
                if (704928568u / (uint)~(sbyte)(state ^ state) % (uint)(-state) != 0u) {
                    step = 5;
                    continue;
                }
                step = 0;
                continue;
            case 4:
                // The copy is taken before `source` is reused in case 7. Reading the 32-bit
                // immediate here means case 6 must come after case 4 to resolve it; otherwise
                // `value` is still 0.
                next = source.Copy();
                value = reader.ReadInt32A();
                step = 5;
                continue;
            case 5:
                state = ((int)(1182967697u % (uint)state) - state < state + -state ? 1 : 0) ^ 0;
                state *= -308256474;
                if ((state | state + -181975875 << (-1844779492 ^ state)) == 0) {
                    step = 3;
                    continue;
                }
                if ((uint)state <= (uint)(-988035308 * state)) {
                    step = 1;
                    continue;
                }
                state = (state | int.MinValue | ~(int)((uint)state % 1460935596u)) ^ 1033427714;
                step = 0;
                continue;
            case 6:
                state = (short)state * (1762413575 + -state ^ ~(state / 2005557147)) + -779076651;
                // The resolved token becomes `item`. Case 7 then moves it into `source`, so the
                // pushed field entry's object comes from the immediate, not from the loaded slot.
                item = new CodeInterpreter.ReferenceOperand(ResolveToken(value));
                state = -1471883832 ^ (int)((uint)(state % 1092753452) / (uint)state);
                if ((state < (int)(2u / (uint)state) ? 1 : 0) == 300271341 * state * ((int)((uint)state % (uint)state) - state) << state) {
                    step = 5;
                    continue;
                }
                step = 7;
                continue;
            case 7:
                // `source` and `target` are overwritten together here. If case 8 runs before this
                // case, `source` is still the loaded slot entry and `target` is `default`.
                source = item;
                target = next;
                state = 470624506 - state;
                state = state / (int)~((uint)(state | 1462918273) / (uint)((state + state) % (state & state))) ^ -2061858731;
                step = 0;
                continue;
            case 8:
                state = (-1189134710 | state) % -281677426 * 559208143 ^ -876867569;
                // `source.AsObject()` supplies the object and `target` the second argument. The
                // method returns straight after, so there is one push per call.
                this.stack.Push(new CodeInterpreter.InstanceFieldOperand(source.AsObject(), target));
                return;
            }
        }
    }

    private void esl() {
        short count = 0, index = 0;
        CodeInterpreter.Operand item = default, pending = default, result = default, top = default;
        byte shift = 0;
        uint state = 0u, left = 0u, right = 0u;
        bool flush = false;
        int step = 0;
        while (true) {
            switch (step) {
            case 0:
                // The top entry is popped first, and both values are complemented. The OR built in
                // case 1 is therefore the NAND of the two entries.
                top = this.stack.Pop();
                left = ~this.stack.Pop().AsUInt32();
                right = ~top.AsUInt32();
                shift = 35;
                // C# uses only the low five bits of a 32-bit shift count, so the large product
                // `shift * 120301473` reduces to a small shift.
                state = ~(3791706156u >> shift * 120301473);
                if (-(((-1876663654 | shift) < -1238818276 + shift ? 1 : 0) * 1636733369) > -(int)(3190614846u & 3200019213u / shift)) {
                    step = 4;
                    continue;
                }
                state = (uint)((shift & shift) / ((int)(state ^ 160692795u) | shift >> ((int)state >>> 0)) + 1871274252);
                step = 1;
                continue;
            case 1:
                switch (state % 6u) {
                case 1:
                    step = 2;
                    continue;
                case 2:
                    step = 3;
                    continue;
                case 3:
                    step = 5;
                    continue;
                case 4:
                    step = 7;
                    continue;
                case 5:
                    step = 8;
                    continue;
                }
                state = (uint)(~(shift % (int)state) - 473963234);
                do {
                    // Every pass of this loop rebuilds the same NAND entry from `left` and
                    // `right`. Only `shift` changes between passes, and the loop condition depends
                    // on it.
                    pending = new CodeInterpreter.Int32Operand((int)(left | right));
                    shift = (byte)(-268435456 ^ (shift | shift));
                } while ((uint)(((-869727102 >>> (shift | shift)) + 7408) / ~((state > 666533262u ? 1 : 0) == ((int)state >> 8) / 1513978532 ? 1 : 0)) < (uint)((int)(~state + shift) - (shift / shift ^ (ushort)state)) % 3332088484u);
                count = (short)(1605877646u + state / shift << 3 >> 1);
                state = 2612517199u ^ (ushort)state;
                step = 1;
                continue;
            case 2:
                state = (uint)(-473963288 + (count >> (~(int)state ^ ((int)state & count) / (int)(state - 990071208u))));
                // Another entry is popped and NANDed with `pending` through its complement. Case 3
                // turns these complements into `result`.
                left = ~this.stack.Pop().AsUInt32();
                right = ~pending.AsUInt32();
                state = (uint)(1313905687 ^ (shift >> (1663799339 & count) ^ 830162572));
                step = 1;
                continue;
            case 3:
                state = (uint)((int)(state ^ 2814143491u) % -22585307 ^ -1616784758);
                // The AND of the complements is the NOR of the popped value and `pending`. This is
                // the entry that case 4 can store.
                result = new CodeInterpreter.Int32Operand((int)(left & right));
                step = 4;
                continue;
            case 4:
                state = (uint)(1068350854u == state ? 1 : 0);
                flush = false;
                do {
                    if ((uint)(count * -240595287) < (uint)(count & -309163000) / (uint)(-(-1290529786 << count))) {
                        // This `return` leaves before `item` is stored or anything is pushed for
                        // this pass. The pops already made stay in effect.
                        return;
                    }
                    // `index` is computed from `state` and `count` only. No slot index is read
                    // from the instruction stream.
                    index = (short)(((int)(3389148220u / (uint)~((int)state / count)) << 1999700660 / (int)~state) - -65535);
                    count = (short)(1 * (count / (1884379184 % shift)));
                    if ((uint)(3116423 << (int)(1625892640u % ~state / 632554027u)) < 2711231031u % ~state % (uint)count) {
                        flush = true;
                        break;
                    }
                    // `item` takes the NOR entry. If the loop breaks out through `flush` before
                    // this line on its first pass, case 6 stores `item` while it is still
                    // `default`.
                    item = result;
                    count = (short)(1940527877 - ~count * count);
                } while (count / (1437822862 % -~shift) == 0);
                if (flush) {
                    step = 6;
                    continue;
                }
                state = 1840816515u ^ (uint)(1922775999 << ((uint)count > 1579081393u ? 1 : 0)) / 1208310588u & state << 21;
                step = 1;
                continue;
            case 5:
                state = (uint)(shift / (shift | count) << (int)state + -2085235906);
                step = 6;
                continue;
            case 6:
                // This stores `item` into slot `index`, then returns to the dispatcher with a new
                // `count` and `state`.
                this.stack.SetLocal(index, item);
                count = (short)(-((int)(3165553442u + state) & count / -207950321 ^ -1450562810));
                state = (uint)(-((state > 1169672121u ? 1 : 0) * -(int)(161211435u >> shift)) ^ -284228952);
                step = 1;
                continue;
            case 7:
                state = (uint)(count ^ -11014);
                // Here the top entry becomes `left` and the lower entry `right`, the reverse of
                // case 0. The sum in case 8 is the same either way.
                top = this.stack.Pop();
                right = this.stack.Pop().AsUInt32();
                left = top.AsUInt32();
                if ((int)state % (1 < shift * 404387712 ? 1 : 0) - (-911767936 >>> (195909001 ^ (int)state)) > (count - shift | 1334182328) / (int)~state >> (count >>> (int)state) - 94913436) {
                    step = 0;
                    continue;
                }
                state = 1698422816u + (shift - 1990986390u);
                step = 1;
                continue;
            case 8:
                state = (uint)(-1815071161 ^ ~((shift >> shift) + 1815071156));
                // The sum wraps as `uint`. For example, 0x80000000 + 0x80000000 gives 0. The
                // method returns after this push.
                this.stack.Push(new CodeInterpreter.Int32Operand((int)(right + left)));
                return;
            }
        }
    }

    private void PopInLoopThenPop() {
        short value;
        do {
            this.stack.Pop();
            value = 430;
        } while ((int)((uint)value / (uint)value) / value / ~((value > -1138027238 ? 1 : 0) > value ? 1 : 0) - (value + 236208778) == 0);
        this.stack.Pop();
    }
}
