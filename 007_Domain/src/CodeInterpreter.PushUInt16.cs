/*
 * Reads a signed 16-bit value and pushes it as an unsigned operand.
 */
using System.ComponentModel.DataAnnotations;

public partial class CodeInterpreter {
    private void PushUInt16A() {
        short value = reader.ReadInt16H();
        // The cast keeps the bits, so -1 becomes 65535.
        stack.Push(new CodeInterpreter.UInt16Operand((ushort)value));
    }
}
