public partial class MethodInterpreter
{
    /// <summary>
    /// Runs a switch loop in which step names the current state and state -1 picks the next one
    /// from flow % 10. States pass values to one another only through the locals above. States 20
    /// and 0 pop two ints and push a result. States 1 to 3 read index and copy that local. States 6
    /// and 9 combine a popped int with the copy, and states 10 and 12 combine another popped int
    /// with that result. States 16 and 18 store the last result in the slot. The returns in states
    /// 8 and 18 are the only exits.
    /// </summary>
    private void A018D7AC()
    {
        ushort mix = 0;
        int left = 0, right = 0;
        short index = 0;
        StackValue stored = null, copy = null, combined = null, result = null;
        StackValue top;
        // The next line depends only on this constant, so the first dispatch picks the same state
        // on every call; nothing read from the frame feeds flow yet.
        int flow = -1771162143;
        flow = -1818767456 + ((sbyte)((uint)flow % (uint)(2306879 ^ flow)) >> ~flow * (flow << -1111582064 / flow));
        // A step of -1 means the dispatcher. Each case sets step and then breaks out of the switch
        // only, so the enclosing while loop runs the chosen state on its next pass.
        int step = -1;

        while (true)
        {
            switch (step)
            {
                case -1:
                    // Casting to uint keeps the remainder in 0..9 even when flow is negative; for
                    // flow = -1 the uint value 4294967295 leaves remainder 5 and selects state 9.
                    switch ((uint)flow % 10u)
                    {
                        case 1u: step = 0; break;
                        case 2u: step = 1; break;
                        case 3u: step = 2; break;
                        case 4u: step = 5; break;
                        case 5u: step = 9; break;
                        case 6u: step = 10; break;
                        case 7u: step = 11; break;
                        case 8u: step = 16; break;
                        case 9u: step = 17; break;
                        // Remainders 1 to 9 are all listed above, so only remainder 0 reaches this
                        // default and state 20.
                        default: step = 20; break;
                    }
                    // This break ends the outer switch; the breaks inside the inner switch only
                    // leave that inner switch.
                    break;

                // Two values are taken. The first Pop result (top) becomes right and the
                // second becomes left. Both are complemented so that later states get NOR from &
                // and NAND from |.
                case 20:
                    flow = (int)((uint)(flow << (flow | 1444919171)) >> (ushort)((flow | flow) - -1407405673)) - 1776298333;
                    top = frame.Pop();
                    left = ~frame.Pop().ToInt32();
                    right = ~top.ToInt32();
                    // When this holds, control goes straight to state 6 with flow unchanged and
                    // the dispatcher is skipped; otherwise flow is reset and the dispatcher picks
                    // again.
                    if ((int)((uint)flow / (uint)~(-854337110 % flow * -451058654 & 0 >> (flow >> flow))) >= (int)((uint)(755696044 >> (2730215478u > (uint)flow ? 1 : 0)) / 3241274159u) - flow)
                    {
                        step = 6;
                        break;
                    }
                    flow = 1739272891 + (flow ^ flow) / flow;
                    step = -1;
                    break;

                case 0:
                    flow = -917019836 - flow - -885130584;
                    // Worked case: with 10 on top and 12 under it, right is -11 and left is -13.
                    // -13 & -11 is -15, which is ~(12 | 10) = ~14.
                    frame.Push(new Int32Value(left & right));
                    // The short cast keeps only the low 16 bits with sign extension, so flow lies
                    // in -32768..32767 after this line.
                    flow = (short)((uint)(flow + 1304311427 + flow) % (uint)((flow << flow) - 1898114095));
                    // A nonzero test jumps to state 3, which calls Copy on stored; stored is still
                    // null there unless state 2 has already run.
                    if ((int)(2468529076u / (uint)(sbyte)(flow - -2084954208)) / (flow % 176303526) != 0)
                    {
                        step = 3;
                        break;
                    }
                    flow = -flow >> ((-1895060674 | flow) < -130225508 % flow ? 1 : 0) - -315390030 * flow ^ -1272721477;
                    step = -1;
                    break;

                case 1:
                    flow = -42233405 + ((0 << flow) - ((flow & flow | -914873730) - (flow >> 15) / flow));
                    // index is a short read through instructions. It picks the slot that GetLocal
                    // loads and SetLocal writes.
                    index = instructions.ReadShort1();
                    flow *= (int)((uint)(-1145309525 / (-591612775 << flow)) / (uint)(flow << 13));
                    flow = ((int)((uint)(flow / -1835161328) / 2537274275u) & (flow | flow - flow) * (flow % 1949450667)) - 1675453633;
                    step = -1;
                    break;

                case 2:
                    flow = 1108589972 * (flow % flow - (flow + flow)) ^ -681084632;
                    // index is still 0 here unless state 1 has run, in which case it holds the
                    // operand read there.
                    stored = frame.GetLocal(index);
                    flow = (int)((uint)(flow | 0) / (uint)~(flow | flow));
                    // mix keeps the low 16 bits of flow. Later states test it, and state 13 folds
                    // flow into index under a test on mix, so this line affects both branches and
                    // the slot that is written.
                    mix = (ushort)flow;
                    step = 3;
                    break;

                case 3:
                    copy = stored.Copy();
                    // C# masks an int shift count to its low five bits, so the large shift amounts
                    // in these expressions act as counts 0..31.
                    flow = (flow ^ 1268963225) >> ((mix >> flow | mix * -1926872959) << (int)((uint)(mix ^ -266197328) >> 22));
                    if ((int)(mix % (uint)~(mix >> 11)) / -609781072 != 0)
                    {
                        step = 13;
                        break;
                    }
                    step = 4;
                    break;

                case 4:
                    mix = (ushort)flow;
                    if (2108892162 % flow % -1750459088 == 0)
                    {
                        step = 12;
                        break;
                    }
                    flow = 30551378 ^ flow - 1058513421 >> ((uint)(-flow) > 1941999469u ? 1 : 0);
                    step = -1;
                    break;

                case 5:
                    flow = (flow ^ flow / -1523453637) + 1141579781;
                    step = 6;
                    break;

                case 6:
                    // copy must already be set by state 3, or ToInt32 is called on null. Worked
                    // case: a popped 6 and a copy holding 3 give left -7 and right -4.
                    left = ~frame.Pop().ToInt32();
                    right = ~copy.ToInt32();
                    step = 7;
                    break;

                case 7:
                    if ((int)((uint)flow % (uint)flow) / 908883512 >= ((25920411 << flow) - mix ^ (int)((uint)(1346194494 ^ flow) / uint.MaxValue)))
                    {
                        step = 13;
                        break;
                    }
                    step = 8;
                    break;

                case 8:
                    if (~(flow % (mix | -718477301) % 1) == 0)
                    {
                        step = 4;
                        break;
                    }
                    if (-3 * mix <= (-mix ^ ~(-477191247 ^ mix)))
                    {
                        return;
                    }
                    step = -1;
                    break;

                case 9:
                    // With left -7 and right -4 from state 6, combined holds -7 | -4 = -3, which
                    // is ~(6 & 3).
                    combined = new Int32Value(left | right);
                    flow = 313255942 | (short)(-1465050822 / flow + -1247574395);
                    // mix is widened to uint here, so the right side is at most 65535.
                    if ((uint)(flow - -1429917855) <= mix)
                    {
                        step = 7;
                        break;
                    }
                    flow = (byte)((3182613779u > (uint)flow ? 1 : 0) / ~(~flow < flow ? 1 : 0));
                    flow = (byte)(flow + mix) ^ 464318465;
                    step = -1;
                    break;

                case 10:
                    flow = (sbyte)(1485329058u % (uint)(flow - mix)) - -91;
                    // A third value is taken from the stack and paired with combined from state 9,
                    // which must be set first, or ToInt32 runs on null.
                    left = ~frame.Pop().ToInt32();
                    right = ~combined.ToInt32();
                    flow = (-836092414 * (mix == 2007467013 ? 1 : 0) ^ flow) - flow;
                    if ((uint)(1045843 * flow) % (uint)~(mix > 1462912545 ? 1 : 0) % (uint)(~(sbyte)flow + ((mix >> 4) - flow)) != 0u)
                    {
                        step = 18;
                        break;
                    }
                    flow = (int)((uint)~(mix + -1480629344) >> 30);
                    flow = (int)(mix / uint.MaxValue) - -1915491977;
                    step = -1;
                    break;

                case 11:
                    flow = (flow ^ 2101076620) - 253228036;
                    step = 12;
                    break;

                case 12:
                    // result uses whichever state last set left and right. After state 10 it is
                    // the NAND of the third popped value and combined. After state 6 it is the
                    // NAND of the popped value and copy.
                    result = new Int32Value(left | right);
                    step = 13;
                    break;

                case 13:
                    // mix is at most 65535, so mix / 3220107247u is 0 and the unsigned test always
                    // holds. Each pass through state 13 therefore replaces index with a value
                    // built from flow, and state 18 then writes to that slot rather than the one
                    // read in state 1.
                    if ((uint)(-(mix + mix)) >= mix / 3220107247u)
                    {
                        index = (short)(327233295 + (flow ^ -327167762));
                    }
                    step = 15;
                    break;

                case 15:
                    // The byte cast limits mix to 0..255 from this point on.
                    mix = (byte)~flow;
                    if ((uint)(1092679220 ^ flow ^ -1880164410 >> flow % mix) % 4u >= (uint)((int)(479700401u % (uint)~(mix / 2025625777) % 1262213420u) >> (flow == (int)(2418342435u % (uint)~(mix >> 8)) ? 1 : 0)))
                    {
                        step = 8;
                        break;
                    }
                    if ((uint)flow % 83u % ((uint)(mix % -670168399) % ~(3726496015u / (uint)~(flow ^ flow))) == 0u)
                    {
                        step = 12;
                        break;
                    }
                    flow = 1779295928 + (0u < (uint)(flow / 862548592) ? 1 : 0);
                    step = -1;
                    break;

                case 16:
                    flow = ((flow | mix * 2055427214) & -71884885) / ~((3166397061u < (uint)(flow << flow) ? 1 : 0) % 320076324) - 368769367;
                    // stored now refers to result, so state 18 writes result back. If state 12 has
                    // not run, result is null, and so is stored.
                    stored = result;
                    if ((uint)(-526257009 + mix) <= (uint)(-(int)(1u % (uint)flow)))
                    {
                        step = 15;
                        break;
                    }
                    flow = (flow >> (1603437846 & mix)) % -1363340274 - -1378829599;
                    step = -1;
                    break;

                case 17:
                    flow = (flow ^ -720884428) >> 807323455 / (mix % -1207322099) - 1581759181 ^ -62;
                    step = 18;
                    break;

                case 18:
                    // This writes stored to slot index and ends the call, one of the two exits
                    // from the loop.
                    frame.SetLocal(index, stored);
                    return;
            }
        }
    }

