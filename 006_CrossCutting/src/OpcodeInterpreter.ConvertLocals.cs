using System;

public partial class OpcodeInterpreter
{
    private void B09983BA()
    {
        E5349B3B first = M0BBCEBC.O18C4A84();
        E5349B3B second = M0BBCEBC.O18C4A84();
        // The value popped first goes into the pair unwrapped, while the second goes in as it was
        // popped.
        E5349B3B pair = new J1BCD621(first.K510751F(), second);
        E5349B3B pairCopy = pair.J2834D8A();
        byte operand = N2385DA9.F131F68E();
        E5349B3B operandValue = new H49D813E(operand);
        E5349B3B result = new JFA787A8(pairCopy.K510751F(), operandValue.F82BF415());
        M0BBCEBC.JF88D9AC(result.J2834D8A());
    }

    private void DE03B481()
    {
        short localIndex = N2385DA9.L8BC8239();
        E5349B3B local = M0BBCEBC.NF84C5A4(localIndex);
        // The local is copied once on load and again before pushing, so the pushed value shares no
        // instance with the slot.
        E5349B3B localCopy = local.IC8A9FAE();
        E5349B3B value = localCopy.J2834D8A();
        int typeToken = N2385DA9.L8258F01();
        E5349B3B typeValue = new C71F71A5(FB0205AE(typeToken));
        M0BBCEBC.JF88D9AC(value.BE334D95((Type)typeValue.K510751F()));
    }

    private void K7843607()
    {
        E5349B3B shiftValue = M0BBCEBC.O18C4A84();
        int value = M0BBCEBC.O18C4A84().F82BF415();
        int shift = shiftValue.F82BF415();
        // The value popped second is shifted by the value popped first, so the shift amount must
        // be on top of the stack.
        M0BBCEBC.JF88D9AC(new OFA1DCBE(value << shift));
        // A constant 1 is pushed after the shifted result, so each call leaves two values on the
        // stack.
        M0BBCEBC.JF88D9AC(new H49D813E(1));
    }

    private void MBBAFF9F()
    {
        E5349B3B value = M0BBCEBC.O18C4A84();
        E5349B3B valueCopy = value.J2834D8A();
        int typeToken = N2385DA9.A2872208();
        E5349B3B typeValue = new C71F71A5(FB0205AE(typeToken));
        // The operands are read in the order type token, byte, int, and the pushes follow that
        // same order.
        M0BBCEBC.JF88D9AC(valueCopy.BE334D95((Type)typeValue.K510751F()));
        byte flag = N2385DA9.K9A37F20();
        M0BBCEBC.JF88D9AC(new H49D813E(flag));
        int number = N2385DA9.A2872208();
        M0BBCEBC.JF88D9AC(new OFA1DCBE(number));
    }

    private void DAAD6487()
    {
        short slot = 4;
        E5349B3B value = M0BBCEBC.O18C4A84();
        // Slot 4 is written before the operand is read, so the popped value is visible if the
        // operand names slot 4.
        M0BBCEBC.J6218C35(slot, value);
        short localIndex = N2385DA9.K52DF70F();
        E5349B3B local = M0BBCEBC.NF84C5A4(localIndex);
        E5349B3B localCopy = local.IC8A9FAE();
        byte operand = N2385DA9.M735B1A1();
        E5349B3B operandValue = new H49D813E(operand);
        E5349B3B result = new JFA787A8(localCopy.K510751F(), operandValue.F82BF415());
        M0BBCEBC.JF88D9AC(result.J2834D8A());
    }

    private void P8AE0B87()
    {
        short slot = -1;
        E5349B3B value = M0BBCEBC.O18C4A84();
        // Slot -1 receives the popped value; whether a negative slot is valid depends on how the
        // store call treats it.
        M0BBCEBC.J6218C35(slot, value);
        int number = N2385DA9.I70B8C8B();
        M0BBCEBC.JF88D9AC(new OFA1DCBE(number));
        short firstIndex = N2385DA9.O016E88A();
        E5349B3B firstLocal = M0BBCEBC.NF84C5A4(firstIndex);
        M0BBCEBC.JF88D9AC(firstLocal.IC8A9FAE());
        short secondIndex = N2385DA9.O016E88A();
        E5349B3B secondLocal = M0BBCEBC.NF84C5A4(secondIndex);
        M0BBCEBC.JF88D9AC(secondLocal.IC8A9FAE());
    }

    private void FAAD0BAB()
    {
        short firstIndex = N2385DA9.KA38A89C();
        E5349B3B firstLocal = M0BBCEBC.NF84C5A4(firstIndex);
        M0BBCEBC.JF88D9AC(firstLocal.IC8A9FAE());
        short secondIndex = N2385DA9.KA38A89C();
        E5349B3B secondLocal = M0BBCEBC.NF84C5A4(secondIndex);
        M0BBCEBC.JF88D9AC(secondLocal.IC8A9FAE());
    }
}
