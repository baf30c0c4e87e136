/*
 * Implements two interpreter instructions that move data between the current frame's evaluation
 * stack and its local slots. Each reads a 16-bit slot index from the shared operand stream,
 * through different reader methods.
 */
namespace Controller.API;
public partial class InstructionInterpreter
{
    private void ShiftRightUnsignedStoreLocal()
    {
        // The shift count is on top of the stack, so it is popped before the value being shifted;
        // swapping these pops would swap the operands.
        InstructionInterpreter.StackValue shiftOperand = frame.Pop();
        int state;
        // Converting to uint makes the right shift logical, so vacated high bits fill with zeros
        // instead of copies of the sign bit.
        uint value = frame.Pop().ToUInt32();
        int shiftCount = shiftOperand.ToInt32();
        short localIndex;
        InstructionInterpreter.StackValue stored, shifted;
        while (true)
        {
            state = -541131475;
            state = (byte)((uint)((state & state) / (state & state)) > (uint)(state % -365389280 >> state / 1949184516) ? 1 : 0);
            if ((state + -282696528 | state + (int)((uint)(93218315 / ~state) / 1455230768u)) != 0)
            {
                shifted = new InstructionInterpreter.Int32Value((int)(value >> (shiftCount & ((int)((uint)state >> 0) >> state) - -31)));
                state |= -1986602220;
                // The slot index comes from the instruction's operands, not from the stack.
                localIndex = operands.ReadInt16J();
                state = 21812 | state;
                if (-(ushort)state != 0)
                {
                    break;
                }
            }
        }
        state = (int)(1703420590u % (uint)~state);
        stored = shifted;
        do
        {
            // The result overwrites the slot and nothing is pushed back, so the stack ends two
            // values shorter.
            frame.SetSlot(localIndex, stored);
        } while (state - 1200 < (1863899288 & (state << state) + state) - ((120708890 >> state | (-1021749979 | state)) - 831994539));
    }

    /// <summary>
    /// Its net stack effect is a single push, with no values popped.
    /// </summary>
    private void LoadLocalAddress()
    {
        while (true)
        {
            InstructionInterpreter.StackValue local;
            sbyte state;
            short localIndex = operands.ReadInt16A();
            state = -67;
            if ((uint)state % 4294967255u != 0u)
            {
                local = frame.GetSlot(localIndex);
                // The slot's content is pushed wrapped in a new LocalReference, not as the value that
                // was read.
                frame.Push(new InstructionInterpreter.LocalReference(local));
                if (((uint)(state | state + state % 1411984004) >> (int)(2356683128u >> -(state + -1648969814))) != 0)
                {
                    break;
                }
            }
        }
    }
}