    /// <summary>
    /// Takes two ints from the stack on entry, then runs a switch loop in which state -1 picks the
    /// next step from flow % 10. State 0 forms the NOR of the two ints. States 1 and 3 take another
    /// value and add it to that result. States 4 and 9 read a slot number and store into it. States
    /// 10 and 14 resolve an int operand into an ObjectValue, and state 17 pushes a StaticFieldValue
    /// made from value. The return for remainder 9 in the dispatcher and the return in state 2 are
    /// the only exits.
    /// </summary>
    private void I79F1AB8()
    {
        short twist = 0;
        ushort shift = 0;
        short fold = 0, index = 0;
        StackValue value = null, current = null, created = null;
        // These pops run before any state, so every call removes two values from the stack
        // whichever path follows.
        StackValue top = frame.Pop();
        int first = ~frame.Pop().ToInt32();
        int second = ~top.ToInt32();
        ushort flow;

        // The body runs once: flow is 1, 1 % 1 is 0, and 1 < 0 is false.
        do
        {
            flow = 1;
        }
        while ((uint)flow < (uint)(ushort)(1 % flow));

        // With flow 1, flow >> flow is 0, so the divisor is ~0 = -1 and the quotient is -1. Then
        // -1 ^ -1201 gives 1200, and 1200 % 10 is 0, so the first dispatch goes to state 20.
        flow = (ushort)(flow / ~((flow >> flow) * (16146 >> flow)) ^ -1201);
        int step = -1;

        while (true)
        {
            switch (step)
            {
                case -1:
                    switch (flow % 10u)
                    {
                        case 1u: step = 3; break;
                        case 2u: step = 4; break;
                        case 3u: step = 7; break;
                        case 4u: step = 9; break;
                        case 5u: step = 10; break;
                        case 6u: step = 13; break;
                        case 7u: step = 16; break;
                        case 8u: step = 17; break;
                        // Remainder 9 ends the call from the dispatcher itself, without running
                        // any further state.
                        case 9u: return;
                        default: step = 20; break;
                    }
                    break;

                case 20:
                    // With flow 1200, 1200 / 1656032657u is 0, so the shift is by 0 and
                    // -1801686094 ^ -1801686093 leaves 1; flow is 1 when state 0 starts.
                    flow = (ushort)(-1801686094 >> (int)(flow / 1656032657u) * flow ^ -1801686093);
                    step = 0;
                    break;

                case 0:
                    // first and second were complemented on entry, so this is the NOR of the two
                    // popped ints; 10 on top and 12 under it give -15.
                    current = new Int32Value(first & second);
                    twist = (short)(193287192 & flow);
                    twist = (short)(flow * (twist << twist));
                    if ((uint)(1605688249 >> (-844726734 ^ flow)) / flow / 2240934799u < (uint)((int)(1989453568u % (uint)(flow - -twist)) >> flow + (1 & twist)))
                    {
                        step = 5;
                        break;
                    }
                    step = 1;
                    break;

                case 1:
                    // Unlike the entry pops, this value is not complemented. first takes the int
                    // of current, so state 3 adds the new value to it: a popped 20 with current at
                    // -15 gives created 5.
                    second = frame.Pop().ToInt32();
                    first = current.ToInt32();
                    step = 2;
                    break;

                case 2:
                    if ((1437190067 >> (1946576029 ^ flow)) % ~twist / flow > twist + 1332569820)
                    {
                        return;
                    }
                    if ((2684712116u / flow * 3938439055u >> twist) + flow == 0u)
                    {
                        step = 5;
                        break;
                    }
                    if ((flow & (twist < flow ? 1 : 0)) + -1693563090 == 0)
                    {
                        step = 6;
                        break;
                    }
                    step = -1;
                    break;

                case 3:
                    // C# int addition wraps on overflow unless the code is built in a checked
                    // context.
                    created = new Int32Value(second + first);
                    shift = (byte)((uint)twist >> (-2037897307 ^ (twist ^ 429059089)));
                    if ((uint)(-1819342330 / ~((int)(flow / 2064123557u) >> flow)) >= (uint)((int)(shift % (uint)~(flow % flow)) ^ (2006328207 >> flow + -1282114513 ^ (twist ^ -670989399))))
                    {
                        step = 8;
                        break;
                    }
                    flow = (ushort)(29833 ^ ((flow & -468784215 / ~twist) << -1332812668 % ~shift / ~twist) % -1501801121);
                    step = -1;
                    break;

                case 4:
                    flow = (ushort)(450426104 ^ (450421873 | flow));
                    // index comes from ReadShort10 and picks the slot written in state 9.
                    index = instructions.ReadShort10();
                    step = 5;
                    break;

                case 5:
                    fold = (short)~(shift << twist);
                    step = 6;
                    break;

                case 6:
                    if ((int)(3292912271u % (uint)~shift) == ((ushort)fold > 3833860392u ? 1 : 0) % 8388607)
                    {
                        step = 14;
                        break;
                    }
                    if (((uint)twist < (uint)fold ? 1 : 0) + 447564216 == 0)
                    {
                        step = 5;
                        break;
                    }
                    flow = (ushort)((420564903 & flow) - -28312);
                    step = -1;
                    break;

                case 7:
                    flow = (ushort)((-1909504621 % ~((int)(shift % (uint)~shift) % -98992577) ^ flow) - 28312);
                    step = 8;
                    break;

                case 8:
                    // value carries created on to state 9, which stores it, and to state 17, which
                    // pushes it.
                    value = created;
                    fold = (short)((int)(3214219439u % (uint)~shift % 3565697084u % 853245952u) >> (int)(shift % (uint)~(305891471 & twist)));
                    if (flow / ~shift / (int)~(3333185190u / (uint)~shift) == 0)
                    {
                        step = 15;
                        break;
                    }
                    flow = (ushort)(708481197 + (flow & -1542327675 | 111804970 - -(shift + -820252743)));
                    step = -1;
                    break;

                case 9:
                    flow = (ushort)(-((-1290777213 == fold ? 1 : 0) + 1512331158) ^ -1512331157);
                    // index is 0 unless state 4 has read it, and value is null unless state 8 or
                    // state 16 has set it.
                    frame.SetLocal(index, value);
                    if ((-710354145 | (short)flow) / (shift ^ 336752189 | 1932567819) % ~-(shift + shift) > fold + 602695875)
                    {
                        step = 5;
                        break;
                    }
                    flow = (ushort)(1574980793 + (1360024614 << (int)(3316066590u / (uint)(-618128069 << (shift ^ -1432348671)))));
                    step = -1;
                    break;

                case 10:
                    flow = (ushort)(fold ^ -26450);
                    // first is replaced by an int operand here, and state 14 wraps ResolveToken of it
                    // in ObjectValue.
                    first = instructions.ReadInt8();
                    step = 11;
                    break;

                case 11:
                    flow = (ushort)((fold << 7) / 1778976391);
                    step = 12;
                    break;

                case 12:
                    flow = (ushort)(shift >> ((uint)(1401685544 % fold) < (uint)fold / (uint)~twist ? 1 : 0) | -1207353929);
                    if (flow * -1488668572 == 0)
                    {
                        step = 1;
                        break;
                    }
                    shift = (ushort)(-830392522 << (int)(shift % 1485755407u));
                    flow = (ushort)(1241538577 + shift - 1241548955);
                    step = -1;
                    break;

                case 13:
                    flow = (ushort)(23270u ^ (uint)(fold / ~(twist & -642864599)) % (uint)(1513230603 | (-1683008218 & shift) % flow));
                    step = 14;
                    break;

                case 14:
                    // first holds the operand from state 10 unless state 1 has run since then and
                    // replaced it with the int of current.
                    current = new ObjectValue(ResolveToken(first));
                    if ((uint)(11133844 | flow) <= (uint)(-(-157477061 == flow ? 1 : 0) & twist))
                    {
                        step = 11;
                        break;
                    }
                    step = 15;
                    break;

                case 15:
                    fold = (short)(twist % 146304313);
                    flow = (ushort)(-1239718480 | twist & 1629697798 - ~flow);
                    if (shift % ~fold * 1747439410 + -703742577 + flow == 0)
                    {
                        step = 0;
                        break;
                    }
                    flow = (ushort)((-1951320143 * twist ^ -fold) - -41867);
                    step = -1;
                    break;

                case 16:
                    flow = (ushort)(2896398861u * (flow % 4162796173u >> shift) + (uint)(flow > 3775891847u ? 1 : 0) - 4294941264u);
                    // current is either the Int32Value from state 0 or the ObjectValue from state
                    // 14, whichever state set it last.
                    value = current;
                    if ((uint)(159u > 2973136271u / flow ? 1 : 0) < (uint)fold)
                    {
                        step = 2;
                        break;
                    }
                    flow = (ushort)((int)((uint)(~fold - -1035705356) % (uint)~fold) - (int)(839220625u / flow + 1369033000u) / ~(twist << fold) - -1890223601);
                    step = -1;
                    break;

                case 17:
                    flow = (ushort)(flow % 1814036126u / flow - 4294941265u);
                    // Pushes a StaticFieldValue built from value and this MethodInterpreter instance. value must
                    // already be set by state 8 or 16.
                    frame.Push(new StaticFieldValue(value.ToObject(), this));
                    // 1351514127 has bits set, so an OR with it is never 0. This branch is never
                    // taken, and state 17 always goes back to the dispatcher.
                    if ((twist | 1351514127) == 0)
                    {
                        step = 12;
                        break;
                    }
                    flow = (ushort)(16649 + twist);
                    step = -1;
                    break;
            }
        }
    }

