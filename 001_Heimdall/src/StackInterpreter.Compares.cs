public partial class StackInterpreter {
    /// <summary>
    /// Pops two stack items, turns each into an object with ToObject, and pushes an Int32Value
    /// built from comparing them. A byte-sized state value picks the next labeled block through
    /// state % 6 at L0, and the blocks compute a new state and jump back there. Every state
    /// assignment is cast to byte, so state stays within 0–255.
    /// </summary>
    private void CompareReferencesB() {
        ushort temp = default;
        object leftValue = default;
        byte aux = default;
        int result = default;
        object rightValue = default;
        StackInterpreter.StackValue right = default;
        byte state = 255;
        // With state at 255, state >> 31 is 0 and ~state * state is -256 * 255 = -65280, so this
        // test is false on entry and the jump to L3 is not taken.
        if (state >> 31 <= ~state * state) {
            goto L3;
        }
        // Traced: state >> 16 is 0, so the divisor is (uint)~0 = 4294967295 and the quotient is 0.
        // Then 0U - 4294967260U wraps to 36 in uint, so state becomes 36 and the first dispatch
        // takes case 0.
        state = (byte) (326266466U / (uint) ~(state >> 16 >> -1029058165 + state) - 4294967260U);
    L0:
        switch (state % 6U) {
        case 0:
            break;
        case 1:
            goto L1;
        case 2:
            goto L4;
        case 3:
            goto L5;
        case 4:
            goto L8;
        case 5:
            goto L9;
        }
        // From state 36 this yields 574739241 + (36 - 574739022) = 255. The block then pops the
        // right-hand operand, so it comes off the top of the stack before L1 pops the left one.
        state = (byte) (574739241 + (state + -574739022));
        right = valueStack.Pop();
        state = (byte) ((int) (417044018U / state & 1143652501U) + state / -414495381);
        if (state >= (byte) ((179352878 == state ? 1 : 0) - state) + state) {
            goto L3;
        }
        state = (byte) (state + -810925285 - -810925158);
        goto L0;
    L1:
        state = (byte) (((ushort) (state ^ state) + 579380738) * 1603408515 ^ -1296230522);
        // This second pop gives the left operand, which is the item that sat below the right one
        // on the stack.
        leftValue = valueStack.Pop().ToObject();
    L2:
        rightValue = right.ToObject();
    L3:
        temp = (ushort) ((byte) ((uint) (-state) % 3592657849U) & -state % (-357948124 * state | state));
        result = temp >>> (ushort) (-2027426153 >> state);
        aux = (byte) (2632378483U * ((uint) (state | state) % 2291798424U));
        if (-166785610 + temp == 0) {
            goto L2;
        }
        goto L0;
    L4:
        if (leftValue == rightValue) {
            result = 1862604020 + (-1680059232 - (int) ((uint) state % (uint) aux) >> 3);
            goto L7;
        }
        if ((uint) (25632 * -(1929771060 << temp)) > (uint) (aux | -1306301439)) {
            goto L10;
        }
        state = (byte) (1633634560 * aux - -1348173869);
        goto L0;
    L5:
        state = (byte) (0 * ((aux + (-1228934498 >> aux)) % state) - -128);
        // Only a null left operand falls through to L6, where result is reassigned. A non-null
        // left operand goes straight to L7.
        if (leftValue != null) {
            goto L7;
        }
    L6:
        aux = (byte) temp;
        result = -651915226 + ((aux | ((-1976347230 < temp ? 1 : 0) > state ? 1 : 0)) >> state);
    L7:
        temp = (ushort) ((-1532156266 | (ushort) (state >>> 4)) >>> (664893479 / state >>> (aux ^ 1919192562)));
        if (((byte) temp >>> 4 & 1473109316) == ~(state << ((uint) (aux - state) < aux ? 1 : 0))) {
            goto L2;
        }
        state = (byte) (16526U ^ (uint) (state * state) % 4292289509U << (-1625160704 << -1825669101 % (-550451177 ^ temp)));
        goto L0;
    L8:
        state = (byte) (-1048257277 - (aux << 11) ^ -1048519293);
        // The pushed Int32Value carries whatever result holds when L8 runs. Result is written at
        // L3, L4 and L6, so its value here depends on which of those blocks ran last.
        valueStack.Push(new StackInterpreter.Int32Value(result));
        if ((1631243175 ^ 55095 * aux) << -1086697690 % state == 0) {
            goto L6;
        }
        state = (byte) (9 ^ state);
        goto L0;
    L9:
        state = aux;
    L10:
        ;
    }

    private void LoadByteThenLoadIntA() {
        byte byteOperand = default;
        short temp = default;
        byte aux = default;
        int intOperand = default;
        uint state = 1077176322U;
        if (state * 19358U < (uint) ~(-1381455481 / (int) state)) {
            goto L1;
        }
        state = (uint) (1930001976 + (-(int) state & -820023983));
    L0:
        switch (state % 4U) {
        case 0:
            break;
        case 1:
            goto L2;
        case 2:
            goto L4;
        case 3:
            goto L5;
        }
        state = (uint) ((int) (~state << (int) (state / (uint) (short) state)) >> (int) state ^ -1077312642);
        byteOperand = operands.ReadByteB();
    L1:
        valueStack.Push(new StackInterpreter.ByteValue(byteOperand));
        temp = (short) (-(int) (state | state / state));
        // This uint arithmetic wraps modulo 2^32 in the default unchecked context rather than
        // throwing.
        state = (state ^ 2654925825U) + 3246848782U;
        goto L0;
    L2:
        state = (uint) (temp - -1077202949);
    L3:
        intOperand = operands.ReadInt32B();
        aux = (byte) ((uint) ~(-(int) state % -232691796) % (uint) temp);
        goto L0;
    L4:
        valueStack.Push(new StackInterpreter.Int32Value(intOperand));
        if (-(temp >> aux) / -1 == ((short) (aux << aux == aux ? 1 : 0) & -1423914576)) {
            goto L3;
        }
        state = ((uint) (1285720192 ^ -(int) state) & 0U + (uint) temp / 3901010585U) - 3026232393U;
        goto L0;
    L5:
        state = 1614089219U + (2506490363U | state);
    }

    /// <summary>
    /// Reads an int operand, resolves it with ResolveToken and wraps the result in an ObjectValue.
    /// A value cast to System.Type drives the conversion of a load-copy of a stack item, and the
    /// sum of a popped int and the converted value is pushed. A second int operand is read and
    /// pushed on its own at L20. Blocks are chosen by state % 11 inside while(true): continue goes
    /// back to the switch, and only the gotos to L19 or L20 leave the loop.
    /// </summary>
    private void ConvertThenAdd() {
        StackInterpreter.StackValue current = default;
        int first = default, temp = default;
        StackInterpreter.StackValue target = default;
        sbyte small = default;
        uint mix = default;
        int second = default;
        StackInterpreter.StackValue wrapped = default, copy = default, converted = default;
        ushort state = 5142;
        state = (ushort) (-1943105876 * state + 1356492267);
        while (true) {
            switch (state % 11U) {
            case 0:
                break;
            case 1:
                goto L3;
            case 2:
                goto L4;
            case 3:
                goto L5;
            case 4:
                goto L6;
            case 5:
                goto L10;
            case 6:
                goto L14;
            case 7:
                goto L15;
            case 8:
                goto L16;
            case 9:
                goto L18;
            case 10:
                goto L19;
            }
            state = (ushort) ((2067996101 >> state) % (490581029 | state) - -1673976250 ^ 1673985332);
        L0:
            current = valueStack.Pop();
        L1:
            state = (ushort) (-348227157 * ((1527674521 << state) - -73257828 * state) | 1074804030 & (state & state));
        L2:
            temp = state % state & state;
            if ((uint) ((int) (498952602U / (uint) ~temp) * (state - state) * 20 + 1677721599) <= (uint) (temp - (temp >>> temp)) / (uint) ~temp + state % (uint) (889723572 >>> state / 1781012398)) {
                goto L11;
            }
            mix = (uint) (state / ~(temp % state) / ~(temp >>> -1298018635 + state) >>> 11);
            if (-393193287 >>> (temp ^ state / (-836805475 * state)) == 0) {
                goto L9;
            }
            state = (ushort) (56 ^ temp ^ 10125);
            continue;
        L3:
            state = (ushort) (-905969665 / ~(0 >> ((ushort) temp ^ state)) - 905953379);
            // The copy made here reaches target at L11, and target is what ConvertTo works on at
            // L14. The item in current serves only as the source of the type.
            copy = current.CopyForLoad();
            if (~-state == ((uint) ((int) mix >> temp) > mix << state ? 1 : 0) % (int) ~((uint) ((int) (mix % 1186421007U) % state) / (uint) ~temp)) {
                goto L13;
            }
            state = (ushort) ((-946047436 + (temp >> state) / 2081671051 >>> (1961740410 << -state)) - 13052489);
            continue;
        L4:
            state = (ushort) (-420397154 ^ (temp | 355940232 << state));
            // First holds the token only until L15 reuses the variable for the popped int, so L5
            // has to consume it before L15 runs.
            first = operands.ReadInt32C();
            state = (ushort) ((state + 623379101) * ((short) mix + 1612252676));
            small = (sbyte) (state + state >>> ~state ^ state | (int) mix);
            temp = 606202416 + small / -1719237205;
            continue;
        L5:
            wrapped = new StackInterpreter.ObjectValue(ResolveToken(first));
            temp = (state | -1887587112) * temp / -1;
            if ((-259530823 | state) == (875087127 | temp)) {
                goto L0;
            }
            temp >>= (ushort) (-635734770 >>> (-946340677 > small ? 1 : 0));
            state = (ushort) (24840 + (1543927825 | small));
            continue;
        L6:
            state = (ushort) ((byte) (mix ^ mix << temp) / -1404612484 - -14985);
        L7:
            current = wrapped;
        L8:
            small = (sbyte) ((uint) (1807581606 + ((temp & 36004661) << -(int) mix)) % (uint) (-649791287 << state));
            if (mix / (uint) ((-913390331 << (int) mix) + 1090641429) + mix > (uint) (-(int) mix * (1957644301 | (small < (int) mix ? 1 : 0) * state))) {
                goto L12;
            }
        L9:
            mix = (uint) temp | (uint) (-(int) (3641495322U + state)) - 1U % (uint) (-(int) mix);
            if ((uint) ((ushort) small >>> temp) >= (uint) (1169763331 % (int) (16191U * (~mix ^ state)))) {
                goto L2;
            }
            small = (sbyte) ((short) state % (ushort) (small & (int) mix));
            if ((uint) ((short) state << -1776556154 % (state + -528015359) >>> (temp << 4 ^ 1577909811 % (2541982 >>> state))) > (uint) (temp ^ -24775)) {
                goto L20;
            }
            state = (ushort) (((small & 1470711866) >>> -temp) - -11190);
            continue;
        L10:
            state = (ushort) ((724098618 >>> (int) mix > 1210034903 ? 1 : 0) * 0 - -14985);
        L11:
            target = copy;
        L12:
            if (state == 0) {
                goto L11;
            }
        L13:
            temp = 1401834141 / ~(1755904278U == mix ? 1 : 0) & (int) (mix % 893149967U);
            if ((uint) ((int) ((uint) (state >> small % (int) mix) / mix) & (int) (mix / 213003817U) >> temp) < (uint) (-((int) ((uint) temp / (uint) small) & (-1499002880 | state)) == -2 ? 1 : 0) || -1271917344 - temp == 0) {
                goto L7;
            }
            state = (ushort) ((sbyte) ~(537051526 - state) - -27438);
            continue;
        L14:
            state = (ushort) (14867 + (-1 - small));
            // Converts to the runtime type that was popped from the stack; how a failed conversion
            // is reported depends on ConvertTo.
            converted = target.ConvertTo((System.Type) current.ToObject());
            mix = 1268014747U + ((2778276410U << ((int) mix >>> (int) mix)) - 2987618340U);
            if ((temp & 109192467 ^ small + small) >= (ushort) (mix / state)) {
                goto L17;
            }
            state = (ushort) (small & 1868009814);
            state = (ushort) (((byte) state | ((uint) (-small) < 2819562247U ? 1 : 0) & (small & -326503424)) ^ 1437);
            continue;
        L15:
            state = (ushort) (-1902951114 % (378448441 << (state | -593433462)) - -1902988234);
            // The do-while body runs at least once, so the pop and both ToInt32 calls happen even
            // when the loop condition is false on its first check.
            do {
                StackInterpreter.StackValue item = converted;
                // Both sides go through ToInt32 as int, and their sum can overflow; in the
                // default unchecked context it wraps around instead of throwing.
                first = valueStack.Pop().ToInt32();
                second = item.ToInt32();
                temp = ((int) mix << 22) + (int) ((uint) small % 1991042482U % (state | mix) % 3316432273U);
            } while (((int) (3808792882U & mix) | state >>> 2) == 0);
            state = (ushort) (-1055240859 + temp);
            continue;
        L16:
            state = (ushort) ((-21961 | small) + 37185);
        // Second is assigned both at L15 and at L18. The sum pushed here and the value pushed at
        // L20 each use whichever of those assignments ran last.
        L17:
            valueStack.Push(new StackInterpreter.Int32Value(first + second));
            if ((uint) (-(int) (mix | 505721520U)) < (uint) ((-1005889634 + state > state ? 1 : 0) / ~((int) (mix + 3191441850U | 4245263018U) / (temp % 1144298509)))) {
                goto L1;
            }
            state = (ushort) ((state % 1266754619U & 3760495933U / ((mix << 0) * 3651770160U)) - 4294910164U);
            continue;
        L18:
            state = (ushort) (37119U + (uint) (0 % (int) (mix >> 15) ^ -18125) / (uint) ((int) mix ^ small));
            // This second ReadInt32C takes the next int after the token from the stream. Unless
            // L15 reassigns second first, the value is pushed unchanged at L20.
            second = operands.ReadInt32C();
            temp = (int) ((uint) (((int) mix + temp) * 121512988) % (uint) (-619483590 >> ~state)) / (2092116403 / state / small);
            if ((uint) ((int) mix ^ temp / state - -1264389624 >>> small) <= 513999497U / ~(mix / state << ~state << small)) {
                goto L8;
            }
            state = (ushort) (mix * 2385556139U ^ 2503213728U);
        }
    L19:
        state = (ushort) ((short) ~temp - -12373);
    L20:
        valueStack.Push(new StackInterpreter.Int32Value(second));
    }

    /// <summary>
    /// Stores the top of the stack into a slot chosen by a short index read from the stream, then
    /// loads that same slot and pushes it after passing it through Copy.
    /// </summary>
    private void StoreLocalThenLoadLocal() {
        sbyte shift = default;
        StackInterpreter.StackValue value = default;
        int temp = default;
        byte mask = default;
        int first = default, second = default;
        StackInterpreter.StackValue created = default;
    L0:
        while (true) {
            short index = operands.ReadInt16D();
            byte operand;
            int state = 0;
            // With state 0, the left side is (0 % 4294967295) >> 0 = 0, which is <= 0. So the
            // inner loop is entered, and its first dispatch is case 0, which pops the value.
            if ((int) ((uint) state % (uint) ~state) >> state <= state) {
                while (true) {
                    switch ((uint) state % 6U) {
                    case 0:
                        break;
                    case 1:
                        goto L1;
                    case 2:
                        goto L2;
                    case 3:
                        goto L5;
                    case 4:
                        goto L6;
                    case 5:
                        goto L7;
                    }
                    value = valueStack.Pop();
                    shift = (sbyte) (-(-(state * state)));
                    // Traced: shift is 0 here, so state becomes -217258485. As uint that is
                    // 4077708811, and 4077708811 % 6 = 1, so the next block is L1, which stores
                    // the value just popped.
                    state = shift + -217258485;
                    continue;
                L1:
                    state = shift;
                    valueStack.StoreLocal(index, value);
                    // With state and shift both 0, this gives 0 - (593005268 >> 0) = -593005268.
                    // The test below is then 0 > ..., which is false. As uint, -593005268 is
                    // 3701962028, and 3701962028 % 6 = 2, which leads to L2.
                    state = shift - ((-1482306894 & state) - -593005268 >> -(short) state);
                    if ((uint) (-2 * shift) > (uint) ~((uint) (597203083 ^ state >>> state) < 0U ? 1 : 0)) {
                        goto L0;
                    }
                    continue;
                L2:
                    operand = operands.ReadByteF();
                    shift = (sbyte) (1697622157 >> shift);
                    // The byte operand is reinterpreted as sbyte before it is wrapped, so 255
                    // becomes -1 and 128 becomes -128.
                    created = new StackInterpreter.SByteValue((sbyte) operand);
                    temp = shift;
                L3:
                    temp = ~(int) ((uint) (shift ^ shift) / ~(28194U / (uint) shift));
                L4:
                    StackInterpreter.StackValue item = created;
                    // On the traced path this pops the item below the one just stored and adds the
                    // signed byte operand to it. Both sides are read with ToInt32.
                    first = valueStack.Pop().ToInt32();
                    second = item.ToInt32();
                    mask = (byte) (-796725460 * (1798660762 % ~(~temp >> 20)));
                    // Traced: temp is -1 from L3 and mask is 0. The shift count -1 is masked to
                    // 31, and because -1649703807 is odd the shift gives int.MinValue. Since 0 <
                    // int.MinValue is false, L3 is not repeated.
                    if ((mask & 16844808) < -(-(-1649703807 << temp))) {
                        goto L3;
                    }
                    state = 0 % (int) ~((uint) (-810553801 >>> (shift >> 13)) / uint.MaxValue) ^ -351241717;
                    continue;
                L5:
                    state = -593005268 + (1997882933 >>> (2106129041 >>> state)) / (1185434139 * (-1348699206 & state) >>> (224661 << (temp & 739549356)));
                    valueStack.Push(new StackInterpreter.Int32Value(first + second));
                    shift = (sbyte) (-1624427377 | (state >>> 25) % 1787324443);
                    temp = -69 | 3 / ~(state * mask) & shift;
                    temp = ~state << temp / (shift - state);
                    index = (short) (-885508326 * -(mask >>> shift) + 65535);
                    mask = (byte) (-980919277 << state);
                    if (((uint) state > (uint) (mask >>> 0 >>> temp - state) ? 1 : 0) * 687400565 == 0) {
                        goto L4;
                    }
                    state = (mask & ((temp < state ? 1 : 0) ^ 1602852111)) - (197 | temp) - 1485233281;
                    continue;
                L6:
                    state = (1546900535 | state) - -7575661;
                    // Loads the slot again, which can be the one just written, and Copy is
                    // applied to it before the push.
                    value = valueStack.LoadLocal(index);
                    mask = (byte) (1821404562 - temp >> (temp ^ -shift));
                    state = 203400349 % temp ^ -852484038;
                }
            L7:
                state = -((sbyte) (mask | state) & state) - 1646855725;
                // The break after this push ends the method. The outer loop runs again only
                // through the goto L0 above.
                valueStack.Push(value.Copy());
            }
            break;
        }
    }

    /// <summary>
    /// Pops the right operand and then the left, reads both as floats, and pushes an Int32Value
    /// holding result at L6. At L0, state % 4 picks the comparison path (case 0), L1, L6 or the
    /// exit at L7. Unequal operands lead to L3, where a less-than test decides whether L4
    /// overwrites result.
    /// </summary>
    private void CompareSingle() {
        byte aux = default;
        float left, right;
        int result, state;
        StackInterpreter.StackValue top = valueStack.Pop();
        left = valueStack.Pop().ToSingle();
        right = top.ToSingle();
        state = 0;
        // With state 0, the low byte of -2018517984 is 32, so result starts at 32 - 32 = 0.
        result = (byte) (-2018517984 >>> state) - 32;
        // Every term is 0 when state is 0, because 0 / ~0 is 0 / -1 = 0. The jump to L4 is
        // skipped, and the first dispatch goes through case 0 to the comparison.
        if (((state & (-1575197917 == state ? 1 : 0)) * state | state / ~state) != 0) {
            goto L4;
        }
    L0:
        switch ((uint) state % 4U) {
        case 0:
            break;
        case 1:
            goto L1;
        case 2:
            goto L6;
        case 3:
            goto L7;
        }
        // If either float is NaN, != is true and < is false, so NaN operands reach L3 and then
        // skip L4, the same route as left greater than right. The values -0.0f and 0.0f compare
        // equal here.
        if (left != right) {
            goto L3;
        }
        do {
            aux = (byte) (state >>> 14);
            result = 1872353324 + (int) (aux / 2718420651U / (uint) ~aux) % -1467276265;
        } while ((int) ((uint) (state << state ^ -2119644999 ^ 489266716 & aux / ~aux) / (uint) (state + 1983469323)) > -333398746 % (state | 996906357) * 1492128380);
        state = -1331623659 + aux;
        goto L0;
    L1:
        state = ~(state >>> (0 << 1167953815 + aux)) - 1331623658;
    L2:
        goto L5;
    L3:
        float leftCopy = left;
        float rightCopy = right;
        aux = 0;
        if (!(leftCopy < rightCopy)) {
            goto L5;
        }
    L4:
        result = ~(state + aux) + -482689127;
    L5:
        aux = (byte) ((int) (3724987945U % ~((byte) state % (uint) ~-aux)) / ~(24139587 & (state & state)));
        if (~(aux | -487008703) == 0) {
            goto L3;
        }
        state = ((int) ((uint) (-state) / 1U) ^ -343775453) - 230877801;
        goto L0;
    L6:
        state = 574653253 ^ ~state;
        valueStack.Push(new StackInterpreter.Int32Value(result));
        if ((state - -419081545) * (1506119914 & aux) == 0) {
            goto L2;
        }
        state = -251063 ^ (state | 678700158);
        goto L0;
    L7:
        state = 850030531 ^ 1528979596 + state;
    }

    /// <summary>
    /// Reads a 16-bit operand with ReadInt16E and pushes it as an Int16Value, with no other change
    /// to the stack.
    /// </summary>
    private void LoadInt16Constant() {
        short operand = operands.ReadInt16E();
        valueStack.Push(new StackInterpreter.Int16Value(operand));
    }

    /// <summary>
    /// Pops a value and stores it into a slot given by a short index read from the stream; there is
    /// also a path that loads the slot and pushes it after passing it through Copy.
    /// </summary>
    private void StoreLocalD() {
        int temp = default;
        ushort aux = default;
        short index = default;
        StackInterpreter.StackValue value = default;
        short state = 2312;
        // The first term is 0, and the shift count 2312 is masked to 8. The test is therefore 0 -
        // ((2312 | 180069168) >> 8) + 2312, which is not 0, so L5 is not entered here.
        if ((int) ((uint) (state - state) % 563519551U) - ((state | 180069168) >> state) + state == 0) {
            goto L5;
        }
        state = (short) (4189042230U % (uint) ~((-state ^ -2059977040) << ~(int) ((uint) state / (uint) state)) - 4189014139U);
    L0:
        switch ((uint) state % 7U) {
        case 0:
            break;
        case 1:
            goto L1;
        case 2:
            goto L2;
        case 3:
            goto L3;
        case 4:
            goto L6;
        case 5:
            goto L7;
        case 6:
            goto L9;
        }
        // State - state binds before ^, so this always sets state to 0 ^ 2312 = 2312.
        state = (short) (state - state ^ 2312);
        // The index is read from the stream before the value is popped, just as in StoreLocalThenLoadLocal.
        index = operands.ReadInt16F();
        aux = (ushort) ((((uint) state < 2267838377U ? 1 : 0) & 219732635) > state ? 1 : 0);
        if ((state | 1622816146) == 0) {
            goto L8;
        }
        state = (short) (21141 ^ aux);
        goto L0;
    L1:
        state = (short) (-38308169 ^ ((aux + state | 1972767630 | -843628737) ^ aux + aux));
        value = valueStack.Pop();
        aux = (ushort) (aux & -aux | ~state / ((int) (3777063615U % (uint) ~aux) * state));
        goto L0;
    L2:
        valueStack.StoreLocal(index, value);
        if ((uint) ((int) (2970382002U / (uint) state / 2425375543U / (uint) (-1207225079 << aux)) - (2021970180 >> (-675870841 | aux))) < (uint) (1418652421 == aux * (aux | 2013815226) ? 1 : 0) % ((uint) (state & state) % (uint) ~aux)) {
            goto L10;
        }
        state = (short) (182 * aux + 25994);
        goto L0;
    L3:
        state = (short) (-23552 + (state & 1688134968));
    L4:
        valueStack.Pop();
        if ((uint) (17104 >> (aux > 548453405 ? 1 : 0) % -366641128) >= (uint) (-1904059106 >> (int) ((uint) state % 1099526568U)) / (uint) state - 1788890499U) {
            goto L10;
        }
    L5:
        temp = ((int) (aux % ~(aux / (uint) ~aux)) < -1442580089 ? 1 : 0) | (int) ((uint) (-1927306051 - state) / (uint) ~aux);
        if ((uint) (temp / state) / (uint) ~temp != 0U) {
            goto L4;
        }
        temp = (int) ((uint) (aux >> (int) ((uint) state / 1228880439U)) / (uint) ~(aux << 25)) - (temp | -1841422061);
        index = (short) ((int) (2666952178U / (uint) (temp | 1829317667 & aux)) + -1);
        if (temp >>> ((state >> 24) / ~aux ^ 1311826990) < (40226 | (aux == -735314900 ? 1 : 0)) - (temp | (aux >>> state | 1376019106))) {
            goto L4;
        }
        state = (short) ((uint) (temp % (-307750248 >>> temp) - (short) (3817652653U / (uint) state)) / (uint) ((254222600 >> temp) - 128) - 4294953415U);
        goto L0;
    L6:
        state = (short) (aux * 0 ^ 2312);
        // The slot is loaded with the same index variable that StoreLocal used at L2.
        value = valueStack.LoadLocal(index);
        aux = (ushort) (-((int) (3845861525U % ~(aux % (uint) ~aux)) | state));
        if ((1611860488 & aux >> 11) + temp == (ushort) ((state & -1835837293) - 0)) {
            goto L10;
        }
        state = (short) (((int) ((uint) (285292452 == state ? 1 : 0) % 4254533773U) ^ -900879505 * temp) - 641780888);
        goto L0;
    L7:
        state = (short) (2308U + ~(4294967291U ^ (uint) temp % (uint) temp));
    L8:
        valueStack.Push(value.Copy());
        if ((941708211 & state) == temp + (int) (378471586U ^ 3467715212U - aux / (uint) temp)) {
            goto L2;
        }
        state = (short) ((-225907400 >> state) + 908203);
        goto L0;
    L9:
        state = (short) ((-139443062 ^ state) + 139454710);
    L10:
        ;
    }

    /// <summary>
    /// Reads a byte operand and an int operand, in that order, and pushes an item for each; the
    /// layout is the same as in LoadByteThenLoadIntA.
    /// </summary>
    private void LoadByteThenLoadIntB() {
        ushort aux = default;
        sbyte mix = default;
        int intOperand = default;
        byte byteOperand;
        int state;
        do {
            // State is reset to the same constant on every pass, so the loop condition has the
            // same value each time. Each pass consumes one byte from the operand stream.
            byteOperand = operands.ReadByteC();
            state = 1155395438;
        } while ((uint) ~(-1181341539 + ((int) ((uint) state % 1703563803U) + state * 1897492755)) <= (uint) (state % state & 835604480 % state >>> (-1406329548 << state >>> 31)));
        state = (short) ((byte) state >>> (int) ((uint) state % ~((uint) state % (uint) state))) - -932221600;
        while (true) {
            switch ((uint) state % 4U) {
            case 0:
                break;
            case 1:
                goto L1;
            case 2:
                goto L2;
            case 3:
                goto L3;
            }
            state = 2031661745 + (-1808487907 << ((int) ((uint) state % (uint) state) ^ 20884320)) % (-(int) ((uint) state % (uint) state) ^ state);
        L0:
            valueStack.Push(new StackInterpreter.ByteValue(byteOperand));
            mix = (sbyte) (3106413326U % (uint) ~(state == (int) ((uint) state % (uint) state) ? 1 : 0) / (uint) ~state);
            state = -248866795 + -(47 == state ? 1 : 0) / 2077340400;
            continue;
        L1:
            state = 388159768 ^ (1409234550 >> (mix | mix & -224876655)) - (mix * state - (sbyte) (-727666544 & mix));
            intOperand = operands.ReadInt32D();
            aux = (ushort) state;
            continue;
        L2:
            valueStack.Push(new StackInterpreter.Int32Value(intOperand));
            if ((int) ((uint) (-905346935 * mix) / 2131142658U - 1889863959U) % 378114239 < ~(-1799847277 + aux * aux)) {
                goto L0;
            }
            state = (((68969480 | aux) ^ -893396068) + aux << (mix >> 13) + -aux) - 14004333;
        }
    L3:
        state = 0 + state - 1271685157;
    }

    /// <summary>
    /// Pops the right operand at L1 and the left at L3, and reads each as a long, either directly
    /// or as an int widened to long. It compares them and pushes an Int32Value of result from L16.
    /// At L0, state % 9 selects blocks: L10 tests equality, and L13 falls into L14 only when left
    /// is smaller.
    /// </summary>
    private void CompareInt64C() {
        StackInterpreter.StackValue leftItem = default;
        long left = default;
        StackInterpreter.StackValue rightItem = default;
        short temp = default;
        int result = default;
        long right = default;
        int state = 11493297;
        // Since 11493297 % 32 = 17, the low 5 bits of state * state are 289 % 32 = 1, so the shift
        // count is 1. The nonzero result divided by -1 stays nonzero, and the jump to L11 is
        // skipped.
        if ((1133769498 >> state * state) / -(int) ((uint) state / (uint) state) == 0) {
            goto L11;
        }
    // The digits of 11493297 sum to 36, so 11493297 % 9 = 0. Case 0 breaks out of the switch and
    // falls into L1, so the right operand is popped first.
    L0:
        switch ((uint) state % 9U) {
        case 0:
            break;
        case 1:
            goto L2;
        case 2:
            goto L4;
        case 3:
            goto L7;
        case 4:
            goto L8;
        case 5:
            goto L10;
        case 6:
            goto L13;
        case 7:
            goto L16;
        case 8:
            goto L17;
        }
    L1:
        rightItem = valueStack.Pop();
        if (state >> (1453060372 >>> state) == state * -1994661570) {
            goto L14;
        }
        state = state + -1954142831 ^ 1753304805;
        goto L0;
    L2:
        state -= -469406730;
    L3:
        leftItem = valueStack.Pop();
        // Items of the G8BAC79D kind are read through ToInt32 as int and then widened to long;
        // all other items are read as long through ToInt64.
        if (StackInterpreter.StackValue.G8BAC79D == ~(-358875083 & state) - -9175094) {
            goto L5;
        }
        state = state + (int) ((uint) (1327434280 + state) / (uint) (state + state)) >>> ((state & -89960181) << 0);
        if ((state + -1128392910 ^ state) >>> 24 == 0) {
            goto L11;
        }
        state = -1290022096 + ((state < 53130 ? 1 : 0) ^ state >> state);
        goto L0;
    L4:
        state = 5746678 + (-452984832 >> (state / (1024326303 % state) | 810985450));
        // Widening from ToInt32 keeps the sign, so an int -1 becomes the long -1 and compares the
        // same as a long -1.
        long leftRaw = leftItem.ToInt64();
        goto L6;
    L5:
        leftRaw = leftItem.ToInt32();
        state -= 5746620;
    L6:
        left = leftRaw;
        state = -1425186547 | state;
        state = (-929150546 ^ state) - -484823261;
        goto L0;
    L7:
        state = -1419776004 + ((uint) (1844117369 >> state) < (uint) state ? 1 : 0);
        long rightRaw;
        // The choice between ToInt64 and ToInt32 depends on comparing the static
        // StackValue.G8BAC79D with a number computed from state. RightItem itself is not inspected
        // by this test.
        if (StackInterpreter.StackValue.G8BAC79D != (-1437595642 ^ -(state >>> (int) (1470196641U % (uint) state)) >> (state * state | state) + -(byte) state)) {
            rightRaw = rightItem.ToInt64();
            goto L9;
        }
        state = (state & (int) (1564009745U / (uint) state) % -1297067376) - (state ^ (int) (2467108398U / (uint) state) | -1197918672);
        if (state % 1 > ((int) ((uint) state / (uint) state) < -state << 23 ? 1 : 0) / (state << state)) {
            goto L3;
        }
        state = (state % state / 976575265 >> state % (-96647900 | state) >> 0) - -597960202;
        goto L0;
    L8:
        state = (state >>> (int) ((uint) state % (uint) state) >> ((int) (1236575131U % (uint) state) - state >>> -591510372 * (931150994 | state))) - -1142947843;
        rightRaw = rightItem.ToInt32();
        state -= -1732243450;
    L9:
        right = rightRaw;
        temp = (short) (state * 740);
        result = (int) (732959253U % (uint) (-state) / (uint) (temp - (state + 1686349502)) % 2324161069U);
        state = (25323 % ~(temp == 60214820 ? 1 : 0) ^ -4555877) >> (state | state);
        if ((int) ((uint) state % 3666385837U % (uint) (sbyte) (-temp)) / state > 204033462 - (state == state / state ? 1 : 0) % 2103925704) {
            goto L11;
        }
        state = ((uint) temp % 1185487415U < (uint) ((uint) (temp / 1972539059) < (uint) (-626632650 >> state * 310899609) ? 1 : 0) ? 1 : 0) - 226256588;
        goto L0;
    L10:
        state = -45 ^ (sbyte) (state >> 26 & -1355769041);
        // The comparison uses the full 64-bit values, so operands that differ only above the low
        // 32 bits still count as unequal.
        if (left != right) {
            goto L12;
        }
        result = (temp ^ 74) - 501180901;
    L11:
        goto L15;
    L12:
        if (1943202514 % (temp % 1797955715 | (int) (1527744508U * ((uint) state / (uint) state))) == 0) {
            goto L1;
        }
        state = (sbyte) temp % (int) ~((uint) temp / (uint) state >> 0) - -2047551882;
        goto L0;
    L13:
        state = (-1114243826 & state) - (int) ((uint) (-state % (temp >> state)) % (uint) (-38217670 | -869226869 + state)) - 935133524;
        // When left is greater than or equal to right, this skips L14 and keeps the result set
        // earlier. Only left < right falls through to the assignment at L14.
        if (left >= right) {
            goto L15;
        }
    L14:
        result = ~temp ^ -331875793;
    L15:
        state = ((uint) (temp >> (state ^ temp)) > (uint) temp ? 1 : 0) / temp;
        state = temp * 5773650 - -1450642251;
        goto L0;
    L16:
        state = (int) ((uint) (temp / state) / (uint) temp);
        // Result here is whichever of the assignments at L9, L10 or L14 ran last before L16.
        valueStack.Push(new StackInterpreter.Int32Value(result));
        if ((uint) (~state - 246500242) <= (uint) ((int) ((uint) ((state | state) == temp ? 1 : 0) / 2343532430U) / temp)) {
            goto L5;
        }
        state = ((uint) state % (uint) temp == 2886367915U ? 1 : 0) + -1975042048 + ((state > (state < state ? 1 : 0) ? 1 : 0) | -1383811053 & -1977913437 << temp) ^ 559277361;
        goto L0;
    L17:
        state = temp + 18604;
    }
}
