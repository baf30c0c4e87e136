/*
 * Executes single bytecode operations against the current frame's value stack and locals, with
 * immediate operands drawn from _reader as each method needs them. Several methods chain steps,
 * for example a conversion followed by a local store and a local load. Each bitwise combination
 * computes NOR as ~a & ~b, which equals ~(a | b). Operands are popped right-first, so the value
 * pushed last is the right-hand operand.
 */
using System;

public partial class OpcodeInterpreter {
    private void ExecuteConvertStoreSlotZeroPopLoadLocal() {
        // The type to convert to sits above the value, so it is popped first.
        ValueHolder target = _frame.Pop();
        ValueHolder value = _frame.Pop();
        ValueHolder converted = value.ConvertTo((Type)target.GetValue());
        _frame.SetLocal(0, converted);
        // A third value is dropped after the store, so the stack must hold at least three entries.
        _frame.Pop();
        short index = _reader.ReadShort1();
        ValueHolder local = _frame.GetLocal(index);
        _frame.Push(local.Copy());
    }

    private void ExecutePopTwoFirst() {
        _frame.Pop();
        _frame.Pop();
    }

    private void ExecuteConvertToTokenType() {
        int token = _reader.ReadInt2();
        ValueHolder type = new ObjectHolder(ResolveToken(token));
        ValueHolder value = _frame.Pop();
        _frame.Push(value.ConvertTo((Type)type.GetValue()));
    }

    private void ExecuteDivideDouble() {
        ValueHolder divisor = _frame.Pop();
        // The dividend sits below the divisor; a zero divisor yields infinity or NaN rather than
        // throwing.
        double dividendValue = _frame.Pop().ToDouble();
        double divisorValue = divisor.ToDouble();
        _frame.Push(new DoubleHolder(dividendValue / divisorValue));
    }

    private void ExecuteConvertDoubleToInt64First() {
        double value = _frame.Pop().ToDouble();
        // The negated comparisons also flag NaN as out of range, because every comparison with NaN
        // is false.
        bool outOfRange = !(value > -9.223372036854778e+18) || !(value < 9.223372036854776e+18);
        _frame.Push(new OverflowResultHolder(new Int64Holder((long)value), outOfRange ? 262605474 : 0));
    }

    private void ExecuteShiftRightUnsignedNorLoadLocal() {
        ValueHolder shiftOperand = _frame.Pop();
        uint shiftedValue = _frame.Pop().ToUInt32();
        int shiftCount = shiftOperand.ToInt32();
        // Masking with 31 keeps the count in 0..31, so a count of 33 shifts by 1; the uint operand
        // makes the shift fill with zeros.
        ValueHolder shifted = new Int32Holder((int)(shiftedValue >> (shiftCount & 31)));
        // NOR of the shifted value with the entry below it: for 5 and 3, 5 | 3 = 7 and ~7 = -8.
        int left = ~_frame.Pop().ToInt32();
        int right = ~shifted.ToInt32();
        _frame.Push(new Int32Holder(left & right));
        short index = _reader.ReadShort4();
        ValueHolder local = _frame.GetLocal(index);
        _frame.Push(local.Copy());
    }

    private void ExecuteLoadLocalsNorLoadTwoLocals() {
        byte count = _reader.ReadByte4();
        // The do-while runs at least once; a count of zero wraps to 255 after the first pass, so
        // 256 locals are pushed.
        do {
            short index = _reader.ReadShort6();
            ValueHolder local = _frame.GetLocal(index);
            _frame.Push(local.Copy());
            count--;
        } while (count != 0);
        // The two topmost pushed locals are combined; any earlier ones stay on the stack.
        ValueHolder rightOperand = _frame.Pop();
        int left = ~_frame.Pop().ToInt32();
        int right = ~rightOperand.ToInt32();
        _frame.Push(new Int32Holder(left & right));
        short nextIndex = _reader.ReadShort6();
        _frame.Push(_frame.GetLocal(nextIndex).Copy());
        short lastIndex = _reader.ReadShort6();
        _frame.Push(_frame.GetLocal(lastIndex).Copy());
    }

    private void ExecutePushInt32NorLocal() {
        int constant = _reader.ReadInt8();
        _frame.Push(new Int32Holder(constant));
        short index = _reader.ReadShort4();
        ValueHolder local = _frame.GetLocal(index).Copy();
        // The popped value is the constant just pushed, so the result is NOR of the constant and
        // the local.
        int left = ~_frame.Pop().ToInt32();
        int right = ~local.ToInt32();
        _frame.Push(new Int32Holder(left & right));
    }

    private void ExecuteStoreStaticFieldInt32() {
        int raw = _reader.ReadInt5();
        ValueHolder value = new Int32Holder(raw);
        int token = _reader.ReadInt5();
        ValueHolder type = new ObjectHolder(ResolveToken(token));
        // The value is written directly through the holder and never touches the stack.
        ValueHolder target = new StaticFieldHolder(type.GetValue(), this);
        target.SetValue(value);
    }

    private void ExecuteLoadElementByteIndex() {
        byte index = _reader.ReadByte9();
        ValueHolder operand = new ByteHolder(index);
        ValueHolder array = _frame.Pop();
        ValueHolder result = new ArrayElementHolder(array.GetValue(), operand.ToInt32());
        _frame.Push(result.Dereference());
    }

    private void ExecuteStoreLocal() {
        short index = _reader.ReadShort8();
        ValueHolder value = _frame.Pop();
        _frame.SetLocal(index, value);
    }

    private void ExecuteNorInt64StoreLocalConvert() {
        ValueHolder rightOperand = _frame.Pop();
        long left = ~_frame.Pop().ToInt64();
        long right = ~rightOperand.ToInt64();
        ValueHolder combined = new Int64Holder(left & right);
        short index = _reader.ReadShort3();
        // The combined result goes to a local, and the conversion below then applies to the value
        // that lay beneath both operands.
        _frame.SetLocal(index, combined);
        int token = _reader.ReadInt6();
        ValueHolder type = new ObjectHolder(ResolveToken(token));
        ValueHolder value = _frame.Pop();
        _frame.Push(value.ConvertTo((Type)type.GetValue()));
    }

    private void ExecutePopTwoSecond() {
        _frame.Pop();
        _frame.Pop();
    }

    private void ExecutePop() {
        _frame.Pop();
    }

    private void ExecuteNorInt32() {
        ValueHolder rightOperand = _frame.Pop();
        int left = ~_frame.Pop().ToInt32();
        int right = ~rightOperand.ToInt32();
        _frame.Push(new Int32Holder(left & right));
    }
}
