/*
 * Wraps one mutable char as an interpreter operand, widening or narrowing it to other integer
 * types on request and overwriting it in place through Assign.
 */
using System;
using System.Runtime.CompilerServices;

using static System.Convert;
using static System.Math;

public partial class CodeInterpreter
{
    private sealed class CharOperand : PrimitiveOperand
    {
        /// <summary>
        /// The only state; Assign changes it in place, so every holder of this instance sees the
        /// new char.
        /// </summary>
        private char value;

        public CharOperand(char value)
        {
            this.value = value;
        }


        public override Operand Copy()
        {
            return new Int32Operand(value);
        }
        public override object AsObject()
        {
            return value;
        }
        public override int AsInt32()
        {
            return value;
        }
        public override short AsInt16()
        {
            return (short)value;
        }
        public override ushort AsUInt16()
        {
            return value;
        }
        public override byte AsByte()
        {
            return (byte)value;
        }
        public override void Assign(object source)
        {
            // Operands convert themselves through AsChar; any other object goes through
            // Convert.ToChar, which throws for numbers outside 0 to 65535 or strings not exactly
            // one character long.
            if (source is Operand other)
            {
                value = other.AsChar();
            }
            else
            {
                value = Convert.ToChar(source);
            }
        }
        public override sbyte AsSByte()
        {
            return (sbyte)value;
        }
        public override uint AsUInt32()
        {
            return value;
        }
    }
}
