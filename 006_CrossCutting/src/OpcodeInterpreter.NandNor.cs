using System;
using Newtonsoft.Json;

public partial class OpcodeInterpreter
{
    private void B615769F()
    {
        byte num = N2385DA9.M735B1A1();
        OpcodeInterpreter.E5349B3B value = new H49D813E(num);
        int token = N2385DA9.N41D4095();
        Type targetType = (Type)new C71F71A5(FB0205AE(token)).K510751F();
        OpcodeInterpreter.E5349B3B converted = value.BE334D95(targetType);
        this.M0BBCEBC.J6218C35(N2385DA9.K52DF70F(), converted);
        this.M0BBCEBC.JF88D9AC(new H49D813E(N2385DA9.M735B1A1()));
    }

    private void J21315BC()
    {
        double num = this.M0BBCEBC.O18C4A84().A6A50E1E();
        // Out-of-range values get the nonzero tag instead of 0. Casting such a double to long in
        // an unchecked context gives an unspecified result, so the tag is the only reliable
        // signal.
        if (num > -9.2233720368547779E+18 && num < 9.2233720368547758E+18)
        {
            this.M0BBCEBC.JF88D9AC(new M52B79AB(new D2BD5F04((long)num), 0));
            return;
        }
        this.M0BBCEBC.JF88D9AC(new M52B79AB(new D2BD5F04((long)num), 1982243252));
    }

    private void OC2764A9()
    {
        OpcodeInterpreter.E5349B3B first = this.M0BBCEBC.O18C4A84();
        // ~a | ~b equals ~(a & b), a NAND. For example, 12 and 10 give ~8, which is -9. The first
        // pop is the right operand.
        int left = ~this.M0BBCEBC.O18C4A84().F82BF415();
        int right = ~first.F82BF415();
        this.M0BBCEBC.JF88D9AC(new OFA1DCBE(left | right));
        this.M0BBCEBC.JF88D9AC(new OFA1DCBE(this.N2385DA9.IB08DD05()));
        this.M0BBCEBC.JF88D9AC(this.M0BBCEBC.NF84C5A4(this.N2385DA9.KA38A89C()).IC8A9FAE());
        OpcodeInterpreter.E5349B3B local = this.M0BBCEBC.NF84C5A4(this.N2385DA9.KA38A89C()).IC8A9FAE();
        // Repeats the NAND on the value under the top and the local just read.
        left = ~this.M0BBCEBC.O18C4A84().F82BF415();
        right = ~local.F82BF415();
        this.M0BBCEBC.JF88D9AC(new OFA1DCBE(left | right));
    }

    private void E98ED11A()
    {
        OpcodeInterpreter.E5349B3B first = this.M0BBCEBC.O18C4A84();
        // ~a & ~b equals ~(a | b), a NOR. For 12 and 10 the result is ~14, which is -15.
        int left = ~this.M0BBCEBC.O18C4A84().F82BF415();
        int right = ~first.F82BF415();
        OpcodeInterpreter.E5349B3B nor = new OFA1DCBE(left & right);
        left = ~this.M0BBCEBC.O18C4A84().F82BF415();
        // This NANDs the next stack value with the NOR result.
        right = ~nor.F82BF415();
        this.M0BBCEBC.JF88D9AC(new OFA1DCBE(left | right));
        // Slot index -1 is passed as it stands. The slot index is not read from the stream here.
        OpcodeInterpreter.E5349B3B local = this.M0BBCEBC.NF84C5A4(-1).IC8A9FAE();
        left = ~this.M0BBCEBC.O18C4A84().F82BF415();
        right = ~local.F82BF415();
        this.M0BBCEBC.JF88D9AC(new OFA1DCBE(left & right));
    }

    private void K42AA31D()
    {
        // The first pop is the receiver and the second pop is the argument, so swapping the pushes
        // reverses the roles.
        this.M0BBCEBC.O18C4A84().DE841B2C(this.M0BBCEBC.O18C4A84());
    }

    private void M2036E34()
    {
        byte num = N2385DA9.I4AD2615();
        this.M0BBCEBC.JF88D9AC(new H49D813E(num));
    }

