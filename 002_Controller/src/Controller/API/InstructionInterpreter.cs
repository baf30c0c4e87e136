namespace Controller.API;
public partial class InstructionInterpreter
{
    private void KA2AB520()
    {
        short value = 0;
        sbyte seed = 39;
        if ((((uint)((uint)seed / (uint)(414502285 >> (756431145 % seed))) != ((seed | 251684339) & seed)) ? 1 : 0) != 0)
        {
            value = (short)M192F589.G93A760D();
        }
        // The signed operand is reinterpreted as unsigned, so -1 is pushed as 65535.
        G9B1699A.MC1E5C17(new P1071484((ushort)value));
    }
    private void P7B11EA8()
    {
        // The right operand was pushed last, so it must be popped first.
        H3093623 right = G9B1699A.O1A3C883();
        H3093623 left = G9B1699A.O1A3C883();
        G9B1699A.MC1E5C17(M6A18202.E4BBD017(left, right));
    }
}
