using System;
using Newtonsoft.Json;

public partial class OpcodeInterpreter
{
    private void B615769F()
    {
        byte num = _reader.ReadByte8();
        OpcodeInterpreter.E5349B3B value = new H49D813E(num);
        int token = _reader.ReadInt8();
        Type targetType = (Type)new C71F71A5(ResolveToken(token)).K510751F();
        OpcodeInterpreter.E5349B3B converted = value.BE334D95(targetType);
        this._frame.SetLocal(_reader.ReadShort4(), converted);
        this._frame.Push(new H49D813E(_reader.ReadByte8()));
    }

    private void J21315BC()
    {
        double num = this._frame.Pop().A6A50E1E();
        // Out-of-range values get the nonzero tag instead of 0. Casting such a double to long in
        // an unchecked context gives an unspecified result, so the tag is the only reliable
        // signal.
        if (num > -9.2233720368547779E+18 && num < 9.2233720368547758E+18)
        {
            this._frame.Push(new M52B79AB(new D2BD5F04((long)num), 0));
            return;
        }
        this._frame.Push(new M52B79AB(new D2BD5F04((long)num), 1982243252));
    }

    private void OC2764A9()
    {
        OpcodeInterpreter.E5349B3B first = this._frame.Pop();
        // ~a | ~b equals ~(a & b), a NAND. For example, 12 and 10 give ~8, which is -9. The first
        // pop is the right operand.
        int left = ~this._frame.Pop().F82BF415();
        int right = ~first.F82BF415();
        this._frame.Push(new OFA1DCBE(left | right));
        this._frame.Push(new OFA1DCBE(this._reader.ReadInt5()));
        this._frame.Push(this._frame.GetLocal(this._reader.ReadShort6()).IC8A9FAE());
        OpcodeInterpreter.E5349B3B local = this._frame.GetLocal(this._reader.ReadShort6()).IC8A9FAE();
        // Repeats the NAND on the value under the top and the local just read.
        left = ~this._frame.Pop().F82BF415();
        right = ~local.F82BF415();
        this._frame.Push(new OFA1DCBE(left | right));
    }

    private void E98ED11A()
    {
        OpcodeInterpreter.E5349B3B first = this._frame.Pop();
        // ~a & ~b equals ~(a | b), a NOR. For 12 and 10 the result is ~14, which is -15.
        int left = ~this._frame.Pop().F82BF415();
        int right = ~first.F82BF415();
        OpcodeInterpreter.E5349B3B nor = new OFA1DCBE(left & right);
        left = ~this._frame.Pop().F82BF415();
        // This NANDs the next stack value with the NOR result.
        right = ~nor.F82BF415();
        this._frame.Push(new OFA1DCBE(left | right));
        // Slot index -1 is passed as it stands. The slot index is not read from the stream here.
        OpcodeInterpreter.E5349B3B local = this._frame.GetLocal(-1).IC8A9FAE();
        left = ~this._frame.Pop().F82BF415();
        right = ~local.F82BF415();
        this._frame.Push(new OFA1DCBE(left & right));
    }

    private void K42AA31D()
    {
        // The first pop is the receiver and the second pop is the argument, so swapping the pushes
        // reverses the roles.
        this._frame.Pop().DE841B2C(this._frame.Pop());
    }

    private void M2036E34()
    {
        byte num = _reader.ReadByte3();
        this._frame.Push(new H49D813E(num));
    }

    private void FF3B69AF()
    {
        // The index is on top, so the array must have been pushed before it.
        OpcodeInterpreter.E5349B3B index = this._frame.Pop();
        OpcodeInterpreter.E5349B3B array = this._frame.Pop();
        OpcodeInterpreter.E5349B3B element = new JFA787A8(array.K510751F(), index.F82BF415());
        this._frame.Push(element.J2834D8A());
    }

    private void D194333A()
    {
        byte num = _reader.ReadByte4();
        do
        {
            this._frame.Push(new C71F71A5(ResolveToken(_reader.ReadInt5())));
            num--;
        }
        while (num != 0);
        OpcodeInterpreter.E5349B3B first = this._frame.Pop();
        OpcodeInterpreter.E5349B3B second = this._frame.Pop();
        OpcodeInterpreter.E5349B3B member = new J1BCD621(first.K510751F(), second);
        this._frame.Push(member.J2834D8A());
        this._frame.Push(new H49D813E(_reader.ReadByte4()));
    }

    private void I8A7010F()
    {
        // The shift count is on top. C# masks an int shift count to its low 5 bits, so a count of
        // 33 shifts by 1.
        OpcodeInterpreter.E5349B3B shift = this._frame.Pop();
        int num = this._frame.Pop().F82BF415();
        int num2 = shift.F82BF415();
        this._frame.Push(new OFA1DCBE(num << num2));
        short index = this._reader.ReadShort2();
        this._frame.Push(this._frame.GetLocal(index).IC8A9FAE());
    }

    private void H0070533()
    {
        byte b = this._reader.ReadByte10();
        do
        {
            this._frame.Push(new H49D813E(this._reader.ReadByte10()));
            b--;
        }
        while (b != 0);
        short index = this._reader.ReadShort2();
        OpcodeInterpreter.E5349B3B local = this._frame.GetLocal(index).IC8A9FAE();
        int num = ~this._frame.Pop().F82BF415();
        int num2 = ~local.F82BF415();
        this._frame.Push(new OFA1DCBE(num & num2));
        index = this._reader.ReadShort2();
        this._frame.Push(this._frame.GetLocal(index).IC8A9FAE());
    }

    private void F1A3478B()
    {
        // The type sits above the value to convert.
        OpcodeInterpreter.E5349B3B typeHolder = this._frame.Pop();
        OpcodeInterpreter.E5349B3B value = this._frame.Pop();
        this._frame.Push(value.BE334D95((Type)typeHolder.K510751F()));
        this._frame.Push(new H49D813E(_reader.ReadByte8()));
        this._frame.Push(new C71F71A5(ResolveToken(_reader.ReadInt8())));
    }

    private void E507FA01()
    {
        this._frame.Push(new C71F71A5(ResolveToken(_reader.ReadInt1())));
    }

    private void E93ECE84()
    {
        OpcodeInterpreter.E5349B3B first = this._frame.Pop();
        int left = ~this._frame.Pop().F82BF415();
        int right = ~first.F82BF415();
        OpcodeInterpreter.E5349B3B nor = new OFA1DCBE(left & right);
        // This NORs the next stack value with the first NOR result.
        left = ~this._frame.Pop().F82BF415();
        right = ~nor.F82BF415();
        this._frame.Push(new OFA1DCBE(left & right));
    }
}
