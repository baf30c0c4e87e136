namespace Controller.API;
public partial class InstructionInterpreter
{
    /// <summary>
    /// Pushes two entries in a fixed order: a ByteValue wrapping the byte operand, then an ObjectValue
    /// wrapping ResolveToken of a 32-bit value.
    /// </summary>
    private void PushByteThenToken()
    {
        int state = -70;
        byte operand;
        int flag;
        do
        {
            flag =
                state % ~(state > 1535690551 ? 1 : 0) < 882463626
                ? 1 : 0;
            state = flag & 92812315;
            // The operand depends only on state and flag, and both start from constants, so every
            // call derives the same byte.
            operand = (byte) (
                29987 ^ (int) ((uint) (
                    -476110068 - state + state ^ 165291366
                ) >> (
                        -746010077 >> flag << (
                            state >> 30
                        )
                    ))
            );
            if ((flag & (
                      -1582129366 | (int) (1334548878u >>
                      state)
                  )) < -1193717760 >> ~(state + flag) %
                    (flag % 614344496)) break;
            frame.Push(new ByteValue(operand));
            state = (state - 1745588614) * 965339429 == -1936538320
                ? 1 : 0;
            if ((uint) (short) (
                    -1684482665 %
                    (
                        -552041597 |
                        (state < 1359139773
                            ? 1 : 0)
                        )
                ) >= (uint) (
                    (
                        -1273803259 | flag
                        ) - -947310019)) continue;
            break;
        } while (true);

        // This read follows the loop, so its converted entry always lands above the ByteValue
        // entry.
        int value = operands.ReadInt32E();
        frame.Push(new ObjectValue(
                              ResolveToken(value)
                          ));
    }
}