    /// <summary>
    /// Switch loop in which state -1 picks the next step from flow % 6. State 0 reads a byte and
    /// state 1 wraps it in a ByteValue. State 2 reads a slot number, state 3 moves the wrapper into
    /// value, and state 5 stores value in that slot. State 6 reads an int operand and state 7
    /// pushes it. The return in state 8 is the only exit.
    /// </summary>
    private void G60AA235()
    {
        byte code = 0;
        short index = 0;
        StackValue value = null;
        int number = 0;
        StackValue wrapped = null;
        byte flow = 147;
        // From 147, ~flow as a uint is 4294967148, and the shift count 147 * 147 = 21609 is masked
        // to 9, giving 8388607. The xor with 8388451 gives 156, and 156 % 6 = 0 sends the first
        // dispatch to state 20.
        flow = (byte)((int)((uint)~flow >> flow * flow) ^ 8388451);
        int step = -1;

        while (true)
        {
            switch (step)
            {
                case -1:
                    switch (flow % 6u)
                    {
                        case 1u: step = 2; break;
                        case 2u: step = 4; break;
                        case 3u: step = 6; break;
                        case 4u: step = 7; break;
                        case 5u: step = 8; break;
                        default: step = 20; break;
                    }
                    break;

                case 20:
                    flow = (byte)(((flow | -10845) & 1831782444) - 1831780249);
                    step = 0;
                    break;

                case 0:
                    code = instructions.ReadByte4();
                    step = 1;
                    break;

                case 1:
                    if ((int)(1857958926u * (3909932945u / flow + 494961832u)) % (int)((uint)(-869758563 ^ flow + -1750390385) % (uint)(flow & -535341818)) <= -(flow * -173674202) - ~((uint)flow > (uint)flow ? 1 : 0))
                    {
                        step = 5;
                        break;
                    }
                    flow = (byte)~((1789870635 + flow) * flow >> -flow);
                    // For any nonzero flow, flow / flow is 1, so this jump to state 3 is skipped
                    // and the ByteValue below is built.
                    if (flow / flow == 0)
                    {
                        step = 3;
                        break;
                    }
                    // ByteValue wraps the byte code read in state 0. value takes it in state 3, and
                    // state 5 writes it to slot index.
                    wrapped = new ByteValue(code);
                    flow = (byte)(sbyte)(239036989 % (flow * flow) >> flow % (flow ^ 436225070));
                    flow = (byte)((268435456 * flow ^ flow) - -(-1975343924 & flow) - 1073741963);
                    step = -1;
                    break;

                case 2:
                    flow = (byte)(~(631985422 - flow >> (flow & flow) ^ -516892905) - 516818270);
                    // index is the slot that state 5 writes; if state 5 runs before this state,
                    // index is still 0.
                    index = instructions.ReadShort4();
                    flow = (byte)((uint)(-(flow > -215450711 ? 1 : 0)) % flow);
                    if ((uint)(((flow ^ flow) % flow ^ flow % 1714340409) & -(int)(flow & 1060083604u % flow)) < flow)
                    {
                        step = 0;
                        break;
                    }
                    step = 3;
                    break;

                case 3:
                    // value is null here unless state 1 has already built wrapped.
                    value = wrapped;
                    flow = (byte)(-(flow ^ flow) * (flow / -1447910131 + -928233330) & flow);
                    flow = (byte)(~(flow >> 30) + 45);
                    step = -1;
                    break;

                case 4:
                    flow = (byte)(44 ^ (short)(flow & flow));
                    step = 5;
                    break;

                case 5:
                    frame.SetLocal(index, value);
                    flow = (byte)((uint)(flow * flow << 0 >> 19) % (uint)~(flow / 1740627729 >> 21) + 129u);
                    step = -1;
                    break;

                case 6:
                    flow = (byte)(453264432u / (uint)(flow + (flow >> 5) - flow) ^ 113316108u);
                    // The body runs at least once and reads another operand on each extra pass
                    // while the test holds, so number keeps the last operand read.
                    do
                    {
                        number = instructions.ReadInt6();
                    }
                    while (-(int)((byte)(-710742239 >> flow) % (uint)~flow) == 0);
                    flow = (byte)((1042373791 & flow) - -148);
                    step = -1;
                    break;

                case 7:
                    flow = (byte)(flow / 1444084242);
                    // number is still 0 if state 6 has not run.
                    frame.Push(new Int32Value(number));
                    if (2726574131u - 1343091768u % (uint)~flow * 1052716045u == 0u)
                    {
                        step = 1;
                        break;
                    }
                    flow = (byte)((flow ^ (uint)(flow * -1106713050) / (uint)~(flow / 29264)) - 4294967249u);
                    step = -1;
                    break;

                case 8:
                    flow = (byte)(~(-1350466544 << (int)(33u % flow)) - -1594034209);
                    return;
            }
        }
    }

