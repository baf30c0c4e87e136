/*
 * Opcode handlers for a stack machine: each pops operands from the current frame, combines them
 * and pushes results, reading inline operands such as constants, local indexes and member tokens
 * from the reader in a fixed order. Several handlers fuse a chain of steps into one call, so the
 * order of reader calls must match the encoded operand layout. NAND and NOR are built by De
 * Morgan: ~a | ~b for NAND and ~a & ~b for NOR.
 */
using System;
using Newtonsoft.Json;

public partial class OpcodeInterpreter
{
    /// <summary>
    /// Reads a byte constant, then a token resolved to the target type, then a local index, then
    /// another byte. The converted constant is stored in that local and the second byte is pushed.
    /// </summary>
    private void ExecuteConvertByteStoreLocalPushByte()
    {
        byte constant = _reader.ReadByte8();
        OpcodeInterpreter.ValueHolder value = new ByteHolder(constant);
        int token = _reader.ReadInt8();
        Type targetType = (Type)new ObjectHolder(ResolveToken(token)).GetValue();
        OpcodeInterpreter.ValueHolder converted = value.ConvertTo(targetType);
        this._frame.SetLocal(_reader.ReadShort4(), converted);
        this._frame.Push(new ByteHolder(_reader.ReadByte8()));
    }

    private void ExecuteConvertDoubleToInt64Second()
    {
        double value = this._frame.Pop().ToDouble();
        // Only values strictly inside the long range get status 0; NaN fails both comparisons and
        // takes the second branch, where the cast result is pushed with a nonzero status.
        if (value > -9.2233720368547779E+18 && value < 9.2233720368547758E+18)
        {
            this._frame.Push(new OverflowResultHolder(new Int64Holder((long)value), 0));
            return;
        }
        this._frame.Push(new OverflowResultHolder(new Int64Holder((long)value), 1982243252));
    }

    /// <summary>
    /// NANDs the top two values, pushes an inline int and a copy of one local, then NANDs that copy
    /// with a second local. For example, 12 NAND 10 is ~(12 &amp; 10) = ~8 = -9.
    /// </summary>
    private void ExecuteNandPushInt32LoadLocalNandLocal()
    {
        OpcodeInterpreter.ValueHolder first = this._frame.Pop();
        int left = ~this._frame.Pop().ToInt32();
        int right = ~first.ToInt32();
        this._frame.Push(new Int32Holder(left | right));
        this._frame.Push(new Int32Holder(this._reader.ReadInt5()));
        this._frame.Push(this._frame.GetLocal(this._reader.ReadShort6()).Copy());
        OpcodeInterpreter.ValueHolder local = this._frame.GetLocal(this._reader.ReadShort6()).Copy();
        left = ~this._frame.Pop().ToInt32();
        right = ~local.ToInt32();
        this._frame.Push(new Int32Holder(left | right));
    }

    /// <summary>
    /// NORs the top two, NANDs that result with the next value down, then NORs the pushed result
    /// with local -1, consuming three stack values and leaving one.
    /// </summary>
    private void ExecuteNorNandNorLastLocal()
    {
        OpcodeInterpreter.ValueHolder first = this._frame.Pop();
        int left = ~this._frame.Pop().ToInt32();
        int right = ~first.ToInt32();
        OpcodeInterpreter.ValueHolder nor = new Int32Holder(left & right);
        left = ~this._frame.Pop().ToInt32();
        right = ~nor.ToInt32();
        this._frame.Push(new Int32Holder(left | right));
        OpcodeInterpreter.ValueHolder local = this._frame.GetLocal(-1).Copy();
        left = ~this._frame.Pop().ToInt32();
        right = ~local.ToInt32();
        this._frame.Push(new Int32Holder(left & right));
    }

    private void ExecuteStoreIndirect()
    {
        // C# evaluates the receiver first, so the top value is the target and the value beneath it
        // is what gets stored.
        this._frame.Pop().SetValue(this._frame.Pop());
    }

