namespace Controller.API;
public partial class InstructionInterpreter
{
    private unsafe void H4A98891()
    {
        long bits = M192F589.F7227EA1();
        // Copies the bits without converting the value: 0x3FF0000000000000 pushes 1.0, not 4.6e18.
        G9B1699A.MC1E5C17(new FA2D5E3B(*(double*)&bits));
    }
}