    /// <summary>
    /// Loops on flow % 3. Remainder 0 reads a slot number and keeps the low byte of flow in low.
    /// Remainder 1 pops a value, and remainder 2 leaves the loop so that value is stored in the
    /// slot. Starting from 10842, the remainder is 0, low becomes 90, and flow becomes 15944 ^ (-64
    /// &amp; 10842) = 15944 ^ 10816 = 5128, whose remainder 1 selects the pop next.
    /// </summary>
    private void FABD38AB()
    {
        byte low = 0;
        StackValue value = null;
        short index = 0;
        ushort flow = 10842;

        while (true)
        {
            uint selector = flow % 3u;
            if (selector == 2u)
            {
                break;
            }

            if (selector == 1u)
            {
                flow = (ushort)((int)((uint)(short)(-777808506 * low >> 17) >> 11) + -2086305);
                // The pop runs at least once and repeats while the test is nonzero, so value is
                // the last value taken.
                do
                {
                    value = frame.Pop();
                }
                while (-(low / flow) / ~(int)((uint)(low * 956761856) >> low >> flow / 5) != 0);
                flow = (ushort)(65324u + (uint)(low % ~(byte)flow) / (uint)~(sbyte)(flow / 1960527833));
            }
            else
            {
                index = instructions.ReadShort8();
                low = (byte)flow;
                flow = (ushort)(15944 ^ -64 & flow);
            }
        }

        // This runs once after the loop; index is 0 and value is null if the loop ended before the
        // matching branch ran.
        frame.SetLocal(index, value);
    }