    private void FF3B69AF()
    {
        // The index is on top, so the array must have been pushed before it.
        OpcodeInterpreter.E5349B3B index = this.M0BBCEBC.O18C4A84();
        OpcodeInterpreter.E5349B3B array = this.M0BBCEBC.O18C4A84();
        OpcodeInterpreter.E5349B3B element = new JFA787A8(array.K510751F(), index.F82BF415());
        this.M0BBCEBC.JF88D9AC(element.J2834D8A());
    }

    private void D194333A()
    {
        byte num = N2385DA9.JD01AEAF();
        do
        {
            this.M0BBCEBC.JF88D9AC(new C71F71A5(FB0205AE(N2385DA9.IB08DD05())));
            num--;
        }
        while (num != 0);
        OpcodeInterpreter.E5349B3B first = this.M0BBCEBC.O18C4A84();
        OpcodeInterpreter.E5349B3B second = this.M0BBCEBC.O18C4A84();
        OpcodeInterpreter.E5349B3B member = new J1BCD621(first.K510751F(), second);
        this.M0BBCEBC.JF88D9AC(member.J2834D8A());
        this.M0BBCEBC.JF88D9AC(new H49D813E(N2385DA9.JD01AEAF()));
    }

    private void I8A7010F()
    {
        // The shift count is on top. C# masks an int shift count to its low 5 bits, so a count of
        // 33 shifts by 1.
        OpcodeInterpreter.E5349B3B shift = this.M0BBCEBC.O18C4A84();
        int num = this.M0BBCEBC.O18C4A84().F82BF415();
        int num2 = shift.F82BF415();
        this.M0BBCEBC.JF88D9AC(new OFA1DCBE(num << num2));
        short index = this.N2385DA9.C78CB584();
        this.M0BBCEBC.JF88D9AC(this.M0BBCEBC.NF84C5A4(index).IC8A9FAE());
    }

    private void H0070533()
    {
        byte b = this.N2385DA9.OEA8B032();
        do
        {
            this.M0BBCEBC.JF88D9AC(new H49D813E(this.N2385DA9.OEA8B032()));
            b--;
        }
        while (b != 0);
        short index = this.N2385DA9.C78CB584();
        OpcodeInterpreter.E5349B3B local = this.M0BBCEBC.NF84C5A4(index).IC8A9FAE();
        int num = ~this.M0BBCEBC.O18C4A84().F82BF415();
        int num2 = ~local.F82BF415();
        this.M0BBCEBC.JF88D9AC(new OFA1DCBE(num & num2));
        index = this.N2385DA9.C78CB584();
        this.M0BBCEBC.JF88D9AC(this.M0BBCEBC.NF84C5A4(index).IC8A9FAE());
    }

    private void F1A3478B()
    {
        // The type sits above the value to convert.
        OpcodeInterpreter.E5349B3B typeHolder = this.M0BBCEBC.O18C4A84();
        OpcodeInterpreter.E5349B3B value = this.M0BBCEBC.O18C4A84();
        this.M0BBCEBC.JF88D9AC(value.BE334D95((Type)typeHolder.K510751F()));
        this.M0BBCEBC.JF88D9AC(new H49D813E(N2385DA9.M735B1A1()));
        this.M0BBCEBC.JF88D9AC(new C71F71A5(FB0205AE(N2385DA9.N41D4095())));
    }

    private void E507FA01()
    {
        this.M0BBCEBC.JF88D9AC(new C71F71A5(FB0205AE(N2385DA9.A2872208())));
    }

    private void E93ECE84()
    {
        OpcodeInterpreter.E5349B3B first = this.M0BBCEBC.O18C4A84();
        int left = ~this.M0BBCEBC.O18C4A84().F82BF415();
        int right = ~first.F82BF415();
        OpcodeInterpreter.E5349B3B nor = new OFA1DCBE(left & right);
        // This NORs the next stack value with the first NOR result.
        left = ~this.M0BBCEBC.O18C4A84().F82BF415();
        right = ~nor.F82BF415();
        this.M0BBCEBC.JF88D9AC(new OFA1DCBE(left & right));
    }
}
