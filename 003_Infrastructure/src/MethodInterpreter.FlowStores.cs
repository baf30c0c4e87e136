public partial class MethodInterpreter
{
    /// <summary>
    /// Handler that reads an int operand, wraps it with ResolveToken into an ObjectValue, reads a short
    /// slot index, and stores the new value into that slot through SetLocal. The state arithmetic
    /// only chooses the order in which the labelled steps run.
    /// </summary>
    private void EC19CB9D()
    {
        // index is assigned only on the case-0 path after the token wrap, and value only in Shift,
        // which copies created. Until those blocks run, both hold their defaults, and Store writes
        // whatever they hold at that moment.
        short index = default;
        ushort guard = default;
        StackValue value = default, created = default;
        Restart: ;
        // Each pass through Restart reads a fresh int from the instruction stream, so every jump
        // back from Store consumes another operand.
        int operand = instructions.ReadInt10();
        // state is rebuilt from constants alone here and in the test below, so the path taken
        // right after each Restart is the same every time.
        ushort state = 60923;
        state = (ushort)(-((-214202862 | state) / (674697519 * state)) * -1909121534);
        if ((uint)((int)(state / 2919394440u) % ((uint)(1958613428 << state) > 5u ? 1 : 0)) > (uint)(state & -565996462))
        {
            goto Spin;
        }
        Dispatch: ;
        // The remainder picks the next block. 0 leaves the switch and runs the token wrap and
        // index read below, 1 goes to Shift, 2 to Store and 3 to Finish, which ends the handler.
        switch (state % 4u)
        {
            case 0:
                break;
            case 1:
                goto Shift;
            case 2:
                goto Store;
            case 3:
                goto Finish;
        }
        // The int operand is consumed before the short slot index, so the encoded instruction
        // carries them in that order and the two reads cannot be swapped.
        created = new ObjectValue(ResolveToken(operand));
        index = instructions.ReadShort5();
        Spin: ;
        do
        {
            state = state;
        }
        while (state > (state & 1194155026));
        // After Spin, state is recomputed from its own value and the dispatch switch runs again.
        state = (ushort)(-987841500 % ~state / 147179499 - -21265);
        goto Dispatch;
        Shift: ;
        state = (ushort)((uint)((state & state) * ((state << state) * state)) / uint.MaxValue);
        // Shift is the only block that takes value from created. The later SetLocal stores this
        // StackValue, not a fresh wrap of the token.
        value = created;
        guard = (ushort)((int)((uint)(sbyte)state % (uint)~(state / 229083187 * 1822977590)) / -2037319414);
        state = (ushort)(state - -51374);
        goto Dispatch;
        Store: ;
        state ^= 51374;
        // The slot index is the short read after the token, and it is passed to SetLocal exactly
        // as read.
        frame.SetLocal(index, value);
        // When this test holds, control returns to Restart and the whole read, wrap and store
        // sequence repeats with a new operand.
        if ((int)((uint)(-state >>> state) / (uint)(-(-703119847 | -476427380 % ~guard))) < (guard & 1))
        {
            goto Restart;
        }
        state = (ushort)((-1937681776 & guard) + 8851);
        goto Dispatch;
        Finish: ;
        // Finish only updates state. The handler then ends without pushing anything, so its effect
        // is the local store alone.
        state = (ushort)((-1626790632 >>> (int)(1647296301u % state)) - (state & -936772291 ^ -167126767) - 187963722);
    }
    
    /// <summary>
    /// Pops two values and pushes their int sum as an Int32Value. The first pop is the top of the
    /// stack; `left` is the value that was beneath it.
    /// </summary>
    private void AddInt32()
    {
        int left;
        sbyte junk;
        byte seed = 7;
        // Popping the top first keeps the stack order. If 3 is pushed and then 5, top is 5 and
        // left is 3.
        StackValue top = frame.Pop();
        left = frame.Pop().ToInt32();
        int right = top.ToInt32();
        junk = (sbyte)seed;
        // The sum uses C#'s default unchecked int arithmetic, so 3 + 5 pushes 8, while
        // int.MaxValue + 1 wraps to int.MinValue unless checked arithmetic is enabled for the
        // project.
        frame.Push(new Int32Value(left + right));
    }
    
    /// <summary>
    /// Loads a slot and pushes its Copy result. It then reads an int operand, pops two values
    /// and pushes the AND of their complements.
    /// </summary>
    private void B82BE328()
    {
        short noise = default, count = default;
        int other = default;
        StackValue copy = default;
        // The first slot index and the int operand are read before any state dispatch, so both
        // reads take place, in this order, on every call.
        short slot = instructions.ReadShort8();
        StackValue entry = frame.GetLocal(slot);
        frame.Push(entry.Copy());
        // value starts as this int and is what PushValue pushes. Combine later replaces it with a
        // complemented popped value before Done uses it.
        int value = instructions.ReadInt7();
        byte state = 33;
        // 33 >>> 15 is 0, and its complement as uint is uint.MaxValue, so the division gives 0.
        // Adding 60 makes state 60, and 60 % 6 is 0, so the first dispatch breaks out of the
        // switch.
        state = (byte)(state / (uint)~(state >>> 15) + 60u);
        while (true)
        {
            switch (state % 6u)
            {
                case 0:
                    break;
                case 1:
                    goto Reload;
                case 2:
                    goto Fetch;
                case 3:
                    goto Copy;
                case 4:
                    goto Combine;
                case 5:
                    goto Done;
            }
            // The case-0 path updates state and then falls into PushValue, so the int operand is
            // pushed before the next dispatch.
            state = (byte)(-27 + state % (-1584358850 ^ state));
            PushValue: ;
            // Pushes value as an Int32Value. On the first pass this is the operand read above.
            frame.Push(new Int32Value(value));
            state = (byte)((-2052307924 >> state) % state);
            state = (byte)((uint)state % (uint)state - 2260005901u ^ 2034961232u);
            continue;
            Reload: ;
            state = (byte)((int)(48u / ~(state / 3207382679u)) * (state / -861347830 >>> state) - -236);
            ReadSlot: ;
            // ReadSlot consumes another short index from the stream, and Fetch reads the slot that
            // this index names.
            slot = instructions.ReadShort8();
            count = (short)(-(2 << state) / 715058215);
            if (((uint)(count >> -750833003 / ~count) % (state % 1069415615u) ^ (byte)(431524999 * state - state)) == 0u)
            {
                goto PushValue;
            }
            continue;
            Fetch: ;
            // Fetch overwrites entry, so the slot loaded at the start is replaced by the entry for
            // the newer index.
            entry = frame.GetLocal(slot);
            noise = (short)((int)(3642612365u / (uint)~count) & (-477588036 ^ state * -542862939) & -(sbyte)(count * count));
            state = (byte)(state ^ -736000210);
            if ((uint)((uint)(59840918 >> ((1687044411 ^ count) << noise % ~noise)) < (uint)(state + -count) ? 1 : 0) >= (uint)(-1293029034 & state))
            {
                goto Check;
            }
            state = (byte)((-1943708870 + noise) * noise / ~count - -141);
            continue;
            Copy: ;
            state = (byte)(37543261 + (noise | -37543067));
            // copy is the only source of the second operand used in Combine.
            copy = entry.Copy();
            count = (short)(1413805408 | noise);
            Check: ;
            if (count >>> state == (int)(~((uint)(count / 1336948912) % (uint)(-90952407 | state)) / 4248992892u))
            {
                goto ReadSlot;
            }
            noise = (short)((int)(0u / (uint)count) % (int)((uint)count / 2200283917u));
            if (0 - 1243003818 / (state ^ -561125337) == 0)
            {
                goto ReadSlot;
            }
            state = (byte)(10u ^ (uint)((state - -491920981 * count) % (state % 188)) / (uint)(-1272332928 + count ^ 0 + (-1122423034 - noise)));
            continue;
            Combine: ;
            state = (byte)((((uint)(state == -1968948212 ? 1 : 0) | (uint)noise % (uint)count) ^ 3516826670u) + 778140820u);
            // Only one value is popped here. The other operand is the Copy result held in copy,
            // and it is complemented the same way.
            StackValue source = copy;
            value = ~frame.Pop().ToInt32();
            other = ~source.ToInt32();
            noise = (short)(count - count);
            state = (byte)((uint)(noise >> 17) / (uint)(892186023 >>> noise % 142659842) + 161u);
        }
        Done: ;
        state = (byte)((noise >>> (int)(718449561u / (uint)~noise % uint.MaxValue)) - -194);
        // AND of the two complements equals ~(a | b). For a = 6 and b = 3 this pushes ~7, which is
        // -8.
        frame.Push(new Int32Value(value & other));
    }
    
    /// <summary>
    /// Pops a target and then an entry, and assigns the entry into the target through Assign. The
    /// first pop is the target, so swapping the two calls reverses the assignment.
    /// </summary>
    private void B1819FA9()
    {
        short slot = default;
        int noise = default;
        byte operand = default, counter = default;
        StackValue target = frame.Pop();
        StackValue entry = frame.Pop();
        // Assign runs before any stream read or dispatch below, so the assignment happens whatever
        // path the state machine takes afterwards.
        target.Assign(entry);
        Restart: ;
        while (true)
        {
            // Each pass through Restart sets state to 37 and then subtracts 37, leaving 0. Since 0
            // % 7 is 0, the first dispatch breaks out of the switch into the counter read.
            byte state = 37;
            state -= 37;
            while (true)
            {
                switch (state % 7u)
                {
                    case 0:
                        break;
                    case 1:
                        goto Discard;
                    case 2:
                        goto Decrement;
                    case 3:
                        goto Adjust;
                    case 4:
                        goto PushEntry;
                    case 5:
                        goto ReadOperand;
                    case 6:
                        goto Done;
                }
                state = (byte)(1789797386 ^ -(int)(1292628882u % ~(state % (uint)~state)) ^ -665180095);
                // The byte counter comes from the stream. Decrement lowers it and jumps back to
                // Test while it is non-zero; otherwise control falls into Compute.
                counter = instructions.ReadByte6();
                Test: ;
                if ((state | (state | 620766614) >> (state << (-1332181230 ^ state))) >= state + ((state ^ 2064135614) + state))
                {
                    goto Load;
                }
                if (2023538834 % (state - (622243480 - state)) % ~(state ^ state) != -((state - -670639467) % ~(state - state >> state)))
                {
                    goto Compute;
                }
                state = (byte)(state * 0 - -8);
                continue;
                Discard: ;
                state = (byte)((state | (1747402386 >> state) % state - 285380639) - -285380662);
                // Discard drops the top value without using it.
                frame.Pop();
                noise = -state | state;
                continue;
                Decrement: ;
                counter = (byte)(counter - (1203345806u / (uint)noise - uint.MaxValue));
                if (counter != 0)
                {
                    goto Test;
                }
                Compute: ;
                noise = -1450206206 % (int)(3439357748u % state) % ~((int)(800791471u % (uint)(-2019104871 << state)) & (noise ^ noise));
                // slot is computed from state rather than read from the stream, and Load then
                // fetches that slot.
                slot = (short)((539395230 << state) + -80778170);
                noise = (noise + -noise) / state;
                state = (byte)((noise > (-1992334440 ^ -state) >>> state ? 1 : 0) + 143);
                continue;
                Adjust: ;
                state = (byte)(51 + ~(((short)noise + state) % (1418888068 % state)));
                Load: ;
                do
                {
                    // The do-while fetches the slot at least once. The loop test only decides
                    // whether it is fetched again.
                    entry = frame.GetLocal(slot);
                    state = (byte)(764196633u % (uint)~noise / (uint)(state - noise >>> noise));
                }
                while ((uint)(1u > state ? 1 : 0) / (uint)(1956406059 / ~(noise % -794318290 >> (noise >> 20))) > (uint)((395009802 & state) % ~noise));
                state = (byte)((-994405871 > (state | noise) ? 1 : 0) * -1392324462 - -151);
                continue;
                PushEntry: ;
                state = (byte)((noise | 0) - -139);
                // PushEntry pushes a Copy of whichever entry was loaded last. Before any Load
                // runs, entry is still the value popped at the start of the handler.
                frame.Push(entry.Copy());
                if ((uint)(noise | -306188889) < (uint)((int)((uint)(state * 1983499782) % (uint)~(noise % ~noise)) % ~~~noise))
                {
                    goto Restart;
                }
                state = (byte)((-(state / -1314955620 >> 19) & (state >>> 12 ^ 2115449516 >>> -state)) - -54);
                continue;
                ReadOperand: ;
                state = (byte)((int)(state / (uint)(574213281 + noise)) / -276282999 ^ 139);
                // ReadOperand stores the byte that Done later pushes. If the test below holds,
                // control goes straight to Decrement.
                operand = instructions.ReadByte6();
                if (139 * noise != 0)
                {
                    goto Decrement;
                }
            }
        }
        Done: ;
        // `operand` is the byte last read by ReadByte6, or 0 if no read happened on the path taken.
        frame.Push(new ByteValue(operand));
    }
    
    /// <summary>
    /// Handler whose result path pops two values and pushes ~a | ~b, which equals ~(a &amp; b).
    /// Other blocks read slot indices and push the Copy result of each loaded entry.
    /// </summary>
    private void H99B3A9D()
    {
        short slot = default;
        StackValue entry = default;
        int left = default, right = default;
        byte counter = default;
        int state = 373290526;
        // 373290526 / 589638825 is 0 in integer division, so the shift adds nothing, and the
        // remainder leaves 373290526. Subtracting 1057782152 gives -684491626, which as uint is
        // 3610475670. That leaves a remainder of 0 mod 10, so the first dispatch breaks out to the
        // counter read.
        state = (state + (int)((uint)state / 589638825u << 7)) % 1359418804 - 1057782152;
        while (true)
        {
            switch ((uint)state % 10u)
            {
                case 0:
                    break;
                case 1:
                    goto Flip;
                case 2:
                    goto Fetch;
                case 3:
                    goto PushEntry;
                case 4:
                    goto Shift;
                case 5:
                    goto CheckCounter;
                case 6:
                    goto PopPair;
                case 7:
                    goto PushResult;
                case 8:
                    goto Scale;
                case 9:
                    goto Done;
            }
            state = (152732948 / state + (state + state)) / (int)(1948189198u % (uint)(-1891942601 & (state | -1667442117))) - -373290526;
            // The byte counter read here drives CheckCounter. While it is non-zero, control goes
            // to Mix, which can lead to another entry copy being pushed.
            counter = instructions.ReadByte5();
            Mix: ;
            state = -166703090 * (short)state & -(state >> 4) - -342797151;
            state += 3372;
            if (-(state * state) > -1732536535 / state - (state >>> (state % state >> 0)))
            {
                goto PushEntry;
            }
            state = (state == state ? 1 : 0) * (1419517749 * (state | state) | 482503) + -329213012;
            continue;
            Flip: ;
            state = 365889709 ^ -state;
            ReadSlot: ;
            // Each visit to ReadSlot consumes a short index, and Load and Fetch read the slot it
            // names.
            slot = instructions.ReadShort10();
            if (((int)((uint)((uint)(state - state) > 1966940709u ? 1 : 0) / 2886615075u) | state / ~(state - state) - (1570574338 << state - state)) == 0)
            {
                goto Load;
            }
            state = -state >>> (int)((uint)(state >> state ^ -684715510) / 2755105028u) ^ -1958403154;
            continue;
            Fetch: ;
            state = -804512183 ^ state >> 8 & (1069026187 ^ state);
            entry = frame.GetLocal(slot);
            state -= state + -(949405349 / state);
            if ((1329282330 % (int)(850794889u / (uint)state) & -1858139239 >> (-2102346715 | state) - -1480783487) == 0)
            {
                goto Scramble;
            }
            continue;
            PushEntry: ;
            // Pushes a Copy of the last loaded entry. entry stays at its default until Fetch or
            // Load has run.
            frame.Push(entry.Copy());
            if (state * state <= (-44943 ^ state))
            {
                goto Reset;
            }
            state = -291414007 ^ (4 ^ state);
            continue;
            Shift: ;
            state = 3 ^ -(-1315243641 - state) & (int)((uint)(-611777524 / (state ^ 1904338601)) % 1u);
            Decrement: ;
            // The amount subtracted is (4 ^ b) - 3, where b is 1 only when the product test holds.
            // The counter therefore drops by 1 or by 2, and as a byte, 1 minus 2 wraps to 255.
            counter = (byte)(counter - ((4u ^ (uint)(-1499267454 * state == -443156446 ? 1 : 0)) - 3u));
            if ((uint)~state % 3137341194u <= (uint)(state & -1618342517 * state))
            {
                goto PushResult;
            }
            state = state + state - 1801108167;
            continue;
            CheckCounter: ;
            state = -1860934083 - (-1086467436 >>> state >> (327826721 ^ state)) - -1860934086;
            byte remaining = counter;
            state ^= 373290525;
            if (remaining != 0)
            {
                goto Mix;
            }
            state = (int)((uint)(-100002292 / ~state | state + 1258455047) % (uint)~(771751936 % state & (byte)state >>> state));
            state = ~state >>> (int)((uint)state % (uint)state) ^ 881506892;
            continue;
            PopPair: ;
            state = 1631745573 + (state == (int)((uint)(461902377 % (state + 1016694433)) / (uint)~(short)((uint)state < (uint)state ? 1 : 0)) ? 1 : 0);
            // top is popped first, so left is built from the value beneath it. Both values are
            // complemented before PushResult combines them.
            StackValue top = frame.Pop();
            left = ~frame.Pop().ToInt32();
            right = ~top.ToInt32();
            state = (ushort)(state >>> 10);
            continue;
            PushResult: ;
            // For a = 6 and b = 3 this pushes ~6 | ~3, which is ~2, or -3.
            frame.Push(new Int32Value(left | right));
            Scramble: ;
            state = (int)(1319998363u % (uint)((((uint)state > (uint)state ? 1 : 0) + -351742848) * state));
            if (state + ((int)((uint)state % (uint)(-state)) + state) < (int)((uint)~((int)((uint)state / (uint)state) < -1476056702 ? 1 : 0) / uint.MaxValue))
            {
            }
            state = state * 1256683376 / (state & state);
            Reset: ;
            // Reset derives slot from state instead of reading the stream. The short cast keeps
            // only the low 16 bits.
            slot = (short)((state >>> 7) - -65535);
            if ((822937256 | ((state << state) * 926560275 < state ? 1 : 0)) == 0)
            {
                goto Decrement;
            }
            state = state * (268594776 * state * state) - 107022448;
            continue;
            Scale: ;
            state = state * 240 - 84416256;
            Load: ;
            // Load pushes the entry as soon as it is read, unlike Fetch, which only loads it.
            entry = frame.GetLocal(slot);
            frame.Push(entry.Copy());
            if (state >> 26 > (int)((uint)state % (uint)~(state >> 1 & -934473492)))
            {
                goto ReadSlot;
            }
            state = 1428645685 + 6 * (int)(4235701593u % (uint)(state - -491031388));
        }
        Done: ;
        state = ~((47 + state) / 858054289);
    }
    
    /// <summary>
    /// Pops two values, top first, and stores the AND of their complements as an Int32Value into a
    /// slot through SetLocal. A Discard block can pop one more value and restart. The stored number
    /// is ~(a | b): for a = 6 and b = 3 it is ~7, which is -8.
    /// </summary>
    private void C235E4B3()
    {
        sbyte mix = default;
        ushort width = default;
        StackValue top = frame.Pop();
        sbyte state;
        int left = ~frame.Pop().ToInt32();
        int right = ~top.ToInt32();
        Restart: ;
        while (true)
        {
            state = 25;
            // 548284546 / 25 is 21931381, and XOR with 21931388 leaves 9. Since 9 % 3 is 0, each
            // pass through Restart breaks out of the switch into the store path.
            state = (sbyte)(548284546u / (uint)state ^ 21931388u);
            while (true)
            {
                switch ((uint)state % 3u)
                {
                    case 0:
                        break;
                    case 1:
                        goto Discard;
                    case 2:
                        goto Adjust;
                }
                // state / state is 1 for any non-zero state, so this line sets state to 25.
                state = (sbyte)(24u + (uint)state / (uint)state);
                short slot;
                StackValue value;
                // result is built from the complements computed at the start, and it is the only
                // value this handler stores.
                StackValue result = new Int32Value(left & right);
                do
                {
                    if ((uint)((sbyte)(-state) >>> 18 & state) < (uint)((state > (state & (state & -1112989144)) ? 1 : 0) * (-1750525398 + state / 1694979739 + -494501468 % state)))
                    {
                    }
                    // The slot index is derived from state inside the loop, not read from the
                    // instruction stream.
                    slot = (short)(((state | -state & -81678683) << -(44779826 << state) * (85134735 >>> state)) - -81744193);
                    width = (ushort)state;
                    mix = (sbyte)(state & (-1172707455 | (sbyte)width) & 1134243117);
                }
                while ((int)((uint)state / (2332071071u / width)) % 79912057 != 0);
                value = result;
                // SetLocal writes result into the slot computed in the loop above.
                frame.SetLocal(slot, value);
                if (state >>> 23 << (state & mix) >> width == 42219 >>> (mix << (width << 3)))
                {
                    goto Done;
                }
                continue;
                Discard: ;
                // Discard pops one value and drops it.
                frame.Pop();
                if ((-1744058496 > (state & state) + (width & -1356629240) ? 1 : 0) * ((-1378621239 & state) / ~(-652471394 == mix % 1554617018 ? 1 : 0)) != 0)
                {
                    goto Restart;
                }
                state = (sbyte)(1369659208 + (mix - 1369659158));
            }
        }
        Adjust: ;
        // Adjust only updates state before falling into Done.
        state = (sbyte)(0 + state - 34);
        Done: ;
    }
    
    /// <summary>
    /// Reads int operands, wraps one with ResolveToken into an ObjectValue, builds a StaticFieldValue from its
    /// ToObject result and `this`, and assigns a boxed Int32Value into that holder through Assign.
    /// </summary>
    private void D91C0683()
    {
        int operand = default;
        ushort mask = default;
        StackValue source = default, wrapped = default, holder = default, boxed = default;
        byte state = 143;
        // 688901430 == 143 is false, so the leading terms are 0. Then 0 - 143 + 155 gives 12, and
        // 12 % 6 is 0, so the first dispatch leaves the switch for the pop and the operand read.
        state = (byte)((int)((uint)(688901430 == state ? 1 : 0) % 153134111u) % 93223441 - state - -155);
        while (true)
        {
            switch (state % 6u)
            {
                case 0:
                    break;
                case 1:
                    goto Box;
                case 2:
                    goto Rotate;
                case 3:
                    goto Select;
                case 4:
                    goto Spin;
                case 5:
                    goto Done;
            }
            state = (byte)(142 + ((uint)(-1188874438 << state == (int)(state / (uint)(1890469777 >> state)) ? 1 : 0) < (uint)(-1935050832 / state >> -191302901 + state) % 713280309u ? 1 : 0));
            // The popped value is discarded. The int read next is the one Box later wraps as an
            // Int32Value.
            frame.Pop();
            operand = instructions.ReadInt3();
            Twist: ;
            state = (byte)(~(-1674476626 * state) >> state >> state);
            if ((~(state >>> state) >> 5) % ~(((int)(state / 3653185675u) < 1184523060 ? 1 : 0) >> state) != 0)
            {
                goto Assign;
            }
            state = (byte)(58 % state ^ 55);
            continue;
            Box: ;
            state = (byte)(state / 3508037770u - 4294967041u);
            boxed = new Int32Value(operand);
            // Box reads a second int into operand, so Wrap resolves this later value as the token
            // while boxed keeps the first.
            operand = instructions.ReadInt3();
            Mask: ;
            mask = (ushort)(-1072392853 + (state >> -65198288 - state));
            mask = (ushort)(mask ^ -1742700110);
            if ((875729704 >>> state) % ~((int)((uint)(1195304201 >> mask) / 2723104254u) >> 3) <= -15729249 - mask + ((int)(state / 1026790548u) - 2114502540 % mask))
            {
                goto Twist;
            }
            state = (byte)(1233141794 - mask);
            state = (byte)((482627031 ^ state) - 482626816);
            continue;
            Rotate: ;
            state = (byte)(73 + (state >> ~(mask | -1137712367)) * ((int)(state % ((uint)mask % (uint)state)) >> state));
            Wrap: ;
            // ResolveToken is applied to operand as it stands when Wrap runs.
            wrapped = new ObjectValue(ResolveToken(operand));
            state = (byte)(1 << (int)(2955195561u % (uint)(1544107426 & mask)) | mask << (int)(state % 196501310u));
            if (-1257906403 << (state >> 2) == 0)
            {
                goto Mask;
            }
            Skew: ;
            state = (byte)(-1300051554 * (-1148287734 - 38071 / (-2122205930 | mask)));
            if (((891626376 | mask) - 931860780 & -1735339760) >> (5 >>> mask) == 0)
            {
                goto Create;
            }
            state = (byte)(1495125155 % state);
            if ((uint)(mask > 4261547680u ? 1 : 0) > (uint)((int)((uint)(mask * mask ^ -4257645) % 2006482455u) % ((mask - -1274019309) * state >> 1)))
            {
                goto Fold;
            }
            state = (byte)((35510 >> mask + ((-721301336 >> mask) + state)) + 143);
            continue;
            Select: ;
            state = (byte)(7536684 + (-7542013 | mask));
            // Select passes the wrapped token to source, which Create uses to build the holder.
            source = wrapped;
            state = (byte)(-mask & (int)(state % 4294794923u));
            if (mask == 0)
            {
                goto Mask;
            }
            Create: ;
            // The holder is built from the ToObject result of source together with this
            // interpreter instance.
            holder = new StaticFieldValue(source.ToObject(), this);
            Fold: ;
            state = (byte)((uint)(1125019059 + mask) / 2734298750u);
            mask = (ushort)(state ^ (1629920773 + mask) % ~(mask / 210387970) | 1287343415);
            if ((sbyte)((uint)(1631395715 - mask) % 2184065202u) == 0)
            {
                goto Skew;
            }
            state = (byte)(-2147483458 ^ (1343701558 | mask) << ~(mask - mask));
            continue;
            Spin: ;
            state = (byte)((-state ^ (-2135790560 + state & -595412442 | -1565556550 * mask >>> mask * state)) - 2138951709);
            Assign: ;
            StackValue target = holder;
            // source is overwritten with boxed here, so any later Create reached without passing
            // through Select builds from boxed.
            source = boxed;
            // Assign writes boxed into holder. If Create has not run yet, holder is still its
            // default.
            target.Assign(source);
            if (mask % (mask << ~mask) <= ((int)(3660832060u / mask) >> (((uint)mask > (uint)state ? 1 : 0) ^ -1817794917)) % (short)(mask % 3892428094u << state))
            {
                goto Wrap;
            }
            state = (byte)((uint)((mask >>> 26) - 1157989653) / (uint)~((int)((uint)mask % (uint)mask) / mask) * 1632055550u + 47u);
        }
        Done: ;
        state = (byte)(((uint)(-586510712 == mask ? 1 : 0) > (uint)(mask - 1468633014) ? 1 : 0) * ((state << state | mask) + ((state == mask ? 1 : 0) >> (int)(state / 940213666u))));
    }
    
    /// <summary>
    /// Reads a byte counter and an int operand, pops values, builds an InstanceFieldValue from an entry's
    /// ToObject result and the popped top, and pushes that holder's GetAddress result. Slot entries
    /// may also be loaded and pushed.
    /// </summary>
    private void LD3CDC23()
    {
        short noise = default;
        int operand = default;
        StackValue entry = default, top = default;
        ushort mask = default;
        StackValue holder = default;
        Restart: ;
        sbyte state;
        short slot;
        // Restart is the only place the byte counter is read. Reset and the Check jump keep using
        // the current counter.
        byte counter = instructions.ReadByte1();
        Reset: ;
        // Reset fixes state at 23, and the test and the update below use only constants and state,
        // so the branch taken after Reset is the same every time.
        state = 23;
        if ((state & -608203477) - (state | -1952793328 / state) <= state - -656 || -829563250 >> (int)(1678378496u / (uint)state) > state)
        {
            goto PopTop;
        }
        state = (sbyte)(54u + 1u / (uint)(2046859361 ^ state >>> state) % (uint)state);
        Dispatch: ;
        switch ((uint)state % 9u)
        {
            case 0:
                break;
            case 1:
                goto PushOperand;
            case 2:
                goto Decrement;
            case 3:
                goto Twist;
            case 4:
                goto Skew;
            case 5:
                goto Create;
            case 6:
                goto Store;
            case 7:
                goto PushEntry;
            case 8:
                goto Done;
        }
        state = (sbyte)((state & 942157083 ^ ((state << state) - -628414798) * state) - -1079650737);
        // operand is read from the stream here, and PushOperand later resolves it as a token.
        operand = instructions.ReadInt1();
        mask = (ushort)(state << state);
        if (mask << mask != 0)
        {
            goto Check;
        }
        state = (sbyte)((state | -428) ^ -416);
        goto Dispatch;
        PushOperand: ;
        state = (sbyte)(mask - -23);
        frame.Push(new ObjectValue(ResolveToken(operand)));
        noise = (short)((mask == 596079645u % (uint)state % 655634359u ? 1 : 0) - ((mask + -384795867) / ~mask | mask));
        state = (sbyte)(~~(state * mask) + 47);
        goto Dispatch;
        Decrement: ;
        state = (sbyte)(-24 + state);
        // The amount subtracted is 1 - mask. With mask 0 the counter drops by 1, and with mask 1
        // it stays the same; the byte cast keeps the low 8 bits of the result.
        counter = (byte)(counter - (229088172u - mask - 229088171u));
        noise = (short)(state + 20178719 / ~mask);
        state = (sbyte)(-((state << 0) / -noise) - -57);
        goto Dispatch;
        Twist: ;
        state = (sbyte)(23 ^ (-876975305 % ~mask ^ mask >>> state) >> (noise | (int)(3307807631u % (uint)(1384282297 & state))));
        Check: ;
        // While counter is non-zero, control returns to Reset without reading a new counter.
        if (counter != 0)
        {
            goto Reset;
        }
        PopEntry: ;
        // entry becomes the object side of the field holder that Create builds.
        entry = frame.Pop();
        if ((uint)(-(646318259 | noise + -1274924639)) >= (uint)~((state >> 20) * noise))
        {
            goto Restart;
        }
        state = (sbyte)((uint)~noise / (uint)state % (uint)(-240033615 - (-1145454556 >>> (mask ^ -1123315584))) + 4108229897u);
        goto Dispatch;
        Skew: ;
        state = (sbyte)(-728241608 * -(1786848648 + state) + -634658145);
        PopTop: ;
        // top is the second argument to InstanceFieldValue in Create.
        top = frame.Pop();
        noise = (short)((mask & noise) / 1371773145);
        if ((uint)state / (uint)~mask != 0u)
        {
            goto PopEntry;
        }
        mask = (ushort)((sbyte)mask >> (int)(mask % (uint)state) % ~(noise / ~mask + (mask + mask)));
        goto Dispatch;
        Create: ;
        // entry and top come from the two pops. If Create runs before either pop, the matching
        // variable is still its default.
        holder = new InstanceFieldValue(entry.ToObject(), top);
        if ((-821066339 ^ (mask | mask % ~mask)) > (sbyte)(noise ^ 188380554))
        {
            goto Restart;
        }
        state = (sbyte)(-(13 | state));
        noise = (short)((state > -972378364 ? 1 : 0) & -1031237345);
        if (((sbyte)((uint)noise > (uint)state ? 1 : 0) >> (noise | mask) ^ state) == 0)
        {
            goto PopTop;
        }
        state = (sbyte)(6u + (uint)(mask << 11) % (uint)(-744368234 >> (state >> (noise << mask))));
        goto Dispatch;
        Store: ;
        state -= 37;
        entry = holder;
        // Pushes GetAddress of the holder, not the holder itself.
        frame.Push(entry.GetAddress());
        mask = (ushort)((-74191 - mask % -1405430898) / ~(-1852875498 * (mask >> 1)));
        state = (sbyte)((1301581846u & 1020792294u % (byte)mask) * (622058680u & (uint)(mask + -1936126938) % (uint)state));
        if ((state & (int)(1697054764u / mask)) != 0)
        {
            goto Create;
        }
        // After the address push, entry is replaced by a slot entry whose index is derived from
        // state and noise. PushEntry then pushes a Copy of that entry.
        slot = (short)((state + noise << noise) - -65532);
        entry = frame.GetLocal(slot);
        mask = (ushort)((short)((mask >>> 24) - -309288810) % (int)~((uint)((noise << 11) / (mask ^ -804334960)) / (658128548u / (uint)~state + mask)));
        if ((uint)(-1733067230 + mask) <= (uint)(0 >>> noise))
        {
            goto PopTop;
        }
        state = (sbyte)(-1191945715 + (1191945776 | state));
        goto Dispatch;
        PushEntry: ;
        state = (sbyte)((722285234 & state) - 48);
        frame.Push(entry.Copy());
        if ((mask ^ -14956381) < 817220249 / ~(state % -1582467823) >>> noise % ~(state | -mask))
        {
            goto PopEntry;
        }
        state -= -8;
        goto Dispatch;
        Done: ;
        state = (sbyte)(1 ^ noise * (-1732957657 < state ? 1 : 0));
    }
    
    /// <summary>
    /// Reads a short slot index and pushes the Copy result of that slot's entry. The seed test
    /// is always non-zero, so the body always runs.
    /// </summary>
    private void LoadLocal()
    {
        short slot;
        short seed = -31276;
        if ((548352650 | seed) != 0)
        {
            // The short index comes straight from the stream, and the pushed Copy is the frame's
            // entry for that index.
            slot = instructions.ReadShort9();
            StackValue entry = frame.GetLocal(slot);
            frame.Push(entry.Copy());
        }
    }
    
    /// <summary>
    /// Pops two values and pushes the AND of their complements. It also reads a byte operand and
    /// pushes it as a ByteValue, which may happen more than once depending on the state path.
    /// </summary>
    private void C0AE7E2D()
    {
        int left = default, right = default, noise = default;
        byte operand = default;
        short state = 19587;
        // The left side is state divided by uint.MaxValue, which is 0. The jump to PushOperand
        // therefore happens only when the equality on the right yields 1.
        if ((uint)state / ~(0u % (uint)state) < (uint)(-1006304256 + -(state ^ state) == -34648975 % (-1498606050 >> ~state) ? 1 : 0))
        {
            goto PushOperand;
        }
        state = (short)(11251 + (sbyte)((int)(3978414763u / (uint)(-1424864195 & state)) + state));
        Dispatch: ;
        switch ((uint)state % 5u)
        {
            case 0:
                break;
            case 1:
                goto PushAnd;
            case 2:
                goto ReadOperand;
            case 3:
                goto Twist;
            case 4:
                goto Finish;
        }
        state = (short)((state - (state | 1974578061) << (state >>> state)) - -1974587396);
        // top is popped first, and both values are complemented before PushAnd uses them.
        StackValue top = frame.Pop();
        left = ~frame.Pop().ToInt32();
        right = ~top.ToInt32();
        noise = -1542115062 * (state - 564);
        if ((uint)(-noise * -1148231122 << 14) <= (uint)(((state & -468903934 | state) ^ state) % 378838174))
        {
            goto PushOperand;
        }
        state = (short)((state ^ -1883061665) - -1883081038);
        goto Dispatch;
        PushAnd: ;
        state = (short)(19583 + -1590550094 / ((int)(3961276688u - 2788090906u / (uint)noise) % 1271651265));
        // ~a & ~b equals ~(a | b). With a = 6 and b = 3 this pushes -8.
        frame.Push(new Int32Value(left & right));
        noise = state - 7;
        if ((state == -217459807 << (1270680842 ^ noise) ? 1 : 0) % ((noise >> (state >>> 13)) + 242745344) <= (int)~((uint)(noise % (noise * noise)) / (uint)(noise >> state)))
        {
            goto PushOperand;
        }
        goto Dispatch;
        ReadOperand: ;
        // ReadOperand changes only operand, and a later PushOperand pushes this byte.
        operand = instructions.ReadByte8();
        if ((uint)noise > (uint)(~(state ^ -402095314 ^ 1699935834) - noise))
        {
            goto Done;
        }
        state = (short)((-933041160 + noise & state) + 94785677 / (-47499999 * noise) - 2020);
        goto Dispatch;
        Twist: ;
        state = (short)((uint)(noise ^ 1772086405) % (uint)~(state / noise) / (uint)~(731793928 * -(int)((uint)state / 2030902713u)) - 4294947709u);
        PushOperand: ;
        do
        {
            // The do-while pushes at least once. Before ReadOperand has run, operand is 0.
            frame.Push(new ByteValue(operand));
        }
        while (noise + 41089 == ((int)((uint)noise / 489577016u >> (state & state)) > noise << noise / noise ? 1 : 0));
        state -= 6488;
        goto Dispatch;
        Finish: ;
        state = (short)(((int)((uint)state % 2612913432u) >> state) - -19581);
        Done: ;
    }
    
    /// <summary>
    /// Reads a slot index, pushes that slot's Copy result, then reads an int operand and pushes
    /// it wrapped by ResolveToken as an ObjectValue. The two stream reads must stay in this order.
    /// </summary>
    private void LoadLocalThenPushToken2()
    {
        short slot = instructions.ReadShort9();
        short seed;
        // The entry is fetched once, and each pass of the loop below pushes a fresh Copy of it.
        StackValue entry = frame.GetLocal(slot);
        do
        {
            // The loop body runs at least once, and seed is assigned inside it before the loop
            // test reads it.
            frame.Push(entry.Copy());
            seed = 17097;
        }
        while (seed / ~(1150195086 & (324067139 & seed)) == seed);
        short junk;
        // The int operand follows the slot index in the stream.
        int operand = instructions.ReadInt2();
        junk = (short)(797293366u / (uint)seed);
        frame.Push(new ObjectValue(ResolveToken(operand)));
    }
}