    /// <summary>
    /// Reads a byte code and pushes it as a signed byte through SByteValue. Returns are possible at
    /// two points.
    /// </summary>
    private void H6163D03()
    {
        byte code = 0;
        int number = 0;
        byte flow = 145;

        // With flow 145 the left side is 1, and the shift count 18482 / 145 = 127 is masked to 31.
        // Then 1 >> 31 is 0, so this return is not taken.
        if ((ushort)(sbyte)(flow > -1028284131 ? 1 : 0) >> (byte)(18482u / flow) != 0)
        {
            return;
        }

        // -268439596 | 145 is -268439595, and adding 268439772 gives 177. Since 177 % 3 = 0, the
        // first pass takes the else branch.
        flow = (byte)((-268439596 | flow) - -268439772);
        while (true)
        {
            uint selector = flow % 3u;
            if (selector == 2u)
            {
                break;
            }

            if (selector == 1u)
            {
                // With number 55896014 and flow 145, -3 / number is 0 and 145 & -1591986136 is 0,
                // so both sides are 0 and the push runs once.
                do
                {
                    // The sbyte cast keeps the byte's bits, so codes 128..255 become -128..-1; a
                    // code of 200 is pushed as -56.
                    frame.Push(new SByteValue((sbyte)code));
                }
                while (-3 / number % (int)~(flow / 2242056341u) < (flow & -1591986136) * 990402323);
                // number is 55896014 here, and its xor with 55895888 leaves 158 in the low byte;
                // 158 % 3 = 2 ends the loop after one push pass.
                flow = (byte)(number ^ 55895888);
            }
            else
            {
                // Starting from 177, this expression comes to 145, so the next pass takes
                // remainder 1 and pushes.
                flow = (byte)((((-441230330 ^ flow) << 1) % 1116173069 & 68504806) - 264149);
                code = instructions.ReadByte1();
                // 0 & anything is 0, so number is always 55896014.
                number = 0 & ((1897957306u > flow ? 1 : 0) & -368671314) | 55896014;
                // With number 55896014, the shift count is masked to 14 and then 31, which leaves
                // -1, so the left side is 1. The right side is a remainder by ~0 = -1, which is 0,
                // so with flow at 145 this return is not taken.
                if ((uint)(-(-536247665 >> number >> 31)) < (uint)(((number >> flow) + number % -793069933) % ~(flow * (flow / flow) > flow ? 1 : 0)))
                {
                    return;
                }
            }
        }

        flow = (byte)(145 ^ ((ushort)number % flow & flow) >> (ushort)number);
    }

