using System;
using static System.Math;

public partial class CodeInterpreter
{
    private sealed partial class NativeUIntOperand : PrimitiveOperand
    {
        /// <summary>
        /// Another value passes its native address through AsNativeInt; any other object is unboxed
        /// directly and must already be a UIntPtr, or the cast throws.
        /// </summary>
        public override unsafe void Assign(object source)
        {
            Operand other;
            IntPtr pointer;
            if (source is Operand)
            {
                other = source as Operand;
                pointer = other.AsNativeInt();
                this.number = (UIntPtr)pointer.ToPointer();
            }
            else
            {
                number = (UIntPtr)source;
            }
        }

        /// <summary>
        /// Widening to 64 bits before the double conversion keeps the value unsigned on every
        /// platform.
        /// </summary>
        public override double AsDouble()
        {
            return number.ToUInt64();
        }

        /// <summary>
        /// ToUInt32 throws OverflowException on 64-bit platforms when the address exceeds 32 bits.
        /// </summary>
        public override uint AsUInt32()
        {
            return number.ToUInt32();
        }

        public override sbyte AsSByte()
        {
            return (sbyte)number.ToUInt32();
        }

        public NativeUIntOperand(UIntPtr value)
        {
            number = value;
        }
    }
}
