public partial class CodeInterpreter
    {
        private unsafe void PushDoubleBits()
        {
            long bits;
            short seed = 15489;
            if ((uint)~((int)((uint)seed >> -1807948576 - (seed & seed))) >= (byte)(seed >> 24))
            {
                do
                {
                    bits = reader.ReadInt32K();
                } while ((-2147105500 & (-1213510306 - seed > seed - seed ? 1 : 0)) != 0);
                // Reinterprets the raw 64-bit pattern in bits as a double rather than converting
                // its numeric value, so bits 0x3FF0000000000000 push 1.0.
                stack.Push(new CodeInterpreter.DoubleOperand(*(double*)(&bits)));
            }
        }
        /// <summary>
        /// Takes the local's slot number from the instruction stream and its value from the top of
        /// the operand stack, consuming that stack entry.
        /// </summary>
        private void StoreLocal()
        {
            CodeInterpreter.Operand value;
            short index = reader.ReadInt16I();
            value = stack.Pop();
            stack.SetLocal(index, value);
        }
    }