    /// <summary>
    /// Pops two ints on entry, then runs a switch loop that starts at state 0 and pushes the sum of
    /// their NOR and a byte operand. State 0 builds the NOR, and state 1 picks the next state from
    /// flow % 3, reading the byte on remainder 0. State 3 wraps the byte, state 4 takes both ints,
    /// and state 5 pushes their sum and returns.
    /// </summary>
    private void C829042C()
    {
        uint spin = 0;
        byte code = 0;
        StackValue wrapped = null, combined = null;
        StackValue top = frame.Pop();
        int first = ~frame.Pop().ToInt32();
        ushort flow = 0;
        int second = ~top.ToInt32();
        int step = 0;

        while (true)
        {
            switch (step)
            {
                case 0:
                    flow = 46325;
                    // flow is fixed at 46325 here, so 1233273616 % 46325 = 9466 and 46325 & 4137 =
                    // 4129. The test is false, and combined is always built.
                    if (1233273616u % flow <= (uint)(flow & 4137))
                    {
                        step = 2;
                        break;
                    }
                    combined = new Int32Value(first & second);
                    flow = (ushort)((uint)(flow % flow << flow) % (uint)~(flow >> (int)(3207655997u / flow)) / (uint)(-~(flow | -1013327345)));
                    // A jump to state 5 leaves first and second as the complemented entry values,
                    // so their sum is pushed instead of the byte sum.
                    if ((uint)(flow * -174140531) > (uint)(flow * 956910475))
                    {
                        step = 5;
                        break;
                    }
                    step = 1;
                    break;

                case 1:
                    switch (flow % 3u)
                    {
                        case 1u:
                            step = 3;
                            break;
                        case 2u:
                            step = 4;
                            break;
                        default:
                            // Only this default arm reads the operand; state 3 wraps whatever code
                            // holds, which is 0 if state 3 runs first.
                            code = instructions.ReadByte3();
                            step = 2;
                            break;
                    }
                    break;

                case 2:
                    spin = ~(uint)(-1699202044 > flow ? 1 : 0) * ~((uint)(-5014879 == flow ? 1 : 0) + 3065701687u);
                    flow = (ushort)((int)(spin - 3710333059u) + (-1335555615 >> (int)spin) << (int)spin);
                    flow = (ushort)((-358315461 >> flow % -1080922462) % (ushort)((short)spin + (int)spin));
                    flow = (ushort)((spin | 2899186114u) + 1090637993u);
                    step = 1;
                    break;

                case 3:
                    flow = (ushort)(-929226994 / (int)((spin | 1276614461u) >> flow) + 61212);
                    // ByteValue wraps the byte code. State 4 adds its ToInt32 to that of combined.
                    wrapped = new ByteValue(code);
                    if ((uint)((629729596 >> (sbyte)flow | (int)(spin >> flow)) < flow ? 1 : 0) >= (uint)(-flow))
                    {
                        step = 0;
                        break;
                    }
                    spin = flow ^ 322954889u;
                    flow = (ushort)(flow % (int)(spin / flow - 0u));
                    flow = (ushort)((((uint)(flow >> 20) > (uint)((int)(spin ^ spin) >> (int)(2266838025u >> flow)) ? 1 : 0) >> 0) - -19856);
                    step = 1;
                    break;

                case 4:
                    flow = (ushort)(((uint)(flow > 1982224427u ? 1 : 0) & flow % 2969845050u) * ((3507179150u - spin) / 3261240131u | flow) - 4294964110u);
                    // combined is always set by state 0, while wrapped is null unless state 3 has
                    // run. With combined at -15 and a wrapped ToInt32 of 20, state 5 pushes 5.
                    first = combined.ToInt32();
                    second = wrapped.ToInt32();
                    step = 5;
                    break;

                case 5:
                    frame.Push(new Int32Value(first + second));
                    return;
            }
        }
    }

    /// <summary>
    /// The states fetch a value, a slot, a byte code and an operand wrapper. The final state pushes
    /// a ArrayElementValue that pairs a newly taken value with value.
    /// </summary>
    private void FAB4E83B()
    {
        int spin = 0;
        StackValue value = null;
        short index = 0;
        byte code = 0;
        uint mask = 0;
        int left = 0, right = 0;
        StackValue wrapped = null, copy = null, combined = null;
        StackValue top;
        bool repeat;
        // flow starts at 0, so the first dispatch takes the default and enters state 20, which
        // pops value.
        byte flow = 0;
        int step = -1;

        while (true)
        {
            switch (step)
            {
                case -1:
                    switch (flow % 9u)
                    {
                        case 1u: step = 0; break;
                        case 2u: step = 3; break;
                        case 3u: step = 5; break;
                        case 4u: step = 6; break;
                        case 5u: step = 8; break;
                        case 6u: step = 10; break;
                        case 7u: step = 13; break;
                        case 8u: step = 14; break;
                        default: step = 20; break;
                    }
                    break;

                case 20:
                    value = frame.Pop();
                    // With flow 0, spin is 0 / 909167412 = 0 and flow becomes 136 + 0 / ~0 = 136;
                    // 136 % 9 = 1 picks state 0.
                    spin = (flow >> flow) / (909167412 >> flow);
                    flow = (byte)(136 + (flow >> 0 >> spin) / ~(sbyte)spin);
                    step = -1;
                    break;

                case 0:
                    // The two constants cancel, so flow becomes the low byte of spin.
                    flow = (byte)(spin - 21762 - -21762);
                    // Pushes GetAddress of the value just taken.
                    frame.Push(value.GetAddress());
                    step = 1;
                    break;

                case 1:
                    spin = (flow ^ ~spin) >> ((byte)(flow ^ spin) | flow << 29 ^ spin);
                    if ((1344489363 | spin) >= (int)(1924927759u / (uint)~((int)(1646677266u / (uint)(-1442581985 - spin)) % (int)~(303891094u & flow % (uint)spin))))
                    {
                        return;
                    }
                    step = 2;
                    break;

                case 2:
                    // index is computed from flow rather than read from instructions, and state 4
                    // loads that slot.
                    index = (short)((int)((uint)(flow << flow >> 24 & 1721026585 - (flow ^ -952573770)) >> 12) - -65534);
                    flow = (byte)((uint)spin >> (-flow >> 8 == -513443382 ? 1 : 0));
                    if (-(-1937703251 - (-1256812525 << spin) - -516734460) >= (int)(flow + flow % 2105874751u) / ~(1529516592 >> spin))
                    {
                        step = 1;
                        break;
                    }
                    flow = (byte)((453043725 ^ (int)((uint)(-365940574 * flow) >> 18)) - 453048194);
                    step = -1;
                    break;

                case 3:
                    // Adding 256 leaves the low byte unchanged, so flow takes the low byte of
                    // spin.
                    flow = (byte)(spin - -256);
                    step = 4;
                    break;

                case 4:
                    // This replaces the value popped in state 20 with the local, which state 5
                    // then copies.
                    value = frame.GetLocal(index);
                    mask = (uint)(663750836 - (-804557252 + spin >> 8)) + ((uint)(spin | (short)spin) | 4104679818u << spin >> (flow >> 23));
                    if ((ushort)spin == 0)
                    {
                        step = 2;
                        break;
                    }
                    mask = ~(uint)flow;
                    if ((ushort)((uint)(spin < (int)(mask >> 4) ? 1 : 0) / 1812991105u) != 0)
                    {
                        step = 11;
                        break;
                    }
                    step = -1;
                    break;

                case 5:
                    copy = value.Copy();
                    mask = (uint)~-~(int)((uint)spin >> 2);
                    if (~(flow % flow) == 0)
                    {
                        step = 12;
                        break;
                    }
                    flow = (byte)(((int)((uint)spin % 4064172u + 2903097776u) % (int)mask ^ (127552430 & flow) - (int)(mask % (uint)(-(int)mask))) - 758815860);
                    step = -1;
                    break;

                case 6:
                    flow = (byte)(spin / (int)~((uint)(spin == 867185942 ? 1 : 0) % mask) ^ 254);
                    code = instructions.ReadByte8();
                    step = 7;
                    break;

                case 7:
                    flow = (byte)(-1943994437 | 2074143166 - (flow - -1556582776) >> 22);
                    spin = (int)mask - 2013268534;
                    flow = (byte)(flow >> (int)mask ^ 41);
                    step = -1;
                    break;

                case 8:
                    flow = (byte)(spin + (spin / 705128980 & 2022661050) ^ 1207956786);
                    // code is 0 here unless state 6 has read it.
                    wrapped = new ByteValue(code);
                    step = 9;
                    break;

                case 9:
                    spin = -1296866552 + flow + 1;
                    mask = flow;
                    flow = (byte)(1465646319u ^ (369310920u | mask - 3164934303u));
                    step = -1;
                    break;

                case 10:
                    flow = (byte)(mask - 3314324656u - 980642640u);
                    step = 11;
                    break;

                case 11:
                    // copy comes from state 5 and wrapped from state 8; either one is null if its
                    // state has not run.
                    left = copy.ToInt32();
                    right = wrapped.ToInt32();
                    if (2492213139u % (uint)(2114842028 / spin + 1034266644) <= (uint)spin >> (int)(mask | (uint)spin % flow) % (int)(6756960u % (uint)(flow << 24)))
                    {
                        step = 9;
                        break;
                    }
                    flow = (byte)(flow - 58739913 - -206006986 >> (sbyte)(mask << 5));
                    step = 12;
                    break;

                case 12:
                    // A break inside the do loop leaves only that loop, so repeat carries the
                    // choice of state 7 out to the switch.
                    repeat = false;
                    do
                    {
                        // Each pass rebuilds combined from the same left and right; the loop
                        // repeats while spin & -497908385 is 0.
                        combined = new Int32Value(left + right);
                        spin = -(876122 << (361514931 >> flow));
                        if (~(flow * (mask / (uint)spin << 7)) < 2034056225u % (uint)((959037873 ^ flow) & -1634655229) >> flow + ~(int)mask)
                        {
                            repeat = true;
                            break;
                        }
                        spin = (int)(mask >> 4);
                    }
                    while ((spin & -497908385) == 0);
                    if (repeat)
                    {
                        step = 7;
                        break;
                    }
                    flow = (byte)(2113792 + flow - 2114010);
                    step = -1;
                    break;

                case 13:
                    flow = (byte)((flow | -1561328256) - -spin % -81895365 - -1561328459);
                    // value now holds the sum, whose int state 14 reads.
                    value = combined;
                    if (2126196842u - mask == 0u)
                    {
                        step = 4;
                        break;
                    }
                    flow = (byte)(186u ^ 2852386587u & mask);
                    step = -1;
                    break;

                case 14:
                    top = frame.Pop();
                    // ToObject of a value taken only now is paired with the int held by value.
                    frame.Push(new ArrayElementValue(top.ToObject(), value.ToInt32()));
                    return;
            }
        }
    }