    private void ExecutePushByte()
    {
        byte value = _reader.ReadByte3();
        this._frame.Push(new ByteHolder(value));
    }

    private void ExecuteLoadElement()
    {
        OpcodeInterpreter.ValueHolder index = this._frame.Pop();
        OpcodeInterpreter.ValueHolder array = this._frame.Pop();
        // The index is on top and the array beneath it; the element is dereferenced so its value
        // is pushed rather than the holder.
        OpcodeInterpreter.ValueHolder element = new ArrayElementHolder(array.GetValue(), index.ToInt32());
        this._frame.Push(element.Dereference());
    }

    private void ExecutePushMembersLoadFieldPushByte()
    {
        byte count = _reader.ReadByte4();
        // The loop body runs before the count is tested, so at least one token is always read and
        // pushed.
        do
        {
            this._frame.Push(new ObjectHolder(ResolveToken(_reader.ReadInt5())));
            count--;
        }
        while (count != 0);
        // The last pushed token supplies the object passed to the field holder, and the one
        // beneath it is passed as the field.
        OpcodeInterpreter.ValueHolder first = this._frame.Pop();
        OpcodeInterpreter.ValueHolder second = this._frame.Pop();
        OpcodeInterpreter.ValueHolder member = new InstanceFieldHolder(first.GetValue(), second);
        this._frame.Push(member.Dereference());
        this._frame.Push(new ByteHolder(_reader.ReadByte4()));
    }

    private void ExecuteShiftLeftInt32LoadLocal()
    {
        OpcodeInterpreter.ValueHolder shift = this._frame.Pop();
        int value = this._frame.Pop().ToInt32();
        int shiftCount = shift.ToInt32();
        // C# masks an int shift count to its low five bits, so a count of 33 shifts by 1.
        this._frame.Push(new Int32Holder(value << shiftCount));
        short index = this._reader.ReadShort2();
        this._frame.Push(this._frame.GetLocal(index).Copy());
    }

    private void ExecutePushBytesNorLocalLoadLocal()
    {
        byte count = this._reader.ReadByte10();
        do
        {
            this._frame.Push(new ByteHolder(this._reader.ReadByte10()));
            count--;
        }
        while (count != 0);
        short index = this._reader.ReadShort2();
        // The local is copied before the NOR, so the stored local is left unchanged.
        OpcodeInterpreter.ValueHolder local = this._frame.GetLocal(index).Copy();
        int left = ~this._frame.Pop().ToInt32();
        int right = ~local.ToInt32();
        this._frame.Push(new Int32Holder(left & right));
        index = this._reader.ReadShort2();
        this._frame.Push(this._frame.GetLocal(index).Copy());
    }

    private void ExecuteConvertPushBytePushMember()
    {
        OpcodeInterpreter.ValueHolder typeHolder = this._frame.Pop();
        OpcodeInterpreter.ValueHolder value = this._frame.Pop();
        // The type must sit on top of the value being converted.
        this._frame.Push(value.ConvertTo((Type)typeHolder.GetValue()));
        this._frame.Push(new ByteHolder(_reader.ReadByte8()));
        this._frame.Push(new ObjectHolder(ResolveToken(_reader.ReadInt8())));
    }

    private void ExecutePushMember()
    {
        this._frame.Push(new ObjectHolder(ResolveToken(_reader.ReadInt1())));
    }

    /// <summary>
    /// NORs the top two values, then NORs that result with the next value down, so three values are
    /// consumed and one is pushed.
    /// </summary>
    private void ExecuteNorTwice()
    {
        OpcodeInterpreter.ValueHolder first = this._frame.Pop();
        int left = ~this._frame.Pop().ToInt32();
        int right = ~first.ToInt32();
        OpcodeInterpreter.ValueHolder nor = new Int32Holder(left & right);
        left = ~this._frame.Pop().ToInt32();
        right = ~nor.ToInt32();
        this._frame.Push(new Int32Holder(left & right));
    }
}