    /// <summary>
    /// Reads an int operand before the loop, then runs a switch loop in which state 1 picks the
    /// next state from flow % 6. States 1 and 3 build the NAND of a popped int with the operand,
    /// and state 4 pushes it. States 4, 6 and 7 compute a slot number and copy that local. States
    /// 10 and 11 push the NAND of another popped int with the copy and return, the only exit.
    /// </summary>
    private void M0204419()
    {
        int second = 0, scratch = 0;
        ushort mix = 0;
        short index = 0;
        StackValue stored = null, operand = null, copy = null;
        // The operand is read on every call, whichever states run afterwards.
        int first = instructions.ReadInt8();
        short flow = 0;
        uint spin = 0;
        int step = 0;

        while (true)
        {
            switch (step)
            {
                case 0:
                    flow = 0;
                    // ~0 is -1, so spin starts as 4294967295 % 1947385523 = 400196249.
                    spin = (uint)~flow % 1947385523u;
                    if ((uint)((int)(823490996u ^ (spin ^ 111678872u) * spin) > -2129133424 * (flow % 1133883704) / (int)(1394275999u / (2821411753u / spin)) ? 1 : 0) <= (uint)flow % (spin - (uint)flow % 1555683255u) >> (-166538448 >> (int)spin))
                    {
                        step = 9;
                        break;
                    }
                    // ~ of 0 or 1 is -1 or -2, while flow & -1666749140 is 0 because flow is 0, so
                    // this never loops back to state 0.
                    if (~((144769669u | spin) < 2393483683u / (uint)~flow ? 1 : 0) == (flow & -1666749140))
                    {
                        step = 0;
                        break;
                    }
                    step = 1;
                    break;

                case 1:
                    // flow is a short, and as a uint a negative value wraps: -1 gives 4294967295 %
                    // 6 = 3, which selects state 5.
                    switch ((uint)flow % 6u)
                    {
                        case 1u: step = 3; break;
                        case 2u: step = 4; break;
                        case 3u: step = 5; break;
                        case 4u: step = 10; break;
                        case 5u: step = 11; break;
                        default:
                            operand = new Int32Value(first);
                            step = 2;
                            break;
                    }
                    break;

                case 2:
                    mix = (ushort)(spin >> (int)(spin - 4222988468u << 26) % -753150532);
                    if ((uint)(-6119 - mix) < (uint)(sbyte)~~(flow * -921153642))
                    {
                        step = 6;
                        break;
                    }
                    mix = (ushort)(1469373356 << (-904253054 - mix) * flow);
                    flow = (short)(733494973 + -(733466928 | flow));
                    step = 1;
                    break;

                case 3:
                    flow = (short)(-((int)spin % 848661789) - -400196249);
                    // Both operands are complemented, so state 4 pushes ~(a & b); a popped 6 with
                    // an operand of 3 pushes -3.
                    first = ~frame.Pop().ToInt32();
                    second = ~operand.ToInt32();
                    if (((uint)flow >> 31 >> 1157332213 + flow) < ((uint)(-106571370 / (int)spin) >> 691398439 % mix) / spin)
                    {
                        step = 2;
                        break;
                    }
                    flow = (short)(mix - 33950);
                    step = 1;
                    break;

                case 4:
                    flow = (short)(1597168063 + flow - 1597190349);
                    frame.Push(new Int32Value(first | second));
                    mix = (ushort)(-(-945498105 / ~flow ^ 170833798 | 37749118 - flow));
                    if (256 >> -((int)(mix / 3047602580u) >> (mix << mix)) == 0)
                    {
                        step = 0;
                        break;
                    }
                    if ((int)(mix | 1439717964u + ~spin) <= (int)(spin | 4294965679u) / -978418032)
                    {
                        step = 7;
                        break;
                    }
                    scratch = (int)((uint)((int)((uint)~mix % spin) | 272146848 >> flow) / (uint)(-555484207 >> (int)spin));
                    // index is derived from spin and scratch rather than read from instructions,
                    // and state 6 loads that slot.
                    index = (short)(~(int)((uint)((int)spin | 7245) >> (scratch - flow > flow ? 1 : 0)) - -400269021);
                    spin = (uint)flow & spin;
                    if ((uint)(23473 % ~((ushort)scratch | scratch)) >= (uint)((int)((spin << 1) + 680132611u) / mix >> flow))
                    {
                        step = 9;
                        break;
                    }
                    flow = (short)((0 ^ scratch) - -1959);
                    step = 1;
                    break;

                case 5:
                    flow = (short)(-28289 + mix);
                    step = 6;
                    break;

                case 6:
                    stored = frame.GetLocal(index);
                    scratch = (int)(918028288u % (2300160947u % (uint)~scratch));
                    step = 7;
                    break;

                case 7:
                    // stored is null here unless state 6 has run.
                    copy = stored.Copy();
                    step = 9;
                    break;

                case 9:
                    mix = (ushort)(-~(mix - 1495462785 << (int)spin));
                    spin = (uint)((2105548713 * scratch / -576629361 >> 25) + flow % 128);
                    flow = (short)(30268 ^ (-452154478 < (-1607450819 | mix) ? 1 : 0));
                    step = 1;
                    break;

                case 10:
                    flow = (short)(spin - 4294964903u + 4294964904u);
                    // Another value is popped and paired with copy from state 7, and state 11
                    // pushes their NAND. If both state 4 and state 11 run, two results are pushed.
                    second = ~frame.Pop().ToInt32();
                    first = ~copy.ToInt32();
                    if ((sbyte)(mix % (2242811400u < spin ? 1 : 0) % (int)spin) != 0)
                    {
                        step = 9;
                        break;
                    }
                    flow = (short)(flow - -100 ^ 21501);
                    step = 1;
                    break;

                case 11:
                    flow = (short)(-(int)(spin + 3535305783u) % (int)((uint)flow >> (-903022922 << flow ^ -scratch)) + -11618);
                    frame.Push(new Int32Value(second | first));
                    return;
            }
        }
    }

    /// <summary>
    /// Does the same read and push as states 6 and 7 of G60AA235, without a dispatch around them.
    /// </summary>
    private void PushInt32Operand()
    {
        // Reads an int operand and pushes it unchanged in an Int32Value.
        int number = instructions.ReadInt6();
        frame.Push(new Int32Value(number));
    }

    /// <summary>
    /// Takes two values and pushes one, so the stack shrinks by one.
    /// </summary>
    private void MultiplyCheckedUnsigned3Native()
    {
        StackValue first = frame.Pop();
        StackValue second = frame.Pop();
        // The arguments go in reverse order of the calls. The later Pop result is the first
        // argument, which matters whenever MultiplyCheckedUnsigned3 is not symmetric.
        frame.Push(NativeIntValue.MultiplyCheckedUnsigned3(second, first));
    }

    /// <summary>
    /// Pops two ints, pushes their NOR, then reads an int operand and pushes that too. Traced from
    /// flow 0: remainder 0 runs the pop branch and sets low to 0 and flow to 13. Remainder 1 then
    /// pushes the NOR, and with low and flow both 0 the test compares 0 with 0, so there is no
    /// return. flow becomes 62, and its remainder 2 ends the loop.
    /// </summary>
    private void I4172DBB()
    {
        byte low = 0;
        int left = 0, right = 0;
        StackValue top;
        byte flow = 0;

        while (true)
        {
            uint selector = flow % 3u;
            if (selector == 2u)
            {
                break;
            }

            if (selector == 1u)
            {
                flow = (byte)(low & 44166);
                // left and right were complemented, so this is the NOR; 10 on top and 12 under it
                // push -15.
                frame.Push(new Int32Value(left & right));
                if ((int)((uint)~(low - -1709782507) / (uint)~flow) % ~(low >> 16 ^ flow) < -(387233295 % (int)~(low / 4197048240u)) - (int)(low / (uint)(-197667710 | flow) % (uint)(low + 1583365874)))
                {
                    return;
                }
                flow = (byte)(62u ^ (uint)(flow / 926390968 > low ? 1 : 0) % (uint)~(low << low));
            }
            else
            {
                top = frame.Pop();
                left = ~frame.Pop().ToInt32();
                right = ~top.ToInt32();
                // 2803586731 % 4294967295 leaves the value unchanged, its low byte as an sbyte is
                // -85, and -85 / -72126180 is 0, so low is 0.
                low = (byte)((sbyte)(2803586731u % (uint)~flow) / -72126180);
                // With flow and low at 0, 0 % ~0 is 0, which is not above the uint of -1565776879,
                // so flow becomes 0 + 13 = 13.
                flow = (byte)(((uint)((flow | low) % ~low) > (uint)(-1565776879 + flow) ? 1 : 0) - -13);
            }
        }

        // right is reused to hold the operand; the NOR has already been pushed by this point.
        right = instructions.ReadInt7();
        frame.Push(new Int32Value(right));
    }
}
